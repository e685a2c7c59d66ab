/*
 * Adds frame timing to the editor properties of native movie objects by mapping unsigned fields at
 * fixed offsets of the block behind pObject. The audio and marker classes derive from it directly,
 * and image objects derive from it through the visible-object class. Its cleanup methods only log.
 * Dispose still passes the disposing flag on to the base class in a finally block.
 */
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public class TFBXEditorMultiFramesObjectPropertiesCore : TFBXEditorObjectPropertiesCore
    {
        public TFBXEditorMultiFramesObjectPropertiesCore()
            : base()
        {
            try
            {
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            }
            catch
            {
                // Releases what the base constructor set up, then rethrows the caught exception
                // unchanged.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Hands the existing native block to the base class without logging.
        /// </summary>
        unsafe public TFBXEditorMultiFramesObjectPropertiesCore(TFBXMovieObject* pObject)
            : base(pObject)
        {
        }

        /// <summary>
        /// Unlike the leaf classes, managed cleanup here does not call native cleanup, and both
        /// methods only log.
        /// </summary>
        unsafe private void DestructManagedResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe private void DestructNativeResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe public uint FirstFrame
        {
            get
            {
                // First frame and length are 4-byte unsigned fields at offsets 8 and 12, after the
                // first field at 0 and the list index at 4.
                return *(uint*)((byte*)pObject + 8);
            }
            set
            {
                *(uint*)((byte*)pObject + 8) = value;
            }
        }

        unsafe public uint LengthInFrames
        {
            get
            {
                return *(uint*)((byte*)pObject + 12);
            }
            set
            {
                *(uint*)((byte*)pObject + 12) = value;
            }
        }

        unsafe public uint FadeOutFrames
        {
            get
            {
                // Stored four bytes after the LoopAudio flag. The image class declares its own
                // FadeOutFrames at 20524, which hides this one.
                return *(uint*)((byte*)pObject + 15400);
            }
            set
            {
                *(uint*)((byte*)pObject + 15400) = value;
            }
        }

        unsafe public bool LoopAudio
        {
            get
            {
                // Reinterprets a single byte at offset 15396 as a C# bool.
                return *(bool*)((byte*)pObject + 15396);
            }
            set
            {
                *(bool*)((byte*)pObject + 15396) = value;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DestructManagedResources();
                }
                finally
                {
                    // Base disposal sits in a finally block so it happens even if the logging
                    // cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    DestructNativeResources();
                }
                finally
                {
                    // The non-disposing branch releases the base class the same way after native
                    // cleanup.
                    base.Dispose(false);
                }
            }
        }
    }
}
