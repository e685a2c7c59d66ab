/*
 * Wraps a native movie-object block, reached through pObject, as the editor's audio-track
 * properties, reading and writing its fields at fixed byte offsets. The parameterless constructor
 * stores 2 in the block's first 32-bit field, where the image and marker classes store 1 and 3.
 * The pointer constructor adopts an existing block as it is. CreateAudioTrackPropertiesCore turns
 * the block's stored list index into a TAudioTrackPropertiesCore bound to the list the caller
 * passes in.
 */
using BBLogLibraryCore;
using System;

namespace FBXPlayerCore
{
    public class TFBXEditorAudioTrackPropertiesCore : TFBXEditorMultiFramesObjectPropertiesCore
    {
        unsafe public TFBXEditorAudioTrackPropertiesCore()
            : base()
        {
            try
            {
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
                *(int*)pObject = 2;
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            }
            catch
            {
                // The base constructor has already run by now, so its resources are released here
                // before the bare throw rethrows the original exception.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Adopts an existing native block without writing its first field and without logging.
        /// </summary>
        unsafe public TFBXEditorAudioTrackPropertiesCore(TFBXMovieObject* pObject)
            : base(pObject)
        {
        }

        unsafe private void DestructManagedResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
            DestructNativeResources();
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe private void DestructNativeResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe public TAudioTrackPropertiesCore CreateAudioTrackPropertiesCore(TAudioTrackObjectsListCore pAudioTrackObjectsListCore)
        {
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
            // The list index is the unsigned 32-bit field at byte offset 4, right after the first
            // field at offset 0.
            uint ListIndex = *(uint*)((byte*)pObject + 4);
            TAudioTrackPropertiesCore AudioTrackPropertiesCore = new TAudioTrackPropertiesCore(pAudioTrackObjectsListCore, ListIndex);
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            return AudioTrackPropertiesCore;
        }

        unsafe public string FinalFileName
        {
            get
            {
                // Reads a null-terminated UTF-16 string starting at byte offset 10276 of the
                // native block.
                return new String((char*)((byte*)pObject + 10276));
            }
            set
            {
                SetString((char*)((byte*)pObject + 10276), value);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Managed cleanup also runs the native cleanup, so a disposing call covers
                    // both.
                    DestructManagedResources();
                }
                finally
                {
                    // This runs in a finally block, so the base class is disposed even if the
                    // local cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // Reached from a finalizer-style call, so only the native cleanup runs here.
                    DestructNativeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
