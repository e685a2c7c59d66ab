using BBLogLibraryCore;
using System;
using System.Reflection;

namespace FBXPlayerCore {
    /// <summary>
    /// Exception to be thrown from within our "undo" and "redo" functions to tell the system
    ///  that there was an error.
    /// </summary>
    public class TUndoRedoException : Exception {
        public TUndoRedoException(string message) : base(message) {
        }

        public TUndoRedoException() {
        }
    }

    /// <summary>
    /// This class can be passed as a parameter to SaveState and RestoreState. It contains 
    ///  information that specific actions in the Editor want to store along with their steps. 
    ///  The editor specific parts in this class will be 
    ///  stored separately for every single step. This is useful for example to store the 
    ///  positions and orientations of the camera with the steps. Derived editors may 
    ///  implement the interface ICloneable and pass an instance of their own to this class 
    ///  to extend the parameters that can be stored with a step.
    ///  This parameter class should not contain references to any framework objects (eg. 
    ///  complete scene objects like Document). Steps must be independent from the actual 
    ///  framework state - it must be possible to restore a step independently. Only add what 
    ///  you definitely need!
    /// </summary>
    public class TFBXEditorParams : ICloneable {
        /// <summary>
        /// the current frame number (timeline position)
        /// </summary>
        public UInt32 ui32CurrentFrame;

        /// <summary>
        /// the start frame of the selection, if any
        /// </summary>
        public UInt32 ui32StartSelectedFrame;

        /// <summary>
        /// the end frame of the selection. 0s and equal start and end values mean the selection is invalid (or inexistent)
        /// </summary>
        public UInt32 ui32EndSelectedFrame;

        /// <summary>
        /// internal value of the scroll bar.
        /// </summary>
        public UInt32 ui32FramesScrollBarValue;

        /// <summary>
        /// This parameter class can be filled by deriving editors however they want. At least
        ///  ICloneable is required. The constructor calls the Clone operator on this object to
        ///  save these parameters. This variable may be null if unused.
        /// </summary>
        public ICloneable CustomParams;

        /// <summary>
        /// Default constructor - which isn't useful in a real scenario anyways. "Undo" and "Redo"
        /// operations have to properly store at least the current frame with every single step.
        /// They must also store whether there is a selection at each step.
        /// </summary>
        public TFBXEditorParams() {
            ui32CurrentFrame = 0;
            ui32StartSelectedFrame = 0;
            ui32EndSelectedFrame = 0;
            ui32FramesScrollBarValue = 0;
            CustomParams = null;
        }

        public TFBXEditorParams(UInt32 ui32CurrentFrame, UInt32 ui32StartSelectedFrame, UInt32 ui32EndSelectedFrame, UInt32 ui32FramesScrollBarValue, ICloneable customParams) {
            // Every field is reset to its default first, so CustomParams stays null when no custom
            // parameters are given.
            this.ui32CurrentFrame = 0;
            this.ui32StartSelectedFrame = 0;
            this.ui32EndSelectedFrame = 0;
            this.ui32FramesScrollBarValue = 0;
            this.CustomParams = null;

            this.ui32CurrentFrame = ui32CurrentFrame;
            this.ui32StartSelectedFrame = ui32StartSelectedFrame;
            this.ui32EndSelectedFrame = ui32EndSelectedFrame;
            this.ui32FramesScrollBarValue = ui32FramesScrollBarValue;
            if (customParams != null) {
                // The custom parameters are cloned on entry so that later changes by the caller do
                // not alter the state stored with this step. How deep the copy goes depends on the
                // custom Clone implementation.
                CustomParams = (ICloneable)customParams.Clone();
            }
        }

        /// <summary>
        /// Only custom parameters are stored here; frame, selection and scroll values are all 0,
        /// which marks the selection as absent.
        /// </summary>
        public TFBXEditorParams(ICloneable customParams) : this(0, 0, 0, 0, customParams) {
        }

        public TFBXEditorParams(UInt32 ui32CurrentFrame, UInt32 ui32StartSelectedFrame, UInt32 ui32EndSelectedFrame, UInt32 ui32FramesScrollBarValue) : this(ui32CurrentFrame, ui32StartSelectedFrame, ui32EndSelectedFrame, ui32FramesScrollBarValue, null) {
        }

        /// <summary>
        /// It's important to override this to make deep copies. Otherwise modifying parameters will also change previous steps.
        /// </summary>
        public virtual object Clone() {
            // MemberwiseClone copies the four frame values, which are value types, but only the
            // reference to CustomParams, so that member is replaced with its own clone below to
            // keep steps independent.
            TFBXEditorParams other = (TFBXEditorParams)MemberwiseClone();
            ICloneable myCustomParams = CustomParams;
            if (myCustomParams != null) {
                other.CustomParams = (ICloneable)myCustomParams.Clone();
            }
            return other;
        }
    }

    /// <summary>
    /// This class manages a single "undo" operation. It has functions to store and retrieve
    ///  its own data.
    /// </summary>
    public class TFBXUndoStep {
        private String strUndoCaption;
        private TFBXUndoRedoManager UndoRedoManager = null;
        private String strTempFileForEditorBase;
        private UInt64 ui64UndoID;
        private TFBXEditorParams EditorParams = null;

        /// <summary>
        /// The editor parameters are stored as passed, without cloning, so the caller should hand
        /// over an instance it will not modify afterwards.
        /// </summary>
        public TFBXUndoStep(TFBXUndoRedoManager UndoRedoManager, String strUndoCaption, TFBXEditorParams EditorParams) {
            object[] objectArray1 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter", objectArray1);

            this.UndoRedoManager = UndoRedoManager;
            this.strUndoCaption = strUndoCaption;
            this.EditorParams = EditorParams;
            ui64UndoID = TFBXUndoRedoManager.GenerateUniqueId();
            // The file name is the temp folder followed directly by the step id in hexadecimal,
            // for example id 255 gives "FF.Undo.EditorBase"; no separator is added, so the folder
            // string must end with one. Unique ids keep steps from overwriting each other's saved
            // state.
            strTempFileForEditorBase = UndoRedoManager.GetTempFolder() + String.Format("{0:X}", ui64UndoID) + ".Undo.EditorBase";
            object[] objectArray2 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit", objectArray2);
        }

        public void Close() {
            object[] objectArray1 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter", objectArray1);

            object[] objectArray2 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit", objectArray2);
        }

        public bool SaveState() {
            object[] objectArray1 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter", objectArray1);

            // Writes the editor state to this step's own temporary file; a false result means the
            // step holds no usable state and should not be restored.
            bool bOk = UndoRedoManager.GetEditor().SaveStateToFile(strTempFileForEditorBase);
            object[] objectArray2 = { bOk };
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", objectArray2);
            return bOk;
        }

        public TFBXEditorParams GetEditorParams() {
            // Returns a copy so callers can modify the parameters without changing what this step
            // will restore later. EditorParams must not be null here or in RestoreState.
            return (TFBXEditorParams)EditorParams.Clone();
        }

        public bool RestoreState(ref TFBXEditorParams EditorParamsOut) {
            object[] objectArray1 = {};
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter", objectArray1);

            // The editor receives the stored current frame along with the file, so the saved state
            // and the timeline position are restored together.
            bool bOk = UndoRedoManager.GetEditor().RestoreStateFromFile(strTempFileForEditorBase, EditorParams.ui32CurrentFrame);
            // The output parameter is only overwritten on success; on failure the caller keeps the
            // value it passed in.
            if (bOk) {
                EditorParamsOut = (TFBXEditorParams)EditorParams.Clone();
            }
            object[] objectArray2 = { bOk };
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", objectArray2);
            return bOk;
        }

        public String GetCaption() {
            return strUndoCaption;
        }
    }
}
