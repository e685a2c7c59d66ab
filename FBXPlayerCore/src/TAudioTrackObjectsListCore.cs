/*
 * Exposes the editor's audio tracks as a read-only indexed list. For callers holding an object id,
 * it also reads and writes fields of the native movie object behind each track. TFBXEditorCore
 * hands back TFBXMovieObject pointers, which are wrapped in TFBXEditorAudioTrackPropertiesCore to
 * build TAudioTrackPropertiesCore values, or read directly for plain return values. Every id-based
 * member first looks the object up and goes on only when the pointer is non-null and its type is
 * CAudioTrack, so ids of other object kinds act like unknown ids. The list is also its own
 * enumerator, keeping one shared cursor that GetEnumerator resets. Custom properties and WAV data
 * are read from files named by the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BBLogLibraryCore;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace FBXPlayerCore
{
    public partial class TAudioTrackObjectsListCore : IReadOnlyList<TAudioTrackPropertiesCore>, IEnumerator<TAudioTrackPropertiesCore>
    {
        /// <summary>
        /// The editor that supplies the native movie objects. Every lookup goes through it, so a
        /// null editor given to the constructor makes the first access throw.
        /// </summary>
        private TFBXEditorCore  pFBXEditorCore;
        /// <summary>
        /// Shared enumeration cursor: -1 means before the first element, otherwise it is the index
        /// last accepted by MoveNext.
        /// </summary>
        private int             i32CurrentIndex;

        /// <summary>
        /// Stores the editor without checking it and puts the cursor before the first element; the
        /// two log calls only mark entry and exit.
        /// </summary>
        public TAudioTrackObjectsListCore (TFBXEditorCore   pFBXEditorCore )
        {
            this.pFBXEditorCore = pFBXEditorCore;
            this.i32CurrentIndex = -1;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Asked of the editor on every read and never cached, so it follows tracks added or
        /// removed between calls; MoveNext reads it again on each step.
        /// </summary>
        public virtual int Count {
            get { 
                return this.pFBXEditorCore.GetAudioTrackObjectsCount();
            }
        }

        /// <summary>
        /// Fetches the track at the given position and, when one is returned, wraps the native
        /// pointer and asks the wrapper for a properties object tied to this list. Each read builds
        /// a new object, so two reads of the same index give distinct instances. Unlike GetById, it
        /// tests only for null and not for the object type, and it yields null when the editor
        /// returns no object.
        /// </summary>
        public virtual TAudioTrackPropertiesCore this[int index] {
            get { 
                unsafe {
                    TFBXMovieObject* pM = this.pFBXEditorCore.GetAudioTrackObject(index);
                    TAudioTrackPropertiesCore p = null;

                    if ( pM != null ) {
                        TFBXEditorAudioTrackPropertiesCore pAT = 
                            new TFBXEditorAudioTrackPropertiesCore( pM ); 
                        p = pAT.CreateAudioTrackPropertiesCore( this );
                    }

                    return p;
                }
            }
        }

        /// <summary>
        /// Non-generic entry point with the same reset-and-return-self behaviour as the generic
        /// GetEnumerator.
        /// </summary>
        public virtual IEnumerator GetEnumeratorNonGeneric()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Explicit IEnumerable implementation that routes through the virtual method, so overrides
        /// in derived classes still apply.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorNonGeneric();
        }

        public virtual IEnumerator<TAudioTrackPropertiesCore> GetEnumerator()
        {
            // Returns this list itself rather than a new enumerator. All enumerations share one
            // position, which is reset here so each new walk starts from the first element.
            Reset();
            return this;
        }

        public virtual void Reset()
        {
            this.i32CurrentIndex = -1;
        }

        public virtual bool MoveNext()
        {
            // Example with Count 2: the cursor goes -1 to 0 (true), then 0 to 1 (true), then 2 is
            // not below 2, so the call returns false. A failed call leaves the cursor at 1, so
            // Current still returns the last element afterwards.
            int i32NextIndex = this.i32CurrentIndex + 1;

            if ( i32NextIndex < Count ) {
                this.i32CurrentIndex = i32NextIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each read goes through the indexer, so the element is fetched and wrapped again instead
        /// of a stored one being returned.
        /// </summary>
        public virtual TAudioTrackPropertiesCore Current {
            get { 
                return GetCurrent();
            }
        }

        /// <summary>
        /// Non-generic Current required by IEnumerator, forwarding to the typed property.
        /// </summary>
        object IEnumerator.Current  {
            get { 
                return Current;
            }
        }

        public virtual TAudioTrackPropertiesCore GetCurrent ()
        {
            // Before the first MoveNext, or after Reset, the cursor is -1, and that value is
            // passed to the indexer unchanged.
            return this[this.i32CurrentIndex];
        }

        /// <summary>
        /// Returns the object's ui32Frame for an audio track, or 0 when the id is unknown or names
        /// another kind of object. A result of 0 therefore cannot tell a missing track from one
        /// that starts at frame 0.
        /// </summary>
        public virtual uint GetStartFrame(
            uint ui32ObjectId)
        {
            uint i32StartFrame;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                i32StartFrame = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                // GetObjectById can return objects of any type, so this test keeps the list away
                // from markers and other kinds sharing the same lookup.
                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    i32StartFrame = pM->ui32Frame;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", i32StartFrame );
            return i32StartFrame;
        }

        /// <summary>
        /// Writes straight into the native object. An unknown or non-audio id is ignored, with no
        /// error and no return value to signal it.
        /// </summary>
        public virtual void SetStartFrame(
            uint   ui32ObjectId,
            uint   ui32StartFrame)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    pM->ui32Frame = ui32StartFrame;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Same lookup as GetStartFrame; 0 also stands for not found here.
        /// </summary>
        public virtual uint GetLengthInFrames(
            uint   ui32ObjectId)
        {
            uint ui32LengthInFrames;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                ui32LengthInFrames = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    ui32LengthInFrames = pM->ui32LengthInFrames;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", ui32LengthInFrames );
            return ui32LengthInFrames;
        }

        /// <summary>
        /// Changes the native length in place and silently does nothing for ids that are not audio
        /// tracks.
        /// </summary>
        public virtual void SetLengthInFrames(
            uint   ui32ObjectId,
            uint   ui32LengthInFrames)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    pM->ui32LengthInFrames = ui32LengthInFrames;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Deserializes the file named by the wrapper's CustomPropertiesFileName into pType through
        /// TFBXEditorCore.StreamToObject and returns the result without storing it. Returns null
        /// when the id is not an audio track or the file does not exist.
        /// </summary>
        public virtual object LoadCustomProperties(
            uint   ui32ObjectId,
            Type   pType)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            object  pCustomProperties = null;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    TFBXEditorAudioTrackPropertiesCore    pProperties;
                           
                    pProperties = new TFBXEditorAudioTrackPropertiesCore ( pM );

                    if( File.Exists( pProperties.CustomPropertiesFileName ) ) {
                        // Opened read-only with FileShare.Read, so other readers may hold the same
                        // file open at the same time while writers are refused.
                        FileStream  pHeaderFile = 
                            new FileStream( 
                                pProperties.CustomPropertiesFileName, 
                                FileMode.Open, 
                                FileAccess.Read, 
                                FileShare.Read );

                        pCustomProperties = 
                            TFBXEditorCore.StreamToObject(
                                pHeaderFile, pType );

                        // The stream is closed here, once deserialization has finished reading
                        // from it.
                        pHeaderFile.Close();
                    }
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", pCustomProperties );
            return pCustomProperties;
        }

        /// <summary>
        /// Stores the deserialized result in the given object's pCustomProperties instead of
        /// returning it. The argument must not be null, because its ObjectId is read first. Returns
        /// true whenever the file existed and was read, even if StreamToObject produced null; on
        /// false the field keeps its previous value.
        /// </summary>
        public virtual bool LoadCustomProperties(
            TAudioTrackPropertiesCore  pAudioTrackPropertiesCore,
            Type                       pType)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bool  bLoaded = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(pAudioTrackPropertiesCore.ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    TFBXEditorAudioTrackPropertiesCore    pProperties;
                           
                    pProperties = new TFBXEditorAudioTrackPropertiesCore ( pM );

                    if( File.Exists( pProperties.CustomPropertiesFileName ) ) {
                        FileStream  pHeaderFile = 
                            new FileStream( 
                                pProperties.CustomPropertiesFileName, 
                                FileMode.Open, 
                                FileAccess.Read, 
                                FileShare.Read );

                        pAudioTrackPropertiesCore.pCustomProperties = 
                            TFBXEditorCore.StreamToObject(
                                pHeaderFile, pType );

                        pHeaderFile.Close();
                        bLoaded = true;
                    }
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bLoaded );
            return bLoaded;
        }

        /// <summary>
        /// Checks that the object's id still names an audio track, then passes the id and its
        /// pCustomProperties to the two-argument overload. Otherwise it returns false without
        /// making that call.
        /// </summary>
        public virtual bool SaveCustomProperties(
            TAudioTrackPropertiesCore  pAudioTrackPropertiesCore)
        {
            bool  bSaved;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bSaved = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(pAudioTrackPropertiesCore.ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    bSaved = 
                        SaveCustomProperties(
                            pAudioTrackPropertiesCore.ObjectId, 
                            pAudioTrackPropertiesCore.pCustomProperties);
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bSaved );
            return bSaved;
        }

        /// <summary>
        /// Returns an empty string for an unknown or non-audio id, never null.
        /// </summary>
        public virtual string GetFinalFileName(
            uint   ui32ObjectId)
        {
            string  s_FinalFileName;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            s_FinalFileName = "";

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    // new string(char*) copies characters up to the first null character, so the
                    // native buffer must hold a null-terminated name.
                    s_FinalFileName = 
                        new string( pM->wchFinalFileName );
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", s_FinalFileName );
            return s_FinalFileName;
        }

        /// <summary>
        /// Deletes only audio tracks: a marker id returns false without reaching RemoveObjectById.
        /// Otherwise the editor's own result is returned, and Count drops, so an enumeration in
        /// progress sees the new bound.
        /// </summary>
        public virtual bool RemoveById(uint ui32ObjectId)
        {
            bool  bDeleted;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bDeleted = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    bDeleted = this.pFBXEditorCore.RemoveObjectById(ui32ObjectId);
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
            return bDeleted;
        }

        /// <summary>
        /// Builds a fresh properties object for an audio-track id, or returns null for unknown or
        /// other-type ids; unlike the indexer, it checks the type.
        /// </summary>
        public virtual TAudioTrackPropertiesCore GetById(
            uint   ui32ObjectId )
        {
            TAudioTrackPropertiesCore p;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            p = null;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) ) {
                    TFBXEditorAudioTrackPropertiesCore pAT = 
                        new TFBXEditorAudioTrackPropertiesCore( pM ); 
                    p = pAT.CreateAudioTrackPropertiesCore( this );
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
            return p;
        }

        /// <summary>
        /// Opens the file named by the wrapper's FinalFileName read-only and stores the stream in
        /// the object's pWAVStream, where it stays open after return. Returns false and leaves
        /// pWAVStream unchanged when the id is not an audio track or the file is absent.
        /// </summary>
        public virtual bool OpenWAV(
            TAudioTrackPropertiesCore  pAudioTrackPropertiesCore)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bool  bOpened = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(pAudioTrackPropertiesCore.ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    TFBXEditorAudioTrackPropertiesCore    pProperties;
                           
                    pProperties = new TFBXEditorAudioTrackPropertiesCore ( pM );

                    if( File.Exists( pProperties.FinalFileName ) ) {
                        pAudioTrackPropertiesCore.pWAVStream = 
                            new FileStream( 
                                pProperties.FinalFileName, 
                                FileMode.Open, 
                                FileAccess.Read, 
                                FileShare.Read );
                        bOpened = true;
                    }
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bOpened );
            return bOpened;
        }

        /// <summary>
        /// After the type check, passes the object's pWAVStream, which OpenWAV may have set, to the
        /// overload taking an id and a stream.
        /// </summary>
        public virtual bool SaveWAV(
            TAudioTrackPropertiesCore  pAudioTrackPropertiesCore)
        {
            bool  bSaved;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bSaved = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(pAudioTrackPropertiesCore.ObjectId);

                if ( pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack ) {
                    bSaved = 
                        SaveWAV(
                            pAudioTrackPropertiesCore.ObjectId, 
                            pAudioTrackPropertiesCore.pWAVStream);
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bSaved );
            return bSaved;
        }

        /// <summary>
        /// Reads the value stored in the native object, not the managed UserData of any properties
        /// object; 0 also means not found.
        /// </summary>
        public virtual long GetUserData(uint ui32ObjectId)
        {
            long  i64UserData;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                i64UserData = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    i64UserData = pM->i64UserData;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", i64UserData );
            return i64UserData;
        }

        /// <summary>
        /// Writes into the native object, so the value is visible to every later lookup of that id;
        /// non-audio ids are ignored.
        /// </summary>
        public virtual void SetUserData(uint ui32ObjectId, long i64UserData)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    pM->i64UserData = i64UserData;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Read from the AudioTrack part of the native object, which holds the fields specific to
        /// audio tracks; 0 when not found.
        /// </summary>
        public virtual uint GetFadeOutFrames(uint ui32ObjectId)
        {
            uint is32FadeOutFrames;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                is32FadeOutFrames = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    is32FadeOutFrames = pM->AudioTrack.ui32FadeOutFrames;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", is32FadeOutFrames );
            return is32FadeOutFrames;
        }

        public virtual void SetFadeOutFrames(
            uint   ui32ObjectId, 
            uint   ui32FadeOutFrames)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    pM->AudioTrack.ui32FadeOutFrames = ui32FadeOutFrames;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// The native flag is a byte, and any nonzero value reads as true, so both 1 and 255 give
        /// true; unknown ids give false.
        /// </summary>
        public virtual bool GetLoopAudio(uint ui32ObjectId)
        {
            bool  bLoopAudio;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                bLoopAudio = false;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    bLoopAudio = (pM->AudioTrack.bLoopAudio != 0) ? true : false;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", bLoopAudio );
            return bLoopAudio;
        }

        /// <summary>
        /// Stores 1 for true and 0 for false. MarshalAs affects the parameter only when the method
        /// is called through interop marshaling.
        /// </summary>
        public virtual void SetLoopAudio(
            uint            ui32ObjectId, 
            [MarshalAs(UnmanagedType.U1)] bool   bLoopAudio)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if (pM != null && pM->ui32Type == (int)TFBXMovieObject.Type.CAudioTrack) {
                    pM->AudioTrack.bLoopAudio = (byte)(bLoopAudio ? 1 : 0);
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

    # region IDisposable
        /// <summary>
        /// Reached only from Dispose(true). It chains to ReleaseUnmanagedResources so both disposal
        /// paths end there, and neither method frees anything beyond logging.
        /// </summary>
        private void ReleaseManagedResources()
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );
            ReleaseUnmanagedResources();
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        private void ReleaseUnmanagedResources()
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Both branches end in ReleaseUnmanagedResources; the flag only decides whether
        /// ReleaseManagedResources runs first.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]  
        protected virtual void Dispose( 
            [MarshalAs(UnmanagedType.U1)] bool  bDisposing )
        {
            if (bDisposing)
            {
                ReleaseManagedResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }

        /// <summary>
        /// Also meets the IDisposable contract that IEnumerator&lt;T&gt; inherits, so a foreach
        /// over the list calls this when the loop ends. Since it only logs, the list stays usable
        /// afterwards.
        /// </summary>
        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize( this );
        }
        #endregion
    }
}
