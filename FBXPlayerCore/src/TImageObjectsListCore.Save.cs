/*
 * Both methods look up an image object by id in the editor, copy data into new uniquely named
 * files in the editor's temp folder through SaveStreamToTempFile, and record the returned file
 * names on the object through a TFBXEditorImagePropertiesCore wrapper. SaveImages writes a part
 * only when its bit is set in ui32SaveLoadImageTypes and its data is not null, so one call can
 * update any subset of the source, final and context files. Both return false without writing
 * anything when the object lookup or its type check fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public partial class TImageObjectsListCore
    {
        /// <summary>
        /// Writes the chosen parts of an image object to new files in the editor's temp folder and
        /// points the object at them. Files of earlier states are kept, since undo steps refer to
        /// them. A part passed as null is left as it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(uint ui32ObjectId, Stream pSourceImageStream, BitmapSource pFinalImage, Stream pContextDependantStream, [MarshalAs(UnmanagedType.U1)] bool bUpdatePlayerCache, uint ui32SaveLoadImageTypes)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                // The object is handled only when the lookup found it and the first 32-bit value
                // it points to equals 1; in every other case the method returns false.
                if (objectById != null && *(int*)objectById == 1)
                {
                    TFBXEditorImagePropertiesCore tFBXEditorImagePropertiesCore = new TFBXEditorImagePropertiesCore(objectById);
                    // A part needs both its mask bit and non-null data: with only the final-image
                    // bit set, a given source stream is ignored.
                    if ((ui32SaveLoadImageTypes & TImageObjectsListCore.SaveLoadImageSourceType) != 0u && pSourceImageStream != null)
                    {
                        // The stream is copied whole, because SaveStreamToTempFile sets its
                        // position to 0 first; where the caller left the position does not matter.
                        tFBXEditorImagePropertiesCore.SourceFileName = this.pFBXEditorCore.SaveStreamToTempFile(pSourceImageStream, ".bin");
                    }
                    if ((ui32SaveLoadImageTypes & TImageObjectsListCore.SaveLoadImageFinalType) != 0u && pFinalImage != null)
                    {
                        // Written as a BMP file, as InsertImage does.
                        MemoryStream memoryStream = new MemoryStream();
                        BitmapEncoder imageEncoder = new BmpBitmapEncoder();
                        imageEncoder.Frames.Add(BitmapFrame.Create(pFinalImage));
                        // Save leaves the memory stream positioned at its end; no rewind is needed
                        // here, since SaveStreamToTempFile resets the position before copying.
                        imageEncoder.Save(memoryStream);
                        tFBXEditorImagePropertiesCore.FinalFileName = this.pFBXEditorCore.SaveStreamToTempFile(memoryStream, ".bmp");
                    }
                    if ((ui32SaveLoadImageTypes & TImageObjectsListCore.SaveLoadImageContextStreamType) != 0u && pContextDependantStream != null)
                    {
                        tFBXEditorImagePropertiesCore.ContextDependantFileName = this.pFBXEditorCore.SaveStreamToTempFile(pContextDependantStream, ".bin");
                    }
                    // The cache is refreshed only after every chosen file name has been stored on
                    // the object.
                    if (bUpdatePlayerCache)
                    {
                        this.pFBXEditorCore.RefreshObjectInCache(ui32ObjectId);
                    }
                    // Success does not mean a file was written: a mask of 0 writes nothing and
                    // still returns true.
                    result = true;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Serializes the custom properties to a new file in the temp folder, read back by
        /// LoadCustomProperties.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveCustomProperties(uint ui32ObjectId, object pCustomProperties)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                // Null custom properties give false before any serialization is tried.
                if (objectById != null && *(int*)objectById == 1 && pCustomProperties != null)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    // The runtime type of the value is passed, not object; when serialization
                    // fails, no file is written and the result stays false.
                    if (TFBXEditorCore.ObjectToStream(pCustomProperties, memoryStream, pCustomProperties.GetType()))
                    {
                        // The file name is stored through a wrapper created just for this one
                        // assignment.
                        new TFBXEditorImagePropertiesCore(objectById).CustomPropertiesFileName = this.pFBXEditorCore.SaveStreamToTempFile(memoryStream, ".obj");
                        result = true;
                    }
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }
    }
}
