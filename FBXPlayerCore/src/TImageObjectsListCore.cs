/*
 * Presents the image objects held by a TFBXEditorCore as a read-only list, and reads and writes
 * their fields, image files and custom properties by object id. Each per-id method asks the editor
 * core for a raw object pointer, goes on only when the pointer is non-null and its first int
 * equals 1, then reads or writes a value at a fixed byte offset from that pointer. When that check
 * fails, getters return 0, false or null and setters do nothing. Enumeration uses this instance as
 * its own enumerator, with one shared index. The load and save overloads all pass a bit mask of
 * image kinds to one worker method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    public partial class TImageObjectsListCore : IReadOnlyList<TImagePropertiesCore>, IEnumerable<TImagePropertiesCore>, IEnumerator<TImagePropertiesCore>
    {
        /// <summary>
        /// Bit flags for the image-kind mask that the load and save methods test with a bitwise
        /// AND, so they can be combined; for example 1 | 2 = 3 selects the source and the final
        /// image.
        /// </summary>
        public static uint SaveLoadImageSourceType = 1u;

        public static uint SaveLoadImageFinalType = 2u;

        /// <summary>
        /// Only passed on to SaveImages here; LoadImages never tests this bit, so a mask of 4 alone
        /// loads nothing.
        /// </summary>
        public static uint SaveLoadImageContextStreamType = 4u;

        /// <summary>
        /// Equals 1 | 2 | 4, so the overloads that take no mask select every image kind.
        /// </summary>
        public static uint SaveLoadImageAllType = 7u;

        /// <summary>
        /// Every member reads through this editor core. The list keeps no copy of object data, so
        /// each call sees the object's current state.
        /// </summary>
        private TFBXEditorCore pFBXEditorCore;

        /// <summary>
        /// The enumeration cursor. It is -1 before the first MoveNext, and it is shared by every
        /// enumerator handed out, because GetEnumerator returns this instance.
        /// </summary>
        private int i32CurrentIndex;

        /// <summary>
        /// Builds a bitmap from a file path or URI string. With OnLoad the whole image is decoded
        /// inside EndInit, so the file is not held open afterwards. IgnoreImageCache makes WPF
        /// reread the file even if an image with the same URI was loaded before, so a final image
        /// rewritten on disk is picked up.
        /// </summary>
        private static ImageSource BitmapFromUri(string source)
        {
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = new Uri(source);
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            // PreservePixelFormat keeps the file's own pixel format rather than letting WPF pick
            // one.
            bitmapImage.CreateOptions = (BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreImageCache);
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// The cursor starts at -1, so the first MoveNext moves to index 0.
        /// </summary>
        public TImageObjectsListCore(TFBXEditorCore pFBXEditorCore)
        {
            this.pFBXEditorCore = pFBXEditorCore;
            this.i32CurrentIndex = -1;
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Both Dispose paths end in ReleaseUnmanaged. Here, and in ReleaseUnmanaged, they only
        /// log.
        /// </summary>
        private void ReleaseManaged()
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            this.ReleaseUnmanaged();
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        private void ReleaseUnmanaged()
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Read from the editor core each time, so it follows objects being added or removed,
        /// including during a walk.
        /// </summary>
        public virtual int Count
        {
            get
            {
                return this.pFBXEditorCore.GetImageObjectsCount();
            }
        }

        /// <summary>
        /// Builds a new TImagePropertiesCore on every access from the object at that index, passing
        /// this list to it. It returns null when the core gives no object. Unlike GetById, no check
        /// of the object's first int is made here.
        /// </summary>
        public virtual TImagePropertiesCore this[int index]
        {
            get
            {
                TImagePropertiesCore result = null;
                unsafe
                {
                    TFBXMovieObject* imageObject = this.pFBXEditorCore.GetImageObject(index);
                    if (imageObject != null)
                    {
                        result = new TFBXEditorImagePropertiesCore(imageObject).CreateImagePropertiesCore(this);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reached from the non-generic IEnumerable path, so it also resets the shared cursor.
        /// </summary>
        public virtual IEnumerator GetEnumeratorNonGeneric()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorNonGeneric();
        }

        /// <summary>
        /// Returns this instance, so every enumerator shares i32CurrentIndex, which is reset here so
        /// each new walk starts from the first element.
        /// </summary>
        public virtual IEnumerator<TImagePropertiesCore> GetEnumerator()
        {
            this.Reset();
            return this;
        }

        /// <summary>
        /// Sets the cursor back to before the first element, so the next MoveNext yields index 0.
        /// </summary>
        public virtual void Reset()
        {
            this.i32CurrentIndex = -1;
        }

        /// <summary>
        /// Moves forward only while the next index is below Count, which is read again on each
        /// call. With Count 3 the cursor goes -1→0→1→2, returning true each time; the fourth call
        /// sees 3 &lt; 3 fail, returns false and leaves the cursor at 2.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            int num = this.i32CurrentIndex + 1;
            if (num < this.Count)
            {
                this.i32CurrentIndex = num;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new properties object each time it is read, by way of GetCurrent and the
        /// indexer.
        /// </summary>
        public virtual TImagePropertiesCore Current
        {
            get
            {
                return this.GetCurrent();
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        /// <summary>
        /// Uses the shared cursor as is. Before the first MoveNext it passes -1 to the indexer.
        /// </summary>
        public virtual TImagePropertiesCore GetCurrent()
        {
            return this[this.i32CurrentIndex];
        }

        /// <summary>
        /// Fills the given properties object from the files recorded for its object id. Each bit in
        /// the mask is honoured only if the matching file exists, so a missing file leaves that
        /// field unchanged. The method returns false on every path, so callers have to check
        /// pSourceImageStream and pFinalImage to see what was loaded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadImages(TImagePropertiesCore pImagePropertiesCore, uint ui32SaveLoadImageTypes)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(pImagePropertiesCore.ObjectId);
                // The same guard used throughout: a null pointer or a first int other than 1 skips
                // all work.
                if (objectById != null && *(int*)objectById == 1)
                {
                    TFBXEditorImagePropertiesCore tFBXEditorImagePropertiesCore = new TFBXEditorImagePropertiesCore(objectById);
                    // Example: a mask of 3 with only the final file present skips this branch and
                    // still loads the final image below.
                    if ((ui32SaveLoadImageTypes & TImageObjectsListCore.SaveLoadImageSourceType) != 0u && System.IO.File.Exists(tFBXEditorImagePropertiesCore.SourceFileName))
                    {
                        // The stream stays open and is owned by the properties object.
                        // FileShare.Read lets other readers open the file meanwhile. It is closed
                        // by the holder, as UpdateFinalImageFromGifStream does with
                        // CloseImagesAndStreams.
                        pImagePropertiesCore.pSourceImageStream = new System.IO.FileStream(tFBXEditorImagePropertiesCore.SourceFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    }
                    if ((ui32SaveLoadImageTypes & TImageObjectsListCore.SaveLoadImageFinalType) != 0u && System.IO.File.Exists(tFBXEditorImagePropertiesCore.FinalFileName))
                    {
                        // BitmapFromUri returns a BitmapImage, which derives from BitmapSource, so
                        // this cast holds.
                        pImagePropertiesCore.pFinalImage = (BitmapSource)TImageObjectsListCore.BitmapFromUri(tFBXEditorImagePropertiesCore.FinalFileName);
                    }
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { false });
            return false;
        }

        /// <summary>
        /// Loads every image kind by passing the full mask. The result is whatever the masked
        /// overload returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadImages(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.LoadImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageAllType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Loads only the source image stream. The final image is left as it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadSourceImage(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.LoadImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageSourceType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Loads only the final image. The source stream is left as it is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadFinalImage(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.LoadImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageFinalType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Forwards to the six-argument SaveImages with no context-dependent stream and with the
        /// player cache update turned on.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(uint ui32ObjectId, Stream pSourceImageStream, BitmapSource pFinalImage, uint ui32SaveLoadImageTypes)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(ui32ObjectId, pSourceImageStream, pFinalImage, null, true, ui32SaveLoadImageTypes);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Saves every image kind for the id from the given source stream and final bitmap.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(uint ui32ObjectId, Stream pSourceImageStream, BitmapSource pFinalImage)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(ui32ObjectId, pSourceImageStream, pFinalImage, TImageObjectsListCore.SaveLoadImageAllType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Like the overload above, but takes a context-dependent stream and lets the caller turn
        /// off the player cache update. The mask is always the full one.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(uint ui32ObjectId, Stream pSourceImageStream, BitmapSource pFinalImage, Stream pContextDependantStream, [MarshalAs(UnmanagedType.U1)] bool bUpdatePlayerCache)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(ui32ObjectId, pSourceImageStream, pFinalImage, pContextDependantStream, bUpdatePlayerCache, TImageObjectsListCore.SaveLoadImageAllType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Saves the images held in a properties object under its ObjectId. It returns false
        /// without saving when the id fails the object check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(TImagePropertiesCore pImagePropertiesCore, uint ui32SaveLoadImageTypes)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool flag = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(pImagePropertiesCore.ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    // All three image fields of the properties object are passed on. The mask
                    // decides which of them are written, and the cache update is always requested.
                    flag = this.SaveImages(pImagePropertiesCore.ObjectId, pImagePropertiesCore.pSourceImageStream, pImagePropertiesCore.pFinalImage, pImagePropertiesCore.pContextDependantStream, true, ui32SaveLoadImageTypes);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { flag });
            return flag;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveImages(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageAllType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes only the source image stream of the properties object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveSourceImage(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageSourceType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes only the final image of the properties object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveFinalImage(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = this.SaveImages(pImagePropertiesCore, TImageObjectsListCore.SaveLoadImageFinalType);
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Saves a GIF-style final stream for the object, then stores the frame count in the object
        /// and asks the core to refresh its cached copy. It returns true once the object check
        /// passes, whatever the inner save returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveGifImages(uint ui32ObjectId, Stream pSourceStreamImage, Stream pFinalImage, uint ui32FramesNumber)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    // The final image goes in as the context-dependent stream with no bitmap, and
                    // the cache update is turned off, because RefreshObjectInCache runs below
                    // after the frame count is written.
                    this.SaveImages(ui32ObjectId, pSourceStreamImage, null, pFinalImage, false);
                    *(int*)((byte*)objectById + 20516) = (int)ui32FramesNumber;
                    // Comes after the frame-count write so the refreshed cache entry carries the
                    // new count.
                    this.pFBXEditorCore.RefreshObjectInCache(ui32ObjectId);
                    result = true;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Rebuilds the final animated image from the object's stored source stream with the given
        /// size, opacity, rotation and flips, then saves it with its frame count. It returns false
        /// when the id yields no properties object. Width and height are cast from uint to int, so
        /// values above int.MaxValue become negative.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateFinalImageFromGifStream(uint ui32ObjectId, uint i32FinalFrameWidth, uint i32FinalFrameHeight, double dOpacity, double dRotateDegrees, [MarshalAs(UnmanagedType.U1)] bool flipHoriz, [MarshalAs(UnmanagedType.U1)] bool flipVert, TProgressEvent ProgressEvent)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool flag = false;
            Stream pFinalImage = null;
            uint ui32FramesNumber = 0u;
            TImagePropertiesCore byId = this.GetById(ui32ObjectId);
            if (byId != null)
            {
                // Only the source stream is needed as input here, so only that bit is loaded.
                byId.LoadImages(TImageObjectsListCore.SaveLoadImageSourceType);
                // The stream and the frame count come back through the ref arguments. They start
                // as null and 0 and keep those values unless the call sets them.
                TImagePropertiesCore.CreateFinalImageFromGifStream(byId.pSourceImageStream, (int)i32FinalFrameWidth, (int)i32FinalFrameHeight, dOpacity, dRotateDegrees, flipHoriz, flipVert, ref pFinalImage, ref ui32FramesNumber, ProgressEvent);
                // A null source stream is passed, so only the rebuilt final stream and the frame
                // count are handed to SaveGifImages.
                flag = this.SaveGifImages(ui32ObjectId, null, pFinalImage, ui32FramesNumber);
                // Closes the source stream opened by LoadImages above, so the source file is not
                // left locked.
                byId.CloseImagesAndStreams();
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { flag });
            return flag;
        }

        /// <summary>
        /// Any non-zero byte at the flag offset counts as visible. It returns false both for a
        /// hidden object and for an id that fails the check.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetVisible(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = (*((byte*)objectById + 10272) != 0);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes a single byte through a bool pointer at the same offset that GetVisible reads.
        /// </summary>
        public virtual void SetVisible(uint ui32ObjectId, [MarshalAs(UnmanagedType.U1)] bool bVisible)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(bool*)((byte*)objectById + 10272) = bVisible;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Returns 0 when the id fails the check, which can't be told apart from a stored depth of
        /// 0.
        /// </summary>
        public virtual uint GetDepth(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 10268);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// The uint is stored through an int pointer. The bit pattern is kept, so GetDepth returns
        /// the same value.
        /// </summary>
        public virtual void SetDepth(uint ui32ObjectId, uint ui32Depth)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 10268) = (int)ui32Depth;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads a signed int, so negative positions are kept. It returns 0 for an unknown id.
        /// </summary>
        public virtual int GetLeft(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            int result = 0;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(int*)((byte*)objectById + 16);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes a signed int at the offset GetLeft reads. Nothing here refreshes the editor
        /// core's cache.
        /// </summary>
        public virtual void SetLeft(uint ui32ObjectId, int i32Left)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 16) = i32Left;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads the signed vertical position, 4 bytes after the left value. It returns 0 for an
        /// unknown id.
        /// </summary>
        public virtual int GetTop(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            int result = 0;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(int*)((byte*)objectById + 20);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes a signed int at the offset GetTop reads.
        /// </summary>
        public virtual void SetTop(uint ui32ObjectId, int i32Top)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 20) = i32Top;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Returns 0 for an unknown id as well as for a start frame of 0.
        /// </summary>
        public virtual uint GetStartFrame(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 8);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// The cast keeps the bits: 4000000000u is stored as -294967296 and GetStartFrame reads it
        /// back as 4000000000.
        /// </summary>
        public virtual void SetStartFrame(uint ui32ObjectId, uint ui32StartFrame)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 8) = (int)ui32StartFrame;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads the length as uint from the int slot after the start frame. It returns 0 for an
        /// unknown id.
        /// </summary>
        public virtual uint GetLengthInFrames(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 12);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Stores the uint through an int pointer with no range check. The bit pattern is kept for
        /// GetLengthInFrames.
        /// </summary>
        public virtual void SetLengthInFrames(uint ui32ObjectId, uint ui32LengthInFrames)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 12) = (int)ui32LengthInFrames;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Returns 0 for an unknown id, the same as a zero fade-in.
        /// </summary>
        public virtual uint GetFadeInFrames(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 20520);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Stores the uint through an int pointer. The value round-trips unchanged through
        /// GetFadeInFrames.
        /// </summary>
        public virtual void SetFadeInFrames(uint ui32ObjectId, uint ui32FadeInFrames)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 20520) = (int)ui32FadeInFrames;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads the uint slot just after the fade-in value. It returns 0 for an unknown id.
        /// </summary>
        public virtual uint GetFadeOutFrames(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 20524);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Stores the uint through an int pointer. The value round-trips unchanged through
        /// GetFadeOutFrames.
        /// </summary>
        public virtual void SetFadeOutFrames(uint ui32ObjectId, uint ui32FadeOutFrames)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 20524) = (int)ui32FadeOutFrames;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads the object's custom-properties file and turns it into an object of pType through
        /// TFBXEditorCore.StreamToObject. It returns null when the id fails the check or the file
        /// does not exist.
        /// </summary>
        public virtual object LoadCustomProperties(uint ui32ObjectId, Type pType)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            object obj = null;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    TFBXEditorImagePropertiesCore tFBXEditorImagePropertiesCore = new TFBXEditorImagePropertiesCore(objectById);
                    if (System.IO.File.Exists(tFBXEditorImagePropertiesCore.CustomPropertiesFileName))
                    {
                        System.IO.FileStream fileStream = new System.IO.FileStream(tFBXEditorImagePropertiesCore.CustomPropertiesFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                        obj = TFBXEditorCore.StreamToObject(fileStream, pType);
                        fileStream.Close();
                    }
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { obj });
            return obj;
        }

        /// <summary>
        /// Like the overload above, but stores the result in pCustomProperties and returns true
        /// only when the file existed and was read. On false the field is left unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool LoadCustomProperties(TImagePropertiesCore pImagePropertiesCore, Type pType)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(pImagePropertiesCore.ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    TFBXEditorImagePropertiesCore tFBXEditorImagePropertiesCore = new TFBXEditorImagePropertiesCore(objectById);
                    if (System.IO.File.Exists(tFBXEditorImagePropertiesCore.CustomPropertiesFileName))
                    {
                        System.IO.FileStream fileStream = new System.IO.FileStream(tFBXEditorImagePropertiesCore.CustomPropertiesFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                        pImagePropertiesCore.pCustomProperties = TFBXEditorCore.StreamToObject(fileStream, pType);
                        fileStream.Close();
                        result = true;
                    }
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Checks the object exists, then forwards the properties object's id and pCustomProperties
        /// to the id-based SaveCustomProperties. It returns false without saving for an unknown id.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SaveCustomProperties(TImagePropertiesCore pImagePropertiesCore)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool flag = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(pImagePropertiesCore.ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    flag = this.SaveCustomProperties(pImagePropertiesCore.ObjectId, pImagePropertiesCore.pCustomProperties);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { flag });
            return flag;
        }

        /// <summary>
        /// Removes the object only after it passes the same check as the other per-id members, so
        /// an id failing it returns false without reaching RemoveObjectById.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool RemoveById(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            bool result = false;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = this.pFBXEditorCore.RemoveObjectById(ui32ObjectId);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
            return result;
        }

        /// <summary>
        /// Returns a new properties object built from the object's current state, or null when the
        /// id fails the check. Each call gives a separate instance.
        /// </summary>
        public virtual TImagePropertiesCore GetById(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            TImagePropertiesCore tImagePropertiesCore = null;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    tImagePropertiesCore = new TFBXEditorImagePropertiesCore(objectById).CreateImagePropertiesCore(this);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
            return tImagePropertiesCore;
        }

        /// <summary>
        /// Reads the frame count that SaveGifImages stores. It returns 0 for an unknown id.
        /// </summary>
        public virtual uint GetFramesNumber(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            uint result = 0u;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(uint*)((byte*)objectById + 20516);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes the same slot as SaveGifImages, but without calling RefreshObjectInCache.
        /// </summary>
        public virtual void SetFramesNumber(uint ui32ObjectId, uint ui32FramesNumber)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(int*)((byte*)objectById + 20516) = (int)ui32FramesNumber;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// Reads an 8-byte value kept with the object and returns 0 for an unknown id. This class
        /// never interprets it.
        /// </summary>
        public virtual long GetUserData(uint ui32ObjectId)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            long result = 0L;
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    result = *(long*)((byte*)objectById + 25648);
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit with {0}", new object[] { result });
            return result;
        }

        /// <summary>
        /// Writes all 8 bytes at the offset GetUserData reads.
        /// </summary>
        public virtual void SetUserData(uint ui32ObjectId, long i64UserData)
        {
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
            unsafe
            {
                TFBXMovieObject* objectById = this.pFBXEditorCore.GetObjectById(ui32ObjectId);
                if (objectById != null && *(int*)objectById == 1)
                {
                    *(long*)((byte*)objectById + 25648) = i64UserData;
                }
            }
            BBLog.InfoV(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
        }

        /// <summary>
        /// With disposing true, ReleaseManaged runs and calls ReleaseUnmanaged itself. With false,
        /// only ReleaseUnmanaged runs. Either way ReleaseUnmanaged runs exactly once.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        /// <summary>
        /// Suppresses finalization after disposing, so the object is not queued for a later
        /// finalizer pass.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
