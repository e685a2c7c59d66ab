using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;

namespace FBXPlayerCore
{
    public partial class TFBXEditorCore : IDisposable
    {
        /// <summary>
        /// Movie Editor object pointer
        /// </summary>
        private unsafe TFBXEditorBase* pFBXEditorBase;

        /// <summary>
        /// FBX callback
        /// </summary>
        private TProgressEvent ProgressEvent;

        /// <summary>
        /// FBX multi export parameter
        /// </summary>
        private TFBXMultiExportProgressorParameters pFBXMultiExportProgressorParameters;

        /// <summary>
        /// FBX this holder
        /// </summary>
        private GCHandle thisAsHandle;

        /// <summary>
        /// FBX on frame displayed callback holder
        /// </summary>
        private GCHandle callbackAsHandleForFrameDisplayedCallback;

        /// <summary>
        /// FBX on end of play callback holder
        /// </summary>
        private GCHandle callbackAsHandleForEndOfPlayCallback;

        // Callback for c dll

        /// <summary>
        /// C progress callback
        /// </summary>
        /// <param name="pUserData">this FBX</param>
        /// <param name="ui64Current">current progress value</param>
        /// <param name="ui64Total">total progress value</param>
        /// <returns>the value returned by the progress event</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private static unsafe bool ProgressCallbackStatic(void* pUserData, UInt64 ui64Current, UInt64 ui64Total)
        {
            // pUserData is the IntPtr form of a GCHandle to this wrapper. GCHandle.FromIntPtr
            // needs that handle to still be allocated when native code calls back.
            IntPtr temp = new IntPtr(pUserData);

            GCHandle gch = GCHandle.FromIntPtr(temp);

            TFBXEditorCore fbxEditorCore = (TFBXEditorCore)gch.Target;

            return fbxEditorCore.ProgressCallback(ui64Current, ui64Total);
        }

        /// <summary>
        /// c# progress callback
        /// </summary>
        /// <param name="ui64Current">current progress value</param>
        /// <param name="ui64Total">total progress value</param>
        /// <returns>the value returned by the progress event, false if there is no event</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool ProgressCallback(UInt64 ui64Current, UInt64 ui64Total)
        {
            // With no subscriber, the engine receives false.
            if (ProgressEvent != null)
                return ProgressEvent(ui64Current, ui64Total);

            return false;
        }

        /// <summary>
        /// C multi export progress callback
        /// </summary>
        /// <param name="pUserData">this FBX</param>
        /// <param name="ui64Current">current progress value of the current movie</param>
        /// <param name="ui64Total">total progress value of the current movie</param>
        /// <returns>the value returned by the progress event</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private static unsafe bool MultiExportProgressCallbackStatic(void* pUserData, UInt64 ui64Current, UInt64 ui64Total)
        {
            IntPtr temp = new IntPtr(pUserData);

            GCHandle gch = GCHandle.FromIntPtr(temp);

            TFBXEditorCore fbxEditorCore = (TFBXEditorCore)gch.Target;

            return fbxEditorCore.MultiExportProgressCallback(ui64Current, ui64Total);
        }

        /// <summary>
        /// c# multi export progress callback, scales the progress of the current movie over all exported movies
        /// </summary>
        /// <param name="ui64Current">current progress value of the current movie</param>
        /// <param name="ui64Total">total progress value of the current movie</param>
        /// <returns>the value returned by the progress event, false if there is no event</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool MultiExportProgressCallback(UInt64 ui64Current, UInt64 ui64Total)
        {
            if (ProgressEvent != null)
            {
                // The parameters are read once into a local. MultiExportFinish can then clear the
                // field without affecting the value being used here. When no parameters are set,
                // the raw per-movie values go to the event unchanged.
                TFBXMultiExportProgressorParameters multiExportParameters = pFBXMultiExportProgressorParameters;

                if (multiExportParameters != null)
                {
                    // Each movie gets a band of 100 units, and the current movie's progress is
                    // scaled into its own band. Movie 2 of 4 at 50 of 200 reports 2 * 100 + 50 *
                    // 100 / 200 = 225 out of 4 * 100 = 400.
                    ui64Current = multiExportParameters.ui32CurrentMovie * 100u + ui64Current * 100ul / ui64Total;
                    ui64Total = multiExportParameters.ui32TotalMovies * 100u;
                }

                return ProgressEvent(ui64Current, ui64Total);
            }

            return false;
        }

        /// <summary>
        /// C frame displayed callback
        /// </summary>
        /// <param name="pUserData">this FBX</param>
        /// <param name="ui32FrameNum">same as OnFrameDisplayed</param>
        /// <param name="ui64SampleTime">same as OnFrameDisplayed</param>
        /// <param name="ui64SampleTimeMs">same as OnFrameDisplayed</param>
        private static unsafe void FrameDisplayedCallbackStatic(void* pUserData, UInt32 ui32FrameNum, ulong ui64SampleTime, ulong ui64SampleTimeMs)
        {
            IntPtr temp = new IntPtr(pUserData);

            GCHandle gch = GCHandle.FromIntPtr(temp);

            TFBXEditorCore fbxEditorCore = (TFBXEditorCore)gch.Target;

            // The delegate is copied to a local before the null check and the call. Setting
            // OnFrameDisplayed to null between the two cannot make the call throw.
            TFrameDisplayedEvent fcb = fbxEditorCore.mOnFrameDisplayed;

            if (fcb != null)
                fcb(ui32FrameNum, ui64SampleTime, ui64SampleTimeMs);
        }

        /// <summary>
        /// c# frame displayed callback
        /// </summary>
        /// <param name="ui32FrameNum">frame index</param>
        /// <param name="ui64SampleTime">audio, video sample time in 100ns, not video frame time</param>
        /// <param name="ui64SampleTimeMs">audio, video sample time in ms, not video frame time</param>
        private void FrameDisplayedCallback(UInt32 ui32FrameNum, ulong ui64SampleTime, ulong ui64SampleTimeMs)
        {
            TFrameDisplayedEvent fcb = mOnFrameDisplayed;

            if (fcb != null)
                fcb(ui32FrameNum, ui64SampleTime, ui64SampleTimeMs);
        }

        /// <summary>
        /// staitc callback for c dll
        /// </summary>
        /// <param name="pUserData">this movie</param>
        private static unsafe void EndOfPlayCallbackStatic(void* pUserData)
        {
            IntPtr temp = new IntPtr(pUserData);

            GCHandle gch = GCHandle.FromIntPtr(temp);

            TFBXEditorCore fbxEditorCore = (TFBXEditorCore)gch.Target;

            fbxEditorCore.EndOfPlayCallback();
        }

        /// <summary>
        /// c# end of play callback
        /// </summary>
        private void EndOfPlayCallback()
        {
            // Same local copy as in the frame callback, so clearing OnEndOfPlay concurrently does
            // not break the call.
            TEndOfPlayEvent fcb = mOnEndOfPlay;

            if (fcb != null)
                fcb();
        }

        /// <summary>
        /// called from progress thread, do not call and AUI fuction from here, the AUI will fail
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]

        [return: MarshalAsAttribute(UnmanagedType.I1)]
        public delegate bool TProgressEvent(UInt64 ui64Current, UInt64 ui64Total);

        /// <summary>
        /// C# frame displayed event
        /// </summary>
        private TFrameDisplayedEvent mOnFrameDisplayed;

        /// <summary>
        /// C# end of play
        /// </summary>
        private TEndOfPlayEvent mOnEndOfPlay;

        #region C# public interface


        /// <summary>
        /// FBX frame displayed event
        /// </summary>
        public TFrameDisplayedEvent OnFrameDisplayed
        {
            // A plain field, so a new handler takes effect at the next callback.
            get { return mOnFrameDisplayed; }
            set { mOnFrameDisplayed = value; }
        }

        /// <summary>
        /// FBX end of play
        /// </summary>
        public TEndOfPlayEvent OnEndOfPlay
        {
            get { return mOnEndOfPlay; }
            set { mOnEndOfPlay = value; }
        }

        /// <summary>
        /// FBX object
        /// </summary>
        /// <param name="bDisposing">true when called from Dispose, false when called on finalization</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool bDisposing)
        {
            // Both paths end in ForceDispose. Only the explicit Dispose path logs around it.
            if (bDisposing)
            {
                _Dispose();
            }
            else
            {
                ForceDispose();
            }
        }

        /// <summary>
        /// releases the FBX object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The native side has already been released, so finalization is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// normal dispose
        /// </summary>
        private void _Dispose()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            ForceDispose();

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// FBX forced clean up
        /// </summary>
        private void ForceDispose()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Close runs first, so the native editor is destroyed while the handles it may call
            // back through are still allocated. The handles are freed after that, and the library
            // is uninitialised last.
            this.Close();

            if (thisAsHandle.IsAllocated)
            {
                thisAsHandle.Free();
            }

            if (callbackAsHandleForEndOfPlayCallback.IsAllocated)
            {
                callbackAsHandleForEndOfPlayCallback.Free();
            }

            if (callbackAsHandleForFrameDisplayedCallback.IsAllocated)
            {
                callbackAsHandleForFrameDisplayedCallback.Free();
            }

            TFBXEditorCore_UnInitialise();

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// close, but not free the FBX object
        /// </summary>
        public unsafe void Close()
        {
            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");

            // Works on a local copy of the pointer. The field is read again after CloseFile, so
            // only a pointer this object still holds is destroyed.
            TFBXEditorBase* pTemp = pFBXEditorBase;
            if (pTemp != null)
            {
                TFBXEditorCore_CloseFile(pTemp);
                pTemp = pFBXEditorBase;
                if (pTemp != null)
                {
                    TFBXEditorCore_Destroy(pTemp);
                    delete(pTemp, 4);
                }
                // Clearing the field makes any later Close skip the native teardown, so a repeated
                // Close or Dispose does no native work here.
                pFBXEditorBase = null;
            }

            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");

        }
        
        /// <summary>
        /// audio frames number in edited movie
        /// </summary>
        /// <returns>audio frame number</returns>
        public unsafe UInt32 GetAudioFramesNumber()
        {
            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");

            UInt32 ui32AudioFramesNumber = TFBXEditorCore_GetAudioFramesNumber(pFBXEditorBase);

            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit {0}", ui32AudioFramesNumber);

            return ui32AudioFramesNumber;
        }

        /// <summary>
        /// The frame count that every range check in this class compares against.
        /// </summary>
        public unsafe UInt32 GetVideoFramesNumber()
        {
            return TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase);
        }
        
        /// <summary>
        /// refresh
        /// </summary>
        public unsafe void Refresh()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");
            TFBXEditorBase* pTemp = pFBXEditorBase;
            if (pTemp != null)
            {
                TFBXEditorCore_Refresh(pTemp);
            }

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");
        }
        
        /// <summary>
        /// is playing
        /// </summary>
        /// <returns>true if play is on</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool IsPlaying()
        {
            return TFBXEditorCore_IsPlaying(pFBXEditorBase);
        }
        
        /// <summary>
        /// play current movie
        /// </summary>
        /// <returns>true if success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool Play()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_Play(pFBXEditorBase);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit {0}", status);

            return status;
        }
        
        /// <summary>
        /// stop play ot edited movie
        /// </summary>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool Stop()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_Stop(pFBXEditorBase);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit {0}", status);

            return status;
        }
        
        /// <summary>
        /// Moves playback to the given frame index. The native status is logged and returned.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool SeekFrame(UInt32 frame_nume)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_SeekFrame(pFBXEditorBase, frame_nume);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit {0}", status);

            return status;
        }
        
        /// <summary>
        /// set the target ewindow to play video in, it can be called at any time
        /// </summary>
        /// <param name="hEditorWnd">The window used to play video in</param>
        /// <param name="i32Left">the offset from left of Video window</param>
        /// <param name="i32Top">the offset from top of the Vidoe window</param>
        /// <param name="i32Width">video rendering width</param>
        /// <param name="i32Height">video redering height</param>
        public unsafe void SetOutputWindow(IntPtr hEditorWnd, Int32 i32Left, Int32 i32Top, UInt32 i32Width, UInt32 i32Height)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // The IntPtr is reinterpreted as a native window pointer without checks. IntPtr.Zero
            // arrives as a null window.
            TFBXEditorCore_SetOutputWindow(pFBXEditorBase, (HWND__*)hEditorWnd.ToPointer(), i32Left, i32Top, i32Width, i32Height);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

        }
        
        /// <summary>
        /// output image width
        /// </summary>
        /// <returns>image width</returns>
        public unsafe UInt32 GetWidth()
        {
            return TFBXEditorCore_GetWidth(pFBXEditorBase);
        }
        
        /// <summary>
        /// output image height
        /// </summary>
        /// <returns>the image height</returns>
        public unsafe UInt32 GetHeight()
        {
            return TFBXEditorCore_GetHeight(pFBXEditorBase);
        }
        
        /// <summary>
        /// current frame index
        /// </summary>
        /// <returns>current frame index</returns>
        public unsafe UInt32 GetCurrentFrame()
        {
            return TFBXEditorCore_GetCurrentFrame(pFBXEditorBase);
        }

        /// <summary>
        /// deletes video frames and associated audio 
        /// </summary>
        /// <param name="ui32StartFrame">first video frame number to crop </param>
        /// <param name="ui32EndFrame">last video frame number to crop </param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool CropFrames(UInt32 ui32StartFrame, UInt32 ui32EndFrame)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_CropFrames(pFBXEditorBase, ui32StartFrame, ui32EndFrame);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit {0}", status);

            return status;
        }

        /// <summary>
        /// get the file path to the currently loaded movie
        /// </summary>
        public unsafe String GetFileName()
        {
            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");

            // 2600 characters are allocated, and that same count is passed as the capacity. new
            // String(char*) stops at the first NUL, and the buffer is freed after the copy.
            char* pwcTemp = (char *)FBXPlayerCore.MemHelper.guardedmalloc(sizeof(char) * 2600); 

            TFBXEditorCore_GetFileName(pFBXEditorBase, pwcTemp, 2600);

            String fileName = new String(pwcTemp);

            MemHelper.guardedfree(pwcTemp);

            BBLogLibraryCore.BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");

            return fileName;
        }

        /// <summary>
        /// Gets temp folder from  InitLib
        /// </summary>
        public unsafe String GetTempFolder()
        {
            // Same buffer rule as GetFileName. Callers append file names directly to this string.
            char* pwcTemp = (char*)FBXPlayerCore.MemHelper.guardedmalloc(sizeof(char) * 2600);

            TFBXEditorCore_GetTempFolder(pFBXEditorBase, pwcTemp, 2600);

            String folderName = new String(pwcTemp);

            MemHelper.guardedfree(pwcTemp);

            return folderName;
        }

        /// <summary>
        /// deletes video frames and associated audio 
        /// </summary>
        /// <param name="ui32StartFrame">first video frame number to delete </param>
        /// <param name="ui32EndFrame">last video frame number to delete </param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool DeleteFrames(UInt32 ui32StartFrame, UInt32 ui32EndFrame)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_DeleteFrames(pFBXEditorBase, ui32StartFrame, ui32EndFrame);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// The ImageFileMovieObject image to insert into the video track.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool InsertImage(TImagePropertiesCore pInsertImageParameters, ref UInt32 ui32NewObjectId)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            TFBXEditorImagePropertiesCore fbxEditorImagePropertiesCore = new TFBXEditorImagePropertiesCore();

            // save custom stream if any
            if (pInsertImageParameters.pCustomProperties != null)
            {
                MemoryStream memoryStreamTemp = new MemoryStream();

                if (ObjectToStream(pInsertImageParameters.pCustomProperties, memoryStreamTemp, pInsertImageParameters.pCustomProperties.GetType()))
                {
                    // Each temp file name is the temp folder string, then a hex unique id, then an
                    // extension, with no separator added here. The properties are serialized to
                    // memory first, so a file is written only when ObjectToStream returns true.
                    fbxEditorImagePropertiesCore.CustomPropertiesFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".obj";

                    FileStream fileStreamTemp = new FileStream(fbxEditorImagePropertiesCore.CustomPropertiesFileName, FileMode.Create);

                    // CopyTo copies only from the current position, so the stream is rewound to
                    // copy the whole content.
                    memoryStreamTemp.Position = 0;

                    memoryStreamTemp.CopyTo(fileStreamTemp);

                    fileStreamTemp.Close();
                }
                else
                {
                    BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "ObjectToStream error");
                }
            }

            // write image data to file on disk
            if (pInsertImageParameters.pSourceImageStream != null)
            {
                fbxEditorImagePropertiesCore.SourceFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".bin";

                FileStream fileStreamSourceImageStream = new FileStream(fbxEditorImagePropertiesCore.SourceFileName, FileMode.Create);

                // The caller's stream is rewound, so the whole image data is written wherever the
                // caller left its position.
                pInsertImageParameters.pSourceImageStream.Position = 0;

                pInsertImageParameters.pSourceImageStream.CopyTo(fileStreamSourceImageStream);

                fileStreamSourceImageStream.Close();
            }
            else
            {
                // A missing source or final image is passed as an empty file name. A missing
                // context stream leaves that name unset.
                fbxEditorImagePropertiesCore.SourceFileName = "";
            }

            if (pInsertImageParameters.pFinalImage != null)
            {
                fbxEditorImagePropertiesCore.FinalFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".bmp";

                FileStream fileStreamFinalImage = new FileStream(fbxEditorImagePropertiesCore.FinalFileName, FileMode.Create);

                // The final image is always written as a BMP file.
                BitmapEncoder imageEncoderTemporary = new BmpBitmapEncoder();

                imageEncoderTemporary.Frames.Add(BitmapFrame.Create(pInsertImageParameters.pFinalImage));

                imageEncoderTemporary.Save(fileStreamFinalImage);

                fileStreamFinalImage.Close();
            }
            else
            {
                fbxEditorImagePropertiesCore.FinalFileName = "";
            }

            if (pInsertImageParameters.pContextDependantStream != null)
            {
                fbxEditorImagePropertiesCore.ContextDependantFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".bin";

                FileStream fileStreamContextDependantImageStream = new FileStream(fbxEditorImagePropertiesCore.ContextDependantFileName, FileMode.Create);

                pInsertImageParameters.pContextDependantStream.Position = 0;

                pInsertImageParameters.pContextDependantStream.CopyTo(fileStreamContextDependantImageStream);

                fileStreamContextDependantImageStream.Close();
            }

            fbxEditorImagePropertiesCore.FirstFrame = pInsertImageParameters.StartFrame;

            fbxEditorImagePropertiesCore.LengthInFrames = pInsertImageParameters.LengthInFrames;
            fbxEditorImagePropertiesCore.Left = pInsertImageParameters.Left;
            fbxEditorImagePropertiesCore.Top = pInsertImageParameters.Top;
            fbxEditorImagePropertiesCore.Visible = pInsertImageParameters.Visible;
            fbxEditorImagePropertiesCore.Depth = pInsertImageParameters.Depth;
            fbxEditorImagePropertiesCore.FramesNumber = pInsertImageParameters.FramesNumber;
            fbxEditorImagePropertiesCore.UserData = pInsertImageParameters.UserData;

            fbxEditorImagePropertiesCore.FadeInFrames = pInsertImageParameters.FadeInFrames;
            fbxEditorImagePropertiesCore.FadeOutFrames = pInsertImageParameters.FadeOutFrames;

            // The frame range is checked inside the overload, after the temp files have been
            // written. An out-of-range frame therefore throws with those files already on disk.
            bool status = InsertImage(fbxEditorImagePropertiesCore);

            // The object id is read back from the properties after the native insert. It is
            // assigned even when the status is false.
            ui32NewObjectId = fbxEditorImagePropertiesCore.ObjectId;

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// inserts movie overaly image into movie
        /// </summary>
        /// <param name="imageProperties">the image properties</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool InsertImage(TFBXEditorImagePropertiesCore imageProperties)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // The overlay must fit inside the movie: FirstFrame < frame count and FirstFrame +
            // LengthInFrames <= frame count. With 100 frames, first frame 95 and length 5 pass,
            // while length 6 throws TFrameIsOutOfRangeException.
            if (imageProperties.FirstFrame >= TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase) ||
                imageProperties.FirstFrame + imageProperties.LengthInFrames > TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase))
            {
                throw new TFrameIsOutOfRangeException(imageProperties.FirstFrame);
            }

            bool status = TFBXEditorCore_InsertImage(pFBXEditorBase, imageProperties.Object);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// inserts audio overlay into movie
        /// </summary>
        /// <param name="pAudioTrackProperties">the audio track properties</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool InsertAudioTrack(TAudioTrackPropertiesCore pAudioTrackProperties, ref UInt32 ui32NewObjectId)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            TFBXEditorAudioTrackPropertiesCore fbxEditorAudioTrackPropertiesCore = new TFBXEditorAudioTrackPropertiesCore();

            fbxEditorAudioTrackPropertiesCore.FirstFrame = pAudioTrackProperties.StartFrame;
            fbxEditorAudioTrackPropertiesCore.LengthInFrames = pAudioTrackProperties.LengthInFrames;
            fbxEditorAudioTrackPropertiesCore.LoopAudio = pAudioTrackProperties.LoopAudio;
            fbxEditorAudioTrackPropertiesCore.FadeOutFrames = pAudioTrackProperties.FadeOutFrames;
            fbxEditorAudioTrackPropertiesCore.UserData = pAudioTrackProperties.UserData;

            if (pAudioTrackProperties.pCustomProperties != null)
            {
                MemoryStream customPropertiesStreamTemporary = new MemoryStream();

                if (ObjectToStream(pAudioTrackProperties.pCustomProperties, customPropertiesStreamTemporary, pAudioTrackProperties.pCustomProperties.GetType()))
                {
                    fbxEditorAudioTrackPropertiesCore.CustomPropertiesFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".obj";

                    FileStream fileStreamCustomPropertiesTemporary = new FileStream(fbxEditorAudioTrackPropertiesCore.CustomPropertiesFileName, FileMode.Create);

                    customPropertiesStreamTemporary.Position = 0;

                    customPropertiesStreamTemporary.CopyTo(fileStreamCustomPropertiesTemporary);

                    fileStreamCustomPropertiesTemporary.Close();
                }
                else
                {
                    BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "ObjectToStream error");
                }
            }

            // The WAV file is always written, so pWAVStream must be set. There is no branch for a
            // missing stream.
            fbxEditorAudioTrackPropertiesCore.FinalFileName = GetTempFolder() + String.Format("{0:X}", TFBXUndoRedoManager.GenerateUniqueId()) + ".wav";

            FileStream fileStreamCorrectWAV = new FileStream(fbxEditorAudioTrackPropertiesCore.FinalFileName, FileMode.Create);

            pAudioTrackProperties.pWAVStream.Position = 0;

            pAudioTrackProperties.pWAVStream.CopyTo(fileStreamCorrectWAV);

            fileStreamCorrectWAV.Close();          

            bool status = InsertAudioTrack(fbxEditorAudioTrackPropertiesCore);

            // Set from the properties after the insert, whether or not it succeeded.
            ui32NewObjectId = fbxEditorAudioTrackPropertiesCore.ObjectId;

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// inserts audio object to movie :-)
        /// </summary>
        /// <param name="audioTrackProperties">the object properties</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool InsertAudioTrack(TFBXEditorAudioTrackPropertiesCore audioTrackProperties)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Same fit rule as for image overlays. An audio track may not start at or run past the
            // last video frame.
            if (audioTrackProperties.FirstFrame >= TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase) ||
                audioTrackProperties.FirstFrame + audioTrackProperties.LengthInFrames > TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase))
            {
                throw new TFrameIsOutOfRangeException(audioTrackProperties.FirstFrame);
            }

            bool status = TFBXEditorCore_InsertAudioTrack(pFBXEditorBase, audioTrackProperties.Object);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// Inserts marker into movie
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public bool InsertMarker(TMarkerPropertiesCore pInsertMarkerParameters, ref UInt32 ui32NewObjectId)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            TFBXEditorMarkerPropertiesCore fbxEditorMarkerPropertiesCore = new TFBXEditorMarkerPropertiesCore();

            fbxEditorMarkerPropertiesCore.FirstFrame = pInsertMarkerParameters.Frame;
            fbxEditorMarkerPropertiesCore.UserData = pInsertMarkerParameters.UserData;

            bool status = InsertMarker(fbxEditorMarkerPropertiesCore);

            ui32NewObjectId = fbxEditorMarkerPropertiesCore.ObjectId;

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// Inserts marker into movie
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool InsertMarker(TFBXEditorMarkerPropertiesCore markerProperties)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // A marker only needs its frame to be inside the movie, since it has no length.
            if (markerProperties.FirstFrame >= TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase))
            {
                throw new TFrameIsOutOfRangeException(markerProperties.FirstFrame);
            }

            bool status = TFBXEditorCore_InsertMarker(pFBXEditorBase, markerProperties.Object);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// freeze frame in movie, draft will be update from this frame
        /// </summary>
        /// <param name="ui32FrameNumber">frame where freeze movie and draft</param>
        /// <param name="ui32LengthInFrames">freeze frames number</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool FreezeFrame(UInt32 ui32FrameNumber, UInt32 ui32LengthInFrames)
        {
            // Overload choice: a constant int argument such as 2 binds to this UInt32 frame count.
            // An int variable binds to the double seconds overload instead, because a non-constant
            // int does not convert implicitly to UInt32.
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}", ui32FrameNumber, ui32LengthInFrames);

            bool status = TFBXEditorCore_FreezeFrame(pFBXEditorBase, ui32FrameNumber, ui32LengthInFrames);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// freeze frame in movie, draft will be update from this frame
        /// </summary>
        /// <param name="ui32FrameNumber">frame where freeze movie and draft</param>
        /// <param name="dSeconds">freeze seconds number</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool FreezeFrame(UInt32 ui32FrameNumber, double dSeconds)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}", ui32FrameNumber, dSeconds);

            bool status = TFBXEditorCore_FreezeFrame(pFBXEditorBase, ui32FrameNumber, dSeconds);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// Checks that video frames sample times are ascending
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool CheckSampleTimes()
        {
            return TFBXEditorCore_CheckSampleTimes(pFBXEditorBase);
        }

        /// <summary>
        /// repeate selected frames up to specified count
        /// </summary>
        /// <param name="ui32StartFrame">first frame to repeate</param>
        /// <param name="ui32EndFrame">last frame to repeate</param>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool RepeatFrames(UInt32 ui32StartFrame, UInt32 ui32EndFrame)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool status = TFBXEditorCore_RepeatFrames(pFBXEditorBase, ui32StartFrame, ui32EndFrame);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", status);

            return status;
        }

        /// <summary>
        /// returns selected frame
        /// </summary>
        /// <param name="bIncludeMovieObjects">if including object will veytimeconsumig</param>
        public unsafe BitmapSource GetCurrentFrameAsBitmapSource([MarshalAsAttribute(UnmanagedType.U1)] bool bIncludeMovieObjects)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            System.Windows.Media.PixelFormat pixelFormatTemporary = System.Windows.Media.PixelFormats.Bgr32;

            UInt32 ui32Height = TFBXEditorCore_GetHeight(pFBXEditorBase);

            // Bgr32 at 96 dpi gives 4 bytes per pixel and one pixel per device-independent unit.
            // The bitmap's own stride is passed so native rows follow WPF's row pitch.
            WriteableBitmap bitmapWriteableTemporary = new WriteableBitmap((int)TFBXEditorCore_GetWidth(pFBXEditorBase),
                (int)ui32Height,
                96,
                96,
                pixelFormatTemporary,
                null);

            // The bitmap must be locked before native code writes into BackBuffer. AddDirtyRect
            // over the full area makes WPF redraw the new pixels, and Unlock ends the write.
            bitmapWriteableTemporary.Lock();

            IntPtr pImage = bitmapWriteableTemporary.BackBuffer;

            UInt32 ui32BackBufferSize = (UInt32)bitmapWriteableTemporary.BackBufferStride * ui32Height;

            TFBXEditorCore_GetCurrentFrame(pFBXEditorBase, (byte*)pImage.ToPointer(), ui32BackBufferSize, (UInt32)bitmapWriteableTemporary.BackBufferStride, bIncludeMovieObjects);

            Int32Rect Int32Rect = new Int32Rect(0, 0, bitmapWriteableTemporary.PixelWidth, bitmapWriteableTemporary.PixelHeight);

            bitmapWriteableTemporary.AddDirtyRect(Int32Rect);

            bitmapWriteableTemporary.Unlock();

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

            return bitmapWriteableTemporary;

        }

        #region FBXEditorCore_FindVideoFrameIndexByTimeMs

        /// <summary>
        /// call this function to get video frame index for a specified by time grame 
        /// </summary>
        /// <param name="time_ms">the frame time in ms</param>
        /// <returns>the video frame index</returns> 
        public unsafe UInt32 FindVideoFrameIndexByTimeMs(ulong time_ms)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter time {0}", time_ms);

            TestVideoTimeMs(time_ms);
            UInt32 ui32VideoFrameIndex = TFBXEditorCore_FindVideoFrameIndexByTimeMs(pFBXEditorBase, time_ms);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit index {0}", ui32VideoFrameIndex);

            return ui32VideoFrameIndex;
        }

        #endregion

        #region FBXEditorCore_FindVideoFrameIndexByTime

        /// <summary>
        /// call this function to get video frame index for a specified by time grame 
        /// </summary>
        /// <param name="time">the frame time in 100ns</param>
        /// <returns>the video frame index</returns>
        public unsafe UInt32 FindVideoFrameIndexByTime(ulong time)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter time {0}", time);

            TestVideoTime(time);
            UInt32 ui32VideoFrameIndex = TFBXEditorCore_FindVideoFrameIndexByTime(pFBXEditorBase, time);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit index {0}", ui32VideoFrameIndex);

            return ui32VideoFrameIndex;
        }

        #endregion

        #region FBXEditorCore_GetVideoFrameInfo

        /// <summary>
        /// gets information about selected frame
        /// </summary>
        /// <param name="frame_index">the frame number</param>
        /// <returns>the videoframe information</returns>
        public unsafe TFBXVideoFrameInfo GetVideoFrameInfo(UInt32 frame_index)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            // The index is checked before the native call fills the info. An out-of-range index
            // throws TFrameIsOutOfRangeException and nothing is written.
            TestVideoFrameIndex(frame_index);

            TFBXVideoFrameInfo tFBXVideoFrameInfo = new TFBXVideoFrameInfo(this);

            TFBXEditorCore_GetVideoFrameInfo(pFBXEditorBase, frame_index, tFBXVideoFrameInfo.GetPointer());

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return tFBXVideoFrameInfo;
        }

        #endregion

        #region FBXEditorCore_VideoFrameTimeToMs
        /// <summary>
        /// convert video frame time from 100ns to ms
        /// </summary>
        /// <param name="video_frame_time">clip time in 100ns</param>
        /// <returns>clip time in ms</returns>
        public unsafe ulong VideoFrameTimeToMs(ulong video_frame_time)
        {
            return TFBXEditorCore_VideoFrameTimeToMs(pFBXEditorBase, video_frame_time);
        }
        #endregion

        #region FBXEditorCore_VideoFrameTimeFromMs

        /// <summary>
        /// convert video frame time from  ms to 100ns
        /// </summary>
        /// <param name="video_frame_time_ms">frame time in ms</param>
        /// <returns>frame time in 100ns</returns>
        public unsafe ulong VideoFrameTimeFromMs(ulong video_frame_time_ms)
        {
            return TFBXEditorCore_VideoFrameTimeFromMs(pFBXEditorBase, video_frame_time_ms);
        }

        #endregion

        /// <summary>
        /// delegate to onFrameDisplayed
        /// </summary>
        /// <param name="ui32FrameNum">current frame_index</param>
        /// <param name="ui64SampleTime">not video_frame_time but audio/video sample time in 100ns</param>
        /// <param name="ui64SampleTimeMs">not video_frame_time but audio/video sample time in ms</param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]
        public delegate void TFrameDisplayedEvent(UInt32 ui32FrameNum, ulong ui64SampleTime, ulong ui64SampleTimeMs);

        /// <summary>
        /// delegate to  using private TEndOfPlayEvent OnEndOfPlay;
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, SetLastError = true)]
        public delegate void TEndOfPlayEvent();

        #region FBXEditorCore_SetMasterVolume / GetMasterVolume

        /// <summary>
        /// set audio master volume
        /// </summary>
        /// <param name="value">valume 0...1.0</param>
        private unsafe void SetMasterVolume(double value)
        {
            // Same narrowing to float as the MasterVolume setter.
            TFBXEditorCore_SetMasterVolume(pFBXEditorBase, (float)value);
        }

        /// <summary>
        /// get audio master volume
        /// </summary>
        /// <returns>master volume</returns>
        private unsafe double GetMasterVolume()
        {
            return TFBXEditorCore_GetMasterVolume(pFBXEditorBase);
        }

        #endregion

        #region FBXEditorCore_SetMute / GetMute

        /// <summary>
        /// set audio out mute
        /// </summary>
        private unsafe void SetMute([MarshalAsAttribute(UnmanagedType.U1)] bool value)
        {
            TFBXEditorCore_SetMute(pFBXEditorBase, value);
        }

        /// <summary>
        /// get audio out mute
        /// </summary>
        /// <returns>true if muted</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private unsafe bool GetMute()
        {
            return TFBXEditorCore_GetMute(pFBXEditorBase);
        }

        /// <summary>
        /// returns audio master volume
        /// </summary>
        /// <returns>audio master volume range between 0 and 1.0</returns>
        public unsafe double MasterVolume
        {
            get
            {
                return TFBXEditorCore_GetMasterVolume(pFBXEditorBase);
            }
            set
            {
                // The double is narrowed to float for the native call. Values are meant to be in
                // 0..1.0.
                TFBXEditorCore_SetMasterVolume(pFBXEditorBase, (float)value);
            }
        }

        /// <summary>
        /// returns audio out mute
        /// </summary>
        /// <returns>true if muted</returns>
        public unsafe bool Mute
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return TFBXEditorCore_GetMute(pFBXEditorBase);
            }
            [param: MarshalAsAttribute(UnmanagedType.U1)]
            set
            {
                TFBXEditorCore_SetMute(pFBXEditorBase, value);
            }
        }
        #endregion


        #region FBXEditorCore_GetRenderer
        /// <summary>
        /// This function retrives the instance of the video renderer which has been selected on Initialise
        /// </summary>
        public unsafe TVideoRenderersCore GetRenderer()
        {
            // GetRenderer and GetPlayFPS check for a closed editor and return Unknown or 0. Most
            // other members pass the pointer unchanged.
            if (pFBXEditorBase != null)
                return (TVideoRenderersCore)TFBXEditorCore_GetRenderer(pFBXEditorBase);

            return TVideoRenderersCore.TVideoRenderer_Unknown;
        }
        #endregion

        #region FBXEditorCore_GetPlayFPS

        /// <summary>
        /// returns play FPS
        /// </summary>
        public unsafe double GetPlayFPS()
        {
            if (pFBXEditorBase != null)
                return TFBXEditorCore_GetPlayFPS(pFBXEditorBase);

            return 0;
        }

        #endregion

        #region FBXEditorCore_GetImageObjectsList
        /// <summary>
        /// returns image objects list
        /// </summary>
        /// <returns>image objects list of objects</returns>
        public TImageObjectsListCore GetImageObjectsList()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TImageObjectsListCore i = new TImageObjectsListCore(this);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i;
        }
        #endregion

        #region FBXEditorCore_GetImageObjectsCount

        /// <summary>
        /// number if image overlays in movie
        /// </summary>
        /// <returns>number of image overlays</returns>
        public unsafe int GetImageObjectsCount()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            // Casting between the core enum and the native enum keeps the numeric value. The two
            // enums must therefore keep matching values.
            int i32Count = TFBXEditorCore_GetMovieObjectCount(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_Image);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i32Count;
        }
        #endregion

        #region FBXEditorCore_GetImageObject
        /// <summary>
        /// returns overlay object from overlays list
        /// </summary>
        /// <param name="i32Index">the index of overlay object</param>
        /// <returns>returns information about overlay object</returns>
        public unsafe TFBXMovieObject* GetImageObject(int i32Index)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TFBXMovieObject* pFBXMovieObject = TFBXEditorCore_GetMovieObjectAt(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_Image, i32Index);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return pFBXMovieObject;
        }
        #endregion

        #region FBXEditorCore_GetMarkerObjectsList
        /// <summary>
        /// returns marker objects list
        /// </summary>
        /// <returns>marker objects list</returns>
        public TMarkerObjectsListCore GetMarkerObjectsList()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TMarkerObjectsListCore i = new TMarkerObjectsListCore(this);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i;
        }
        #endregion

        #region FBXEditorCore_GetMarkerObjectsCount
        /// <summary>
        /// number of marher objects in movie
        /// </summary>
        /// <returns>number of marker objects</returns>
        public unsafe int GetMarkerObjectsCount()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            int i32Count = TFBXEditorCore_GetMovieObjectCount(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_Marker);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i32Count;
        }
        #endregion

        #region FBXEditorCore_GetMarkerObject
        /// <summary>
        /// gets marker object from markers list
        /// </summary>
        /// <param name="i32Index">lindex in lists</param>
        /// <returns>returns marker object</returns>
        public unsafe TFBXMovieObject* GetMarkerObject(int i32Index)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TFBXMovieObject* pFBXMovieObject = TFBXEditorCore_GetMovieObjectAt(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_Marker, i32Index);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return pFBXMovieObject;
        }
        #endregion


        #region FBXEditorCore_GetAudioTrackObjectsList
        /// <summary>
        /// returns audio tracks  objects lsit from overlays list
        /// </summary>
        /// <returns>audio track objects list</returns>
        public TAudioTrackObjectsListCore GetAudioTrackObjectsList()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TAudioTrackObjectsListCore i = new TAudioTrackObjectsListCore(this);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i;
        }
        #endregion

        #region FBXEditorCore_GetAudioTrackObjectsCount
        /// <summary>
        /// return audio track objects count
        /// </summary>
        /// <returns>number of audio track objects</returns>
        public unsafe int GetAudioTrackObjectsCount()
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            int i32Count = TFBXEditorCore_GetMovieObjectCount(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_AudioTrack);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return i32Count;
        }
        #endregion

        #region FBXEditorCore_GetAudioTrackObject
        /// <summary>
        /// gets audio frack object from audio tracks list
        /// </summary>
        /// <param name="i32Index">index in audio tracks  list</param>
        /// <returns>returns audio track object</returns>
        public unsafe TFBXMovieObject* GetAudioTrackObject(int i32Index)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TFBXMovieObject* pFBXMovieObject = TFBXEditorCore_GetMovieObjectAt(pFBXEditorBase, (TFBXMovieObjectTypes)TFBXMovieObjectTypesCore.TFBXMovieObjectTypes_AudioTrack, i32Index);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return pFBXMovieObject;
        }
        #endregion

        #region FBXEditorCore_GetObjectById
        /// <summary>
        /// gets movie objects object form mveie object list by it's id
        /// </summary>
        /// <param name="ui32ObjectId">the object id</param>
        /// <returns>movie object</returns>
        public unsafe TFBXMovieObject* GetObjectById(UInt32 ui32ObjectId)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            TFBXMovieObject* pFBXMovieObject = TFBXEditorCore_GetObjectById(pFBXEditorBase, ui32ObjectId);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return pFBXMovieObject;
        }
        #endregion

        #region FBXEditorCore_ObjectToStream
        /// <summary>
        /// serializes object to xml and writes it to the specified stream
        /// </summary>
        /// <param name="pObject">object to serialize and be saved in stream</param>
        /// <param name="pStream">stream where the object shold be saved in xml format</param>
        /// <param name="pType">the type of the object to get serialized</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static bool ObjectToStream(object pObject, Stream pStream, Type pType)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(pType);

            // leaveOpen is true, so pStream stays open after the writer closes. Callers then
            // rewind the memory stream and copy it to a file. Closing the writer flushes the XML
            // into the stream.
            StreamWriter streamWriter = new StreamWriter(pStream, System.Text.Encoding.UTF8, 1024, true);

            xmlSerializer.Serialize(streamWriter, pObject);

            streamWriter.Close();

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            // This point is reached only when Serialize did not throw. A serialization failure
            // surfaces as an exception, not as false.
            return true;
        }


        /// <summary>
        /// restores serialized xml stream the the object
        /// </summary>
        /// <param name="pStream">stream containing the xml for object of the specified type</param>
        /// <param name="pType">type of the resuting object</param>
        /// <returns>the object if success</returns>
        public static object StreamToObject(Stream pStream, Type pType)
        {
            // Closing this reader also closes pStream, so the caller cannot reuse that stream
            // afterwards.
            StreamReader streamReader = new StreamReader(pStream, System.Text.Encoding.UTF8, false);

            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(pType);

            object pObject = xmlSerializer.Deserialize(streamReader);

            streamReader.Close();

            return pObject;
        }

        #endregion

        #region FBXEditorCore_RemoveObjectById
        /// <summary>
        /// removes movie object by it's id
        /// </summary>
        /// <param name="ui32ObjectId">the object id</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool RemoveObjectById(UInt32 ui32ObjectId)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            bool bStatus = TFBXEditorCore_RemoveObjectById(pFBXEditorBase, ui32ObjectId);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return bStatus;
        }
        #endregion

        #region FBXEditorCore_SetSpeedFactor / GetSpeedFactor / GetMinSpeedFactor / GetMaxSpeedFactor

        /// <summary>
        /// set movie speed factor
        /// </summary>
        /// <param name="SpeedFactor">speed factor value [MinAllowedSpeedFactor..MaxAllowedSpeedFactor]</param>
        public unsafe double SpeedFactor
        {
            get
            {
                return TFBXEditorCore_GetSpeedFactor(pFBXEditorBase);
            }
            set
            {
                TFBXEditorCore_SetSpeedFactor(pFBXEditorBase, value);
            }
        }

        /// <summary>
        /// returns min speed factor allowed
        /// </summary>
        /// <returns>min allowed speed factor</returns>
        public static double MinSpeedFactor
        {
            get
            {
                // Static and independent of any editor, so the allowed range is known before a
                // movie is opened.
                return TFBXEditorCore_GetMinSpeedFactor();
            }
        }

        /// <summary>
        /// returns max speed factor allowed
        /// </summary>
        /// <returns>max allowed steed factor</returns>
        public static double MaxSpeedFactor
        {
            get
            {
                return TFBXEditorCore_GetMaxSpeedFactor();
            }
        }

        #endregion

        #region FBXEditorCore_TestVideoFrameIndex

        /// <summary>
        /// Tsts the index it into edited movie corect limits
        /// </summary>
        public unsafe void TestVideoFrameIndex(uint ui32FrameIndex)
        {
            UInt32 ui32Frames = TFBXEditorCore_GetVideoFramesNumber(pFBXEditorBase);

            // Valid indices are [0, frame count). For an empty movie, every index throws.
            if (ui32FrameIndex >= ui32Frames)
            {
                BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "Frame indexe %d is out of range [0..%d)", ui32FrameIndex, ui32Frames);
                throw new TFrameIsOutOfRangeException(ui32FrameIndex);
            }
        }

        #endregion

        #region FBXEditorCore_RefreshObjectInCache
        /// <summary>
        /// Refreshes object info in video frames cache
        /// </summary>
        /// <param name="ui32ObjectId">Object to refresh</param>
        public unsafe void RefreshObjectInCache(UInt32 ui32ObjectId)
        {
            TFBXEditorCore_RefreshObjectInCache(pFBXEditorBase, ui32ObjectId);
        }
        #endregion

        #region FBXEditorCore_GetVideoDecoder / FBXEditorCore_SetVideoDecoder / FBXEditorCore_GetPlayFPS
        /// <summary>
        /// returns the video decoder used to decode video frames
        /// </summary>
        /// <returns>returns video decoder {auto, software, hardware}</returns>
        public unsafe TVideoDecodersCore GetVideoDecoder()
        {
            // Same enum rule: the native decoder value is cast straight to TVideoDecodersCore.
            return (TVideoDecodersCore)TFBXEditorCore_GetVideoDecoder(pFBXEditorBase);
        }

        /// <summary>
        /// sets the video decoder uses for movie playback and draft update
        /// </summary>
        public unsafe void SetVideoDecoder(TVideoDecodersCore decoder)
        {
            // The core decoder value is cast by number to the native enum.
            TFBXEditorCore_SetVideoDecoder(pFBXEditorBase, (TFBXVideoDecoders)decoder);
        }
        #endregion

        #region FBXEditorCore_CreateHardLinkOrCopyFile

        /// <summary>
        /// creates a hard link to the source file, copies the file when the link cannot be created
        /// </summary>
        /// <param name="pwcSrcFile">source file</param>
        /// <param name="pwcDstFile">destination file</param>
        /// <param name="pbWasCopied">set to true when the file has been copied</param>
        /// <returns>true on success</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public static unsafe bool CreateHardLinkOrCopyFile(char* pwcSrcFile, char* pwcDstFile, bool* pbWasCopied)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool bStatus = false;

            // CreateHardLinkW takes the destination first, while CopyFileW takes the source first.
            // A hard link requires both paths on the same volume, so the copy covers the other
            // cases.
            Int32 bResult = CreateHardLinkW(pwcDstFile, pwcSrcFile, 0);

            if (bResult == 0)
            {
                // GetLastError is evaluated as an argument before the logging call runs. It
                // therefore reports the hard link failure.
                BBLogLibraryCore.BBLog.Warning(MethodBase.GetCurrentMethod(), "CreateHardLink error {0}, trying to copy file", GetLastError());

                // Passing 0 for bFailIfExists lets the copy overwrite an existing destination.
                bResult = CopyFileW(pwcSrcFile, pwcDstFile, 0);
                if (bResult != 0)
                {
                    BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "File has been copied");
                    // pbWasCopied may be null, and it is written only when a copy happens. Callers
                    // must set it to false beforehand to tell a link from a copy.
                    if (pbWasCopied != null)
                    {
                        *pbWasCopied = true;
                    }
                    bStatus = true;
                }
                else
                {
                    BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "CopyFile error {0}", GetLastError());
                    // Only logs extra context. The method still returns false.
                    LogFileAndDriveInfo(pwcSrcFile, pwcDstFile);
                }
            }
            else
            {
                BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "HL created");
                bStatus = true;
            }
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", bStatus);

            return bStatus;
        }
        #endregion

        #region FBXEditorCore_VideoTrackScale
        /// <summary>
        /// gets movie scale for the Duration of drafts and degraded mode of the movies
        /// </summary>
        /// <returns>the value of movie scale </returns>
        public unsafe UInt32 VideoTrackScale
        {
            get { return TFBXEditorCore_GetVideoTrackScale(pFBXEditorBase); }
        }
        #endregion

        #region FBXEditorCore_SetFrameEffect

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool SetFrameEffect(UInt32 ui32FrameIndex, TMP4VideoFrameEffectCore effect)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            // The effect is cast by number, so TMP4VideoFrameEffectCore must match
            // TMP4VideoFrameEffect value for value.
            bool bStatus = TFBXEditorCore_SetFrameEffect(pFBXEditorBase, ui32FrameIndex, (TMP4VideoFrameEffect)effect);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit");

            return bStatus;
        }

        #endregion

        #region FBXEditorCore_MultiExportFinish

        /// <summary>
        /// finish multi export, timestamps will be recalculated
        /// to connect concatenated movies (done after the last export)
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool MultiExportFinish()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool bStatus = TFBXEditorCore_MultiExportFinish(pFBXEditorBase);

            // Once the parameters are cleared, later progress reports pass through without
            // multi-movie scaling.
            if (pFBXMultiExportProgressorParameters != null)
            {
                ((IDisposable)pFBXMultiExportProgressorParameters).Dispose();
            }
            pFBXMultiExportProgressorParameters = null;

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", bStatus);

            return bStatus;
        }

        #endregion

        #region FBXEditorCore_CalculateObjectNewFirstFrameAndLength

        /// <summary>
        /// calculates first frame and lengtt on object when concatenated 
        /// </summary>
        /// <param name="pCurrentVideoFramesInfo">current movie video frame info</param>
        /// <param name="fbxSourceMovie">source movie thwt contein the object to be placed on new movie</param>
        /// <param name="pSourceVideoFramesInfo">source movie video frames info</param>
        /// <param name="pMovieObject">the object to place into ver movie</param>
        /// <param name="ui64VideoTrackOffsetMs">real presentation name time in sub movies, this argument is to shift start of object separated by gaps between sub-movies</param> 
        /// <returns>false if the object first frame is out of the source movie range</returns>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool CalculateObjectNewFirstFrameAndLength(
            TFBXVideoFrameInfo[] pCurrentVideoFramesInfo,
            TFBXEditorCore fbxSourceMovie,
            TFBXVideoFrameInfo[] pSourceVideoFramesInfo,
            TFBXMovieObject *pMovieObject,
            UInt64 ui64VideoTrackOffsetMs
            )
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0} - {1}, {2}", pMovieObject->ui32FirstFrame, pMovieObject->ui32LengthInFrames, pSourceVideoFramesInfo.Length);

            // Moves an object from the source movie onto this movie by time rather than by index,
            // because frame indices differ between the two movies. The object's first frame must
            // lie inside pSourceVideoFramesInfo. Otherwise false is returned and the object is
            // left unchanged.
            UInt32 i = pMovieObject->ui32FirstFrame;
            if (i >= pSourceVideoFramesInfo.Length)
            {
                BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit ui32FirstFrame is out of range {0} >= {1}", i, pSourceVideoFramesInfo.Length);
                return false;
            }

            // A length of zero means the object spans the whole movie. In that case only its first
            // frame is rewritten below, and its length stays zero.
            bool bFullLength = pMovieObject->ui32LengthInFrames == 0;

            UInt64 ui64TimeOffset = pSourceVideoFramesInfo[i].TimeMs;

            UInt32 ui32LastFrameIndex = i;

            if (!bFullLength)
            {
                UInt32 ui32Length = pMovieObject->ui32LengthInFrames;

                // 0xFFFFFFFF is treated as an open length, so the end is taken from the last
                // source frame. Any other nonzero length ends at first frame + length - 1.
                if (ui32Length != 0xFFFFFFFF)
                {
                    // A length that runs past the end of the source is clipped in place. With 100
                    // source frames, first frame 90 and length 20, the length becomes 10 and the
                    // last frame index becomes 90 + 10 - 1 = 99.
                    if (ui32Length > pSourceVideoFramesInfo.Length - i)
                    {
                        BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "the object length is larger than the number of frames");
                        pMovieObject->ui32LengthInFrames = (UInt32)(pSourceVideoFramesInfo.Length - pMovieObject->ui32FirstFrame);
                    }
                    ui32LastFrameIndex += pMovieObject->ui32LengthInFrames - 1;
                }
                else
                {
                    BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "the object length is infinite");
                    ui32LastFrameIndex = (UInt32)pSourceVideoFramesInfo.Length - 1;
                }
            }

            // The end time is the last tick inside the last frame, that is start plus duration
            // minus one. This keeps the end lookup in the frame that holds it, not the one after.
            // A frame at 400000 with duration 400000 gives 799999.
            UInt64 ui64EndTime = pSourceVideoFramesInfo[ui32LastFrameIndex].Time + pSourceVideoFramesInfo[ui32LastFrameIndex].Duration - 1;

            // The end is converted to ms using the source movie's timing, then shifted by the
            // sub-movie offset. Milliseconds are the only scale the two movies share.
            UInt64 ui64EndMs = TFBXEditorCore.TFBXEditorCore_VideoFrameTimeToMs(fbxSourceMovie.pFBXEditorBase, ui64EndTime) + ui64VideoTrackOffsetMs;

            // The start is the source first frame's ms time plus the same offset, converted into
            // this movie's frame time. It can then be compared with the Time and Duration values
            // in pCurrentVideoFramesInfo.
            UInt64 ui64FirstMs = TFBXEditorCore.TFBXEditorCore_VideoFrameTimeFromMs(this.pFBXEditorBase, ui64TimeOffset + ui64VideoTrackOffsetMs);

            UInt64 ui6421 = TFBXEditorCore.TFBXEditorCore_VideoFrameTimeFromMs(this.pFBXEditorBase, ui64EndMs);

            // These are the results kept when no frame matches: first frame 0, and for objects
            // that are not full length, a length of 1.
            pMovieObject->ui32FirstFrame = 0;
            if (!bFullLength)
            {
                pMovieObject->ui32LengthInFrames = 1;
            }
            // A frame matches a time when the time lies in [Time, Time + Duration). A start match
            // does not stop the loop, but an end match does. The length is counted from the start
            // frame already found, so a start in frame 12 and an end in frame 20 give a length of
            // 20 - 12 + 1 = 9. For full-length objects only the first frame is searched, and the
            // loop runs over every frame.
            for (i = 0; i < pCurrentVideoFramesInfo.Length; ++i)
            {
                if (ui64FirstMs >= pCurrentVideoFramesInfo[i].Time  &&
                    ui64FirstMs < pCurrentVideoFramesInfo[i].Time + pCurrentVideoFramesInfo[i].Duration)
                {
                    pMovieObject->ui32FirstFrame = i;
                }
                if (!bFullLength  &&
                    ui6421 >= pCurrentVideoFramesInfo[i].Time  &&
                    ui6421 < pCurrentVideoFramesInfo[i].Time + pCurrentVideoFramesInfo[i].Duration)
                {
                    pMovieObject->ui32LengthInFrames = i - pMovieObject->ui32FirstFrame + 1;
                    break;
                }
            }
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit {0} - {1}", pMovieObject->ui32FirstFrame, pMovieObject->ui32LengthInFrames);

            return true;
        }

        #endregion

        #region FBXEditorCore_EnableMovieObjectsForPlayback

        /// <summary>
        /// Switches whether movie objects are drawn during playback.
        /// </summary>
        public unsafe void EnableMovieObjectsForPlayback([MarshalAsAttribute(UnmanagedType.U1)] bool bEnable)
        {
            TFBXEditorCore_EnableMovieObjectsForPlayback(pFBXEditorBase, bEnable);
        }

        #endregion

        #region FBXEditorCore_GetMovieOverlaysCount

        public unsafe int GetMovieOverlaysCount( )
        {
            return TFBXEditorCore_GetMovieOverlaysCount(pFBXEditorBase);
        }

        #endregion

        #region FBXEditorCore_DeleteMovieOverlay

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool DeleteMovieOverlay(int i32MovieOverlayIndex)
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            bool bStatus = TFBXEditorCore_DeleteMovieOverlay(pFBXEditorBase, i32MovieOverlayIndex);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", bStatus);

            return bStatus;
        }

        #endregion

        #region FBXEditorCore_UpdateMovieOverlay

        /// <summary>
        /// The overlay is addressed by index. Alpha is a byte from 0 to 255, and the scaling factor
        /// is passed unchanged.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public unsafe bool UpdateMovieOverlay(int i32MovieOverlayIndex, int i32Left, int i32Top, byte ui8Alpha_0_255, float fScalingFactor)
        {
            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter");

            bool bStatus = TFBXEditorCore_UpdateMovieOverlay(pFBXEditorBase, i32MovieOverlayIndex, i32Left, i32Top, ui8Alpha_0_255, fScalingFactor);

            BBLogLibraryCore.BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", bStatus);

            return bStatus;
        }

        #endregion

        #region FBXEditorCore_ClearMovieOverlays

        public unsafe void ClearMovieOverlays()
        {
            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            TFBXEditorCore_ClearMovieOverlays(pFBXEditorBase);

            BBLogLibraryCore.BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region FBXEditorCore_SetAudioMixQuality

        /// <summary>
        /// Chooses the audio mix quality. True selects high quality.
        /// </summary>
        public unsafe void SetAudioMixQuality([MarshalAsAttribute(UnmanagedType.U1)] bool bHighQuality)
        {
            TFBXEditorCore_SetAudioMixQuality(pFBXEditorBase, bHighQuality);
        }

        #endregion

        #endregion

    }
}
