/*
 * Checks the undo and redo history that TFBXUndoRedoManager keeps for a TFBXEditorCore opened on a
 * generated MP4. A step is taken before an edit. An undo first stores the present state as a redo
 * step with its own parameters. UndoStep then restores the saved frames and markers and returns
 * the parameters stored with that step, and RedoStep does the reverse. A plain new step empties
 * the redo list.
 */
using FBXPlayerCore;
using Xunit;

namespace BradeVan.Tests
{
    public class TFBXUndoRedoManagerTests
    {
        [Fact]
        public void UndoAndRedoRestoreFramesAndObjects()
        {
            string folder = Mp4Headers.NewFolder();
            using (TFBXEditorCore editor = new TFBXEditorCore(folder))
            {
                Assert.True(editor.OpenFile(Mp4Headers.Write(folder, 100, 40), TVideoRenderersCore.Auto, null));
                TFBXUndoRedoManager manager = new TFBXUndoRedoManager(editor);

                // The step is taken before the edits and stores current frame 5, the value
                // UndoStep later hands back in prm.
                Assert.True(manager.CreateUndoRedoStep("Delete", new TFBXEditorParams(5, 0, 0, 0), TUndoRedoOperations.Create));
                uint id = 0;
                // Frames 10 through 19 are ten frames, so 100 becomes 90, the count RedoStep must
                // bring back.
                editor.DeleteFrames(10, 19);
                editor.InsertMarker(new TMarkerPropertiesCore { Frame = 7 }, ref id);
                Assert.Equal(1, manager.GetUndoSteps());

                // An undo by the user first keeps the current state as the next redo step.
                TFBXEditorParams prm = new TFBXEditorParams();
                // The caption of the newest undo step is reused, and frame 9 stored here is what
                // RedoStep returns.
                Assert.True(manager.CreateUndoRedoStep(manager.GetUndoStepCaption(0), new TFBXEditorParams(9, 0, 0, 0), TUndoRedoOperations.Create | TUndoRedoOperations.Redo));
                Assert.True(manager.UndoStep(ref prm));
                Assert.Equal(100u, editor.GetVideoFramesNumber());
                Assert.Equal(0, editor.GetMarkerObjectsCount());
                Assert.Equal(5u, prm.ui32CurrentFrame);
                Assert.Equal(0, manager.GetUndoSteps());
                Assert.Equal(1, manager.GetRedoSteps());

                Assert.True(manager.RedoStep(ref prm));
                Assert.Equal(90u, editor.GetVideoFramesNumber());
                Assert.Equal(7u, editor.GetMarkerObjectsList()[0].Frame);
                Assert.Equal(9u, prm.ui32CurrentFrame);
                Assert.Equal(1, manager.GetUndoSteps());
                Assert.Equal(0, manager.GetRedoSteps());
            }
        }

        [Fact]
        public void NewStepDropsTheRedoSteps()
        {
            string folder = Mp4Headers.NewFolder();
            using (TFBXEditorCore editor = new TFBXEditorCore(folder))
            {
                Assert.True(editor.OpenFile(Mp4Headers.Write(folder, 10, 40), TVideoRenderersCore.Auto, null));
                TFBXUndoRedoManager manager = new TFBXUndoRedoManager(editor);
                // Create with Redo gives one redo step, as the count below shows.
                manager.CreateUndoRedoStep("A", new TFBXEditorParams(), TUndoRedoOperations.Create | TUndoRedoOperations.Redo);
                Assert.Equal(1, manager.GetRedoSteps());
                // A plain Create afterwards clears that redo step, and its caption becomes undo
                // step 0.
                manager.CreateUndoRedoStep("B", new TFBXEditorParams(), TUndoRedoOperations.Create);
                Assert.Equal(0, manager.GetRedoSteps());
                Assert.Equal("B", manager.GetUndoStepCaption(0));
            }
        }
    }
}
