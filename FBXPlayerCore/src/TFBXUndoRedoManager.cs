using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace FBXPlayerCore {
    /// <summary>
    /// How a step is created: Create alone makes an undo step and drops the redo steps; Create | Redo
    /// keeps the state an undo is about to leave as the next redo step.
    /// </summary>
    [Flags]
    public enum TUndoRedoOperations {
        Create = 1,
        Redo = 2
    }

    /// <summary>
    /// Keeps the undo and redo steps of one editor. Each step saves the editor state to its own file
    /// in the editor's temp folder.
    /// </summary>
    public class TFBXUndoRedoManager {
        /// <summary>
        /// File in the editor's temp folder that SaveFinalState writes when given no file name.
        /// </summary>
        public const String FinalStateFileName = "Final.EditorBase";

        /// <summary>
        /// Temp files outlive a session in the editor folder, so ids start from the clock.
        /// </summary>
        private static long i64LastUniqueId = DateTime.UtcNow.Ticks;

        private TFBXEditorCore FBXEditorCore;

        /// <summary>
        /// Oldest step first; the next step to undo is the last one.
        /// </summary>
        private List<TFBXUndoStep> UndoSteps = new List<TFBXUndoStep>();

        /// <summary>
        /// The next step to redo is the first one.
        /// </summary>
        private List<TFBXUndoStep> RedoSteps = new List<TFBXUndoStep>();

        public TFBXUndoRedoManager(TFBXEditorCore FBXEditorCore) {
            this.FBXEditorCore = FBXEditorCore;
        }

        public static UInt64 GenerateUniqueId() {
            return (UInt64)Interlocked.Increment(ref i64LastUniqueId);
        }

        public String GetTempFolder() {
            return FBXEditorCore.GetTempFolder();
        }

        public TFBXEditorCore GetEditor() {
            return FBXEditorCore;
        }

        public int GetUndoSteps() {
            return UndoSteps.Count;
        }

        public int GetRedoSteps() {
            return RedoSteps.Count;
        }

        public object GetUndoStepCustomParams(uint index) {
            return UndoSteps[(int)index].GetEditorParams().CustomParams;
        }

        public object GetRedoStepCustomParams(uint index) {
            return RedoSteps[(int)index].GetEditorParams().CustomParams;
        }

        public String GetUndoStepCaption(uint index) {
            return UndoSteps[(int)index].GetCaption();
        }

        /// <summary>
        /// Saves the current editor state as a new step.
        /// </summary>
        public bool CreateUndoRedoStep(String strCaption, TFBXEditorParams EditorParams, TUndoRedoOperations operations) {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter {0}, {1}", strCaption, operations);

            TFBXUndoStep step = new TFBXUndoStep(this, strCaption, EditorParams);
            bool bOk = step.SaveState();
            if (bOk) {
                if ((operations & TUndoRedoOperations.Redo) != 0) {
                    RedoSteps.Insert(0, step);
                }
                else {
                    foreach (TFBXUndoStep redoStep in RedoSteps) {
                        redoStep.Close();
                    }
                    RedoSteps.Clear();
                    UndoSteps.Add(step);
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", bOk);
            return bOk;
        }

        /// <summary>
        /// Restores the newest undo step and removes it.
        /// </summary>
        public bool UndoStep(ref TFBXEditorParams EditorParams) {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool bOk = false;
            if (UndoSteps.Count > 0) {
                TFBXUndoStep step = UndoSteps[UndoSteps.Count - 1];
                bOk = step.RestoreState(ref EditorParams);
                if (bOk) {
                    UndoSteps.RemoveAt(UndoSteps.Count - 1);
                    step.Close();
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", bOk);
            return bOk;
        }

        /// <summary>
        /// Restores the next redo step and removes it; the state it leaves becomes an undo step.
        /// </summary>
        public bool RedoStep(ref TFBXEditorParams EditorParams) {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool bOk = false;
            if (RedoSteps.Count > 0) {
                TFBXUndoStep step = RedoSteps[0];
                TFBXUndoStep undoStep = new TFBXUndoStep(this, step.GetCaption(), step.GetEditorParams());
                bOk = undoStep.SaveState() && step.RestoreState(ref EditorParams);
                if (bOk) {
                    RedoSteps.RemoveAt(0);
                    step.Close();
                    UndoSteps.Add(undoStep);
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", bOk);
            return bOk;
        }

        /// <summary>
        /// Saves the current editor state, by default to FinalStateFileName in the temp folder.
        /// </summary>
        public bool SaveFinalState(String strFileName) {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter {0}", strFileName);

            bool bOk = FBXEditorCore.SaveStateToFile(String.IsNullOrEmpty(strFileName) ? GetTempFolder() + FinalStateFileName : strFileName);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", bOk);
            return bOk;
        }
    }
}
