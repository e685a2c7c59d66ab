/*
 * Exposes an image object's editor properties by reading and writing the native block behind
 * pObject at fixed byte offsets. It adds file names, frame counts and fades on top of the position
 * and visibility fields of its base. The parameterless constructor stores 1 in the block's first
 * field. CreateImagePropertiesCore builds a TImagePropertiesCore from the stored list index and
 * starts it with no source stream and no final image. Disposal follows the same managed-then-base
 * order as the other editor property classes.
 */
using BBLogLibraryCore;
using System;

namespace FBXPlayerCore
{
    public class TFBXEditorImagePropertiesCore : TFBXEditorVisibleObjectPropertiesCore
    {
        unsafe public TFBXEditorImagePropertiesCore()
            : base()
        {
            try
            {
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
                *(int*)pObject = 1;
                BBLog.Info(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            }
            catch
            {
                // Releases whatever the base constructors set up, then rethrows the original
                // exception.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Wraps an existing block and leaves its first field as it is.
        /// </summary>
        unsafe public TFBXEditorImagePropertiesCore(TFBXMovieObject* pObject)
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

        unsafe public string SourceFileName
        {
            get
            {
                // The name starts at byte offset 10276, and the next string starts at 15396. That
                // leaves 5120 bytes, or at most 2560 UTF-16 characters including the terminator.
                return new String((char*)((byte*)pObject + 10276));
            }
            set
            {
                SetString((char*)((byte*)pObject + 10276), value);
            }
        }

        unsafe public string FinalFileName
        {
            get
            {
                // Spans 15396 to 20516, where FramesNumber begins, so it has the same
                // 2560-character room as SourceFileName.
                return new String((char*)((byte*)pObject + 15396));
            }
            set
            {
                SetString((char*)((byte*)pObject + 15396), value);
            }
        }

        unsafe public string ContextDependantFileName
        {
            get
            {
                // This string begins at 25656, past the three frame fields that end at 20528.
                return new String((char*)((byte*)pObject + 25656));
            }
            set
            {
                SetString((char*)((byte*)pObject + 25656), value);
            }
        }

        unsafe public uint FramesNumber
        {
            get
            {
                // The three frame fields sit in consecutive 4-byte slots at 20516, 20520 and
                // 20524.
                return *(uint*)((byte*)pObject + 20516);
            }
            set
            {
                *(uint*)((byte*)pObject + 20516) = value;
            }
        }

        unsafe public uint FadeInFrames
        {
            get
            {
                return *(uint*)((byte*)pObject + 20520);
            }
            set
            {
                *(uint*)((byte*)pObject + 20520) = value;
            }
        }

        unsafe public uint FadeOutFrames
        {
            get
            {
                // This property hides the base FadeOutFrames at offset 15400. Access through a
                // TFBXEditorImagePropertiesCore reference uses offset 20524, and access through a
                // base-class reference uses 15400.
                return *(uint*)((byte*)pObject + 20524);
            }
            set
            {
                *(uint*)((byte*)pObject + 20524) = value;
            }
        }

        unsafe public TImagePropertiesCore CreateImagePropertiesCore(TImageObjectsListCore pImageObjectsListCore)
        {
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Enter");
            // Reads the same offset-4 list index that the audio and marker classes use.
            uint ListIndex = *(uint*)((byte*)pObject + 4);
            TImagePropertiesCore ImagePropertiesCore = new TImagePropertiesCore(pImageObjectsListCore, ListIndex);
            // The new properties object starts with both image pointers null, so no image data is
            // attached at creation.
            ImagePropertiesCore.pSourceImageStream = null;
            ImagePropertiesCore.pFinalImage = null;
            BBLog.InfoV(System.Reflection.MethodInfo.GetCurrentMethod(), "Exit");
            return ImagePropertiesCore;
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
                    // Runs in a finally block, so the base disposal happens even when the managed
                    // cleanup throws.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // The non-disposing path skips managed cleanup and runs only the native
                    // cleanup.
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
