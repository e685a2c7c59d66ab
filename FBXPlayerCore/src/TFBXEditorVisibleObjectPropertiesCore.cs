/*
 * Adds position, stacking depth and visibility to the multi-frame editor properties by mapping
 * fields at fixed offsets of the native block behind pObject. The image properties class derives
 * from it. Both constructors defer to the multi-frame base, and the parameterless one only logs
 * around that call. The cleanup methods only log, and Dispose forwards the disposing flag to the
 * base class in a finally block.
 */
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public class TFBXEditorVisibleObjectPropertiesCore : TFBXEditorMultiFramesObjectPropertiesCore
    {
        public TFBXEditorVisibleObjectPropertiesCore()
            : base()
        {
            try
            {
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            }
            catch
            {
                // Disposes the base class before rethrowing if anything in the constructor body
                // fails.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Wraps an existing native block without logging.
        /// </summary>
        unsafe public TFBXEditorVisibleObjectPropertiesCore(TFBXMovieObject* pObject)
            : base(pObject)
        {
        }

        /// <summary>
        /// Managed cleanup does not chain into native cleanup here, and both methods only log.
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

        unsafe public int Left
        {
            get
            {
                // Left and Top are signed 32-bit values at offsets 16 and 20, so positions may be
                // negative.
                return *(int*)((byte*)pObject + 16);
            }
            set
            {
                *(int*)((byte*)pObject + 16) = value;
            }
        }

        unsafe public int Top
        {
            get
            {
                return *(int*)((byte*)pObject + 20);
            }
            set
            {
                *(int*)((byte*)pObject + 20) = value;
            }
        }

        unsafe public uint Depth
        {
            get
            {
                // Depth is an unsigned 32-bit field at 10268, well past Top. The bool follows at
                // 10272, and the image class's first string begins at 10276.
                return *(uint*)((byte*)pObject + 10268);
            }
            set
            {
                *(uint*)((byte*)pObject + 10268) = value;
            }
        }

        unsafe public bool Visible
        {
            get
            {
                // Reads one byte at offset 10272 as a C# bool.
                return *(bool*)((byte*)pObject + 10272);
            }
            set
            {
                *(bool*)((byte*)pObject + 10272) = value;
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
                    // Base disposal runs in a finally block so it happens even if the managed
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
                    // On the non-disposing path, native cleanup runs first and the base class is
                    // released afterwards.
                    base.Dispose(false);
                }
            }
        }
    }
}
