/*
 * Presents a marker object's editor properties over the native block behind pObject, adding no
 * fields beyond its multi-frame base. The parameterless constructor stores 3 in the block's first
 * 32-bit field. The pointer constructor adopts an existing block unchanged.
 * CreateMarkerPropertiesCore reads the list index stored at byte offset 4 and pairs it with the
 * caller's marker list in a new TMarkerPropertiesCore.
 */
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public class TFBXEditorMarkerPropertiesCore : TFBXEditorMultiFramesObjectPropertiesCore
    {
        unsafe public TFBXEditorMarkerPropertiesCore()
            : base()
        {
            try
            {
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
                *(int*)pObject = 3;
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            }
            catch
            {
                // Undoes the base construction before rethrowing, so a failed constructor does not
                // keep base resources.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// No tag is written here, so the adopted block keeps whatever value its first field
        /// already holds.
        /// </summary>
        unsafe public TFBXEditorMarkerPropertiesCore(TFBXMovieObject* pObject)
            : base(pObject)
        {
        }

        unsafe private void DestructManagedResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
            // Managed cleanup chains into native cleanup, which currently only logs.
            DestructNativeResources();
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe private void DestructNativeResources()
        {
            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");

            BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
        }

        unsafe public TMarkerPropertiesCore CreateMarkerPropertiesCore(TMarkerObjectsListCore pMarkerObjectsListCore)
        {
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
            // For example, a stored value of 5 yields a TMarkerPropertiesCore built with list
            // index 5.
            uint ListIndex = *(uint*)((byte*)pObject + 4);
            TMarkerPropertiesCore MarkerPropertiesCore = new TMarkerPropertiesCore(pMarkerObjectsListCore, ListIndex);
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            return MarkerPropertiesCore;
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
                    // A finally block guarantees base disposal even if local cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // With disposing false, only the native cleanup runs before the base class is
                    // released.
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
