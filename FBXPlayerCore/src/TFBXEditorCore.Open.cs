using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace FBXPlayerCore
{
    public partial class TFBXEditorCore
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern unsafe Int32 CreateHardLinkW(char* lpFileName, char* lpExistingFileName, Int32 lpSecurityAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern unsafe Int32 CopyFileW(char* lpExistingFileName, char* lpNewFileName, Int32 bFailIfExists);

        [DllImport("kernel32.dll")]
        private static extern UInt32 GetLastError();

        /// <summary>
        /// creates the movie editor and registers its callbacks
        /// </summary>
        /// <param name="strTempFolder">folder for the object files and the saved editor states</param>
        public unsafe TFBXEditorCore(String strTempFolder)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}", strTempFolder);

            TFBXEditorCore_Initialise();

            fixed (char* pwcTempFolder = strTempFolder)
            {
                pFBXEditorBase = TFBXEditorCore_Create(pwcTempFolder);
            }

            // The engine calls back with this handle as user data; the delegates are held by their
            // own handles so they live as long as the editor.
            thisAsHandle = GCHandle.Alloc(this);

            TFrameDisplayedCallback frameDisplayedCallback = FrameDisplayedCallbackStatic;
            callbackAsHandleForFrameDisplayedCallback = GCHandle.Alloc(frameDisplayedCallback);

            TEndOfPlayCallback endOfPlayCallback = EndOfPlayCallbackStatic;
            callbackAsHandleForEndOfPlayCallback = GCHandle.Alloc(endOfPlayCallback);

            TFBXEditorCore_SetCallbacks(pFBXEditorBase, GCHandle.ToIntPtr(thisAsHandle).ToPointer(), frameDisplayedCallback, endOfPlayCallback);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// opens a movie file for editing
        /// </summary>
        /// <param name="strFileName">the movie file</param>
        /// <param name="renderer">the renderer used for playback</param>
        /// <param name="progressEvent">open progress, may be null</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool OpenFile(String strFileName, TVideoRenderersCore renderer, TProgressEvent progressEvent)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}", strFileName, renderer);

            ProgressEvent = progressEvent;

            TProgressEventStatic progressCallback = null;
            if (progressEvent != null)
                progressCallback = ProgressCallbackStatic;

            bool status;
            fixed (char* pwcFileName = strFileName)
            {
                status = TFBXEditorCore_OpenFile(pFBXEditorBase, pwcFileName, (int)renderer, progressCallback, GCHandle.ToIntPtr(thisAsHandle).ToPointer());
            }

            GC.KeepAlive(progressCallback);
            ProgressEvent = null;

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// saves the editor state (frames, frame effects and objects) to a file
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool SaveStateToFile(String strFileName)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}", strFileName);

            bool status;
            fixed (char* pwcFileName = strFileName)
            {
                status = TFBXEditorCore_SaveStateToFile(pFBXEditorBase, pwcFileName);
            }

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// restores the editor state saved by SaveStateToFile
        /// </summary>
        /// <param name="strFileName">the state file</param>
        /// <param name="ui32CurrentFrame">the frame to make current</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool RestoreStateFromFile(String strFileName, UInt32 ui32CurrentFrame)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}", strFileName, ui32CurrentFrame);

            bool status;
            fixed (char* pwcFileName = strFileName)
            {
                status = TFBXEditorCore_RestoreStateFromFile(pFBXEditorBase, pwcFileName, ui32CurrentFrame);
            }

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// renders the edited movie with its objects and encodes it to a file
        /// </summary>
        /// <param name="strFileName">the output file</param>
        /// <param name="ui32Width">output width</param>
        /// <param name="ui32Height">output height</param>
        /// <param name="ui32Fps">output frame rate</param>
        /// <param name="i32Quality">encoder quality</param>
        /// <param name="bGif">true to write an animated GIF instead of an MP4</param>
        /// <param name="bLoop">the GIF loops</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool Export(String strFileName, UInt32 ui32Width, UInt32 ui32Height, UInt32 ui32Fps, Int32 i32Quality, bool bGif, bool bLoop)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}x{2}, {3} fps, quality {4}, gif {5}, loop {6}", strFileName, ui32Width, ui32Height, ui32Fps, i32Quality, bGif, bLoop);

            bool status;
            fixed (char* pwcFileName = strFileName)
            {
                status = TFBXEditorCore_Export(pFBXEditorBase, pwcFileName, ui32Width, ui32Height, ui32Fps, i32Quality, bGif, bLoop);
            }

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// audio format of the edited movie, the format inserted audio tracks are converted to
        /// </summary>
        /// <returns>the audio format, null when the movie has no audio</returns>
        public unsafe TFBXAudioTrackProperties GetAudioTrackProperties()
        {
            TFBXAudioTrackProperties audioTrackProperties = new TFBXAudioTrackProperties();

            bool status;
            fixed (uint* pui32Channels = &audioTrackProperties.ui32Channels, pui32SampleSize = &audioTrackProperties.ui32SampleSize, pui32Frequency = &audioTrackProperties.ui32Frequency)
            {
                status = TFBXEditorCore_GetAudioTrackProperties(pFBXEditorBase, pui32Channels, pui32SampleSize, pui32Frequency);
            }

            return status ? audioTrackProperties : null;
        }

        /// <summary>
        /// joins movies one after the other into a new editor, whose state is saved as the final state
        /// (TFBXUndoRedoManager.FinalStateFileName) in strFolder
        /// </summary>
        /// <param name="inputMovies">per movie: its file and its edit path</param>
        /// <param name="transitions">one transition per movie, in the same order</param>
        /// <param name="strFolder">temp folder of the new editor, ending with a separator</param>
        /// <param name="ui32Width">output width</param>
        /// <param name="ui32Height">output height</param>
        /// <param name="ui32Fps">output frame rate</param>
        /// <param name="i32Options">passed to the engine export</param>
        /// <param name="progressEvent">progress over all movies; returning false stops the merge</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool MergeMovies(List<Tuple<String, String>> inputMovies, List<TMergeMoviesTransitionCore> transitions, String strFolder, UInt32 ui32Width, UInt32 ui32Height, UInt32 ui32Fps, Int32 i32Options, TProgressEvent progressEvent)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0} movies, {1}", inputMovies.Count, strFolder);

            bool status = true;

            using (TFBXEditorCore fbxEditorCore = new TFBXEditorCore(strFolder))
            {
                TFBXMultiExportProgressorParameters parameters = new TFBXMultiExportProgressorParameters();
                parameters.ui32TotalMovies = (UInt32)inputMovies.Count;
                parameters.thisAsPointer = GCHandle.ToIntPtr(fbxEditorCore.thisAsHandle);
                parameters.thisAsCallback = MultiExportProgressCallbackStatic;
                parameters.callbackAsHandle = GCHandle.Alloc(parameters.thisAsCallback);
                parameters.thisAsCallbackPointer = Marshal.GetFunctionPointerForDelegate(parameters.thisAsCallback);

                fbxEditorCore.ProgressEvent = progressEvent;
                fbxEditorCore.pFBXMultiExportProgressorParameters = parameters;

                for (int i = 0; i < inputMovies.Count && status; i++)
                {
                    parameters.ui32CurrentMovie = (UInt32)i;

                    fixed (char* pwcFileName = inputMovies[i].Item1)
                    {
                        status = TFBXEditorCore_MultiExport(fbxEditorCore.pFBXEditorBase, pwcFileName, ui32Width, ui32Height, ui32Fps, i32Options, parameters.thisAsCallback, parameters.thisAsPointer.ToPointer());
                    }
                }

                status = fbxEditorCore.MultiExportFinish() && status;

                if (status)
                {
                    status = fbxEditorCore.SaveStateToFile(fbxEditorCore.GetTempFolder() + TFBXUndoRedoManager.FinalStateFileName);
                }
            }

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// Tests that the time (100 ns) lies inside the edited movie, [0, end of the last frame)
        /// </summary>
        public unsafe void TestVideoTime(ulong ui64Time)
        {
            UInt32 ui32Frames = TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase);

            ulong ui64End = 0;
            if (ui32Frames > 0)
            {
                using (TFBXVideoFrameInfo lastFrameInfo = GetVideoFrameInfo(ui32Frames - 1))
                {
                    ui64End = lastFrameInfo.Time + lastFrameInfo.Duration;
                }
            }

            if (ui64Time >= ui64End)
            {
                BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "Time {0} is out of range [0..{1})", ui64Time, ui64End);
                throw new TFrameIsOutOfRangeException(ui32Frames);
            }
        }

        /// <summary>
        /// Tests that the time in ms lies inside the edited movie
        /// </summary>
        public void TestVideoTimeMs(ulong ui64TimeMs)
        {
            TestVideoTime(VideoFrameTimeFromMs(ui64TimeMs));
        }

        /// <summary>
        /// writes the whole stream to a new file in the temp folder, named like the insert files
        /// </summary>
        /// <returns>the new file name</returns>
        internal String SaveStreamToTempFile(Stream pStream, String strExtension)
        {
            String strFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + strExtension;

            FileStream fileStream = new FileStream(strFileName, FileMode.Create);

            pStream.Position = 0;

            pStream.CopyTo(fileStream);

            fileStream.Close();

            return strFileName;
        }

        /// <summary>
        /// logs the source file and the destination drive when a file could not be copied
        /// </summary>
        private static unsafe void LogFileAndDriveInfo(char* pwcSrcFile, char* pwcDstFile)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(new String(pwcSrcFile));
                BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Source {0}, exists {1}, size {2}", fileInfo.FullName, fileInfo.Exists, fileInfo.Exists ? fileInfo.Length : 0);

                DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(new String(pwcDstFile))));
                BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Destination {0}, drive {1}, ready {2}, free {3}", new String(pwcDstFile), driveInfo.Name, driveInfo.IsReady, driveInfo.IsReady ? driveInfo.AvailableFreeSpace : 0);
            }
            catch (Exception e)
            {
                BBLogLibraryCore.BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
        }
    }
}
