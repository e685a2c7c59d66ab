/*
 * Drives VideoEditorCore through sound objects, speed changes, freeze, markers, export and
 * reopening a project from its saved final state. xUnit builds a new instance for each test, so
 * every test gets its own temp folder and a freshly opened 30-frame movie, and Dispose removes the
 * folder. Project tests go through OpenAsProject, which prepares the project folder and reopens
 * the editor on it; from then on the editor's undoRedoManager holds the history.
 */
using System;
using System.IO;
using FBXPlayerCore;
using NAudio.Wave;
using PelnoRo;
using PelnoRo.Sound;
using Xunit;

namespace BradeVan.Tests
{
    /// <summary>
    /// The editor core of PelnoRo over the engine stand-in, on a small MP4 made here (headers only:
    /// 30 video frames at 25 fps, 640x360, and a 2-channel 16-bit 48 kHz sound track).
    /// </summary>
    public class VideoEditorCoreTests : IDisposable
    {
        readonly string folder = Mp4Headers.NewFolder();
        readonly string moviePath;
        /// <summary>
        /// Opened on moviePath by the constructor, so every test starts with the movie loaded.
        /// </summary>
        readonly VideoEditorCore editor = new VideoEditorCore();

        public VideoEditorCoreTests()
        {
            // 30 frames of 40 ms each give the 1.2 s duration checked further down.
            moviePath = Mp4Headers.Write(folder, 30, 40);
            Assert.True(editor.OpenVideo(moviePath, null, false, null, TVideoRenderersCore.Auto));
        }

        /// <summary>
        /// Opens the movie as a project whose source already lies in its folder, as UpdateEditorProject
        /// leaves it (the hard link it makes there is a Win32 call).
        /// </summary>
        string OpenAsProject()
        {
            string projectPath;
            // Creates the project for the movie under the projects folder and returns its file
            // path through the out parameter.
            FBXProject project = VideoEditorCore.CreateFBXProject(moviePath, Path.Combine(folder, "projects"), out projectPath);
            // A separate engine writes a copy of the movie at the project root and saves its state
            // as the final state file that the editor loads when opened with the project path.
            using (TFBXEditorCore engine = new TFBXEditorCore(project.EditorFolderPath + Path.DirectorySeparatorChar))
            {
                Assert.True(engine.OpenFile(Mp4Headers.Write(project.RootPath, 30, 40), TVideoRenderersCore.Auto, null));
                Assert.True(engine.SaveStateToFile(Path.Combine(project.EditorFolderPath, TFBXUndoRedoManager.FinalStateFileName)));
            }
            // Reopening with the project path puts the editor into project mode.
            Assert.True(editor.OpenVideo(moviePath, projectPath, false, null, TVideoRenderersCore.Auto));
            return projectPath;
        }

        public void Dispose()
        {
            editor.Dispose();
            // Cleanup errors are ignored so they cannot hide the test result.
            try { Directory.Delete(folder, true); } catch (Exception) { }
        }

        [Fact]
        public void AddSoundObject_ConvertsTheFileToTheMovieAudioFormat()
        {
            string wavPath = Path.Combine(folder, "beep.wav");
            // 8000 Hz, 16-bit mono is 16000 bytes a second, so 8000 bytes of zeros last 0.5 s.
            using (WaveFileWriter w = new WaveFileWriter(wavPath, new WaveFormat(8000, 16, 1)))
            {
                w.Write(new byte[8000], 0, 8000); // 0.5 s of silence
            }

            // Placed at 0.5 s into the movie; the start frame must equal the frame the editor
            // gives for that time.
            SoundObject obj = editor.SoundManager.AddSoundObject(0.5, new SoundBase() { SourcePath = wavPath });

            Assert.NotNull(obj);
            Assert.Single(editor.SoundManager.Objects);
            Assert.Equal(0.5, obj.soundBase.SourceDuration, 2);
            Assert.Equal(editor.GetVideoFrameByTime(0.5), obj.StartFrame);
            TAudioTrackPropertiesCore track = editor.SoundManager.FBXObjectsList.GetById(obj.Id);
            // OpenWAV exposes the converted sound, which must match the movie's track: 2 channels,
            // 48 kHz, 16 bits.
            editor.SoundManager.FBXObjectsList.OpenWAV(track);
            Assert.NotNull(track.pWAVStream);
            using (WaveFileReader r = new WaveFileReader(track.pWAVStream))
            {
                Assert.Equal(2, r.WaveFormat.Channels);
                Assert.Equal(48000, r.WaveFormat.SampleRate);
                Assert.Equal(16, r.WaveFormat.BitsPerSample);
            }

            // Reloading the list from the engine must still give the one object, which can then be
            // deleted.
            editor.SoundManager.LoadObjects();
            Assert.Single(editor.SoundManager.Objects);
            Assert.True(editor.SoundManager.DeleteSoundObject(editor.SoundManager.Objects[0]));
            Assert.Empty(editor.SoundManager.Objects);
        }

        [Fact]
        public void AddSoundObject_MovedFileIsRefusedWithoutAnException()
        {
            string moved = Path.Combine(folder, "moved.wav");

            // The file was never written, so the call returns null and adds nothing instead of
            // throwing.
            Assert.Null(editor.SoundManager.AddSoundObject(0.5, new SoundBase() { SourcePath = moved }));
            Assert.Empty(editor.SoundManager.Objects);
        }

        [Fact]
        public void SlowMotion_IsUndoneAndRedoneThroughTheProjectHistory()
        {
            OpenAsProject();
            Assert.True(editor.IsFBXProject);
            Assert.NotNull(editor.undoRedoManager);
            Assert.Equal(30u, editor.GetVideoFramesNumber());

            // As VideoEditor.ExecuteCommand: the step is made before the change.
            Assert.True(editor.undoRedoManager.CreateUndoRedoStep("Slow-mo", new TFBXEditorParams(), TUndoRedoOperations.Create));
            // Frames 0 to 9 are 10 frames; at factor 2.0 they become 20, so 30 - 10 + 20 = 40
            // frames, or 1.6 s at 40 ms each.
            Assert.Equal(CommandResult.Success, editor.ChangeSpeed(null, 0, editor.GetVideoFrameTime(9), 2.0));
            Assert.Equal(40u, editor.GetVideoFramesNumber());
            Assert.Equal(40 * 0.04, editor.VideoDuration, 2);

            // As VideoEditor.UndoRedoStep(undo, createRedo).
            TFBXEditorParams prm = new TFBXEditorParams();
            Assert.True(editor.undoRedoManager.CreateUndoRedoStep(editor.undoRedoManager.GetUndoStepCaption(0), new TFBXEditorParams(), TUndoRedoOperations.Create | TUndoRedoOperations.Redo));
            // Undo restores 30 frames, and redo brings back the 40.
            Assert.True(editor.undoRedoManager.UndoStep(ref prm));
            Assert.Equal(30u, editor.GetVideoFramesNumber());

            Assert.True(editor.undoRedoManager.RedoStep(ref prm));
            Assert.Equal(40u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void Timelapse_KeepsEveryNthFrameOfTheRange()
        {
            // Factor 1/2 keeps 5 of the same 10 frames, so 30 - 10 + 5 = 25.
            Assert.Equal(CommandResult.Success, editor.ChangeSpeed(null, 0, editor.GetVideoFrameTime(9), 1.0 / 2.0));
            Assert.Equal(25u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void ProjectIsReopenedWithItsEditsAfterItsOutputIsDeleted()
        {
            string projectPath = OpenAsProject();
            // Freezing at 0.5 s for 1.0 s adds 25 frames of 40 ms, giving the 55 asserted below.
            Assert.Equal(CommandResult.Success, editor.Freeze(0.5, 1.0));
            Assert.Equal(CommandResult.Success, editor.AddMarker(0.2));
            // Writes the final state the project is reopened from.
            Assert.True(editor.undoRedoManager.SaveFinalState(String.Empty));
            uint frames = editor.GetVideoFramesNumber();
            Assert.Equal(55u, frames);
            editor.CloseVideo();
            // As VideoEditor.CloseVideo with edits not yet exported.
            File.Delete(moviePath);

            using (VideoEditorCore other = new VideoEditorCore())
            {
                // With no source path the movie comes from the project, and moviePath is kept as
                // the output path.
                Assert.True(other.OpenVideo(null, projectPath, false, null, TVideoRenderersCore.Auto));
                Assert.Equal(moviePath, other.OutFilePath);
                Assert.Equal(frames, other.GetVideoFramesNumber());
                Assert.Single(other.Markers);
                Assert.Equal(other.GetVideoFrameByTime(0.2), (uint)other.Markers[0].Frame);
                string path = moviePath;
                // Rewriting the source recreates the deleted output file.
                Assert.Equal(CommandResult.Success, other.UpdateSourceVideo(ref path, "", 0, 1));
                Assert.True(File.Exists(moviePath));
            }
        }

        [Fact]
        public void GetVideoFrameByTime_JustBeforeTheEndIsTheLastFrame()
        {
            // At 40 ms a frame, 1.1997 / 0.04 = 29.99 gives frame 29 and 1.159 / 0.04 = 28.975
            // gives 28, so the time is truncated, not rounded.
            Assert.Equal(1.2, editor.VideoDuration, 3);
            Assert.Equal(29u, editor.GetVideoFrameByTime(1.1997));
            Assert.Equal(28u, editor.GetVideoFrameByTime(1.159));
        }

        [Fact]
        public void ExportMP4_WritesTheFileAndCutsToTheRange()
        {
            string outPath = Path.Combine(folder, "export.mp4");
            VideoEditorExportMP4Options opt = new VideoEditorExportMP4Options() { Width = 320, Height = 240, FPS = 30, Quality = 1 };

            // Frames 10 to 19 are exported; afterwards the editor holds just those 10 frames.
            Assert.Equal(CommandResult.Success, editor.ExportMP4(editor.GetVideoFrameTime(10), editor.GetVideoFrameTime(19), outPath, opt, "", 0));

            Assert.True(File.Exists(outPath));
            Assert.Equal(10u, editor.GetVideoFramesNumber());
        }

        [Fact]
        public void OpenVideo_FileWithoutMovie_Fails()
        {
            string bad = Path.Combine(folder, "bad.mp4");
            File.WriteAllText(bad, "not a movie");
            using (VideoEditorCore other = new VideoEditorCore())
            {
                // A text file is no movie: OpenVideo returns false and the editor stays closed.
                Assert.False(other.OpenVideo(bad, null, false, null, TVideoRenderersCore.Auto));
                Assert.False(other.IsOpened);
            }
        }
    }
}
