/*
 * Exposes the editor's markers as a read-only indexed list and lets callers read and change a
 * marker's frame and user value by object id. Each id-based member looks the object up through
 * TFBXEditorCore and acts only when it exists and has type CMarker. Otherwise it returns 0, false
 * or null, or does nothing. The list is its own enumerator, with one cursor shared by all
 * enumerations, and every element read builds a new TMarkerPropertiesCore through a
 * TFBXEditorMarkerPropertiesCore wrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BBLogLibraryCore;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace FBXPlayerCore
{
    public class TMarkerObjectsListCore : IReadOnlyList<TMarkerPropertiesCore>, IEnumerator<TMarkerPropertiesCore>
    {
        /// <summary>
        /// Editor that supplies markers by position and objects by id; a null value makes the first
        /// access throw.
        /// </summary>
        private TFBXEditorCore  pFBXEditorCore;
        /// <summary>
        /// Shared cursor: -1 before the first element, otherwise the index last accepted by
        /// MoveNext.
        /// </summary>
        private int             i32CurrentIndex;

        public TMarkerObjectsListCore (TFBXEditorCore   pFBXEditorCore )
        {
            this.pFBXEditorCore = pFBXEditorCore;
            this.i32CurrentIndex = -1;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Read fresh from the editor on every call, and MoveNext checks it on each step, so added
        /// or removed markers change the bound at once.
        /// </summary>
        public virtual int Count {
            get { 
                return this.pFBXEditorCore.GetMarkerObjectsCount();
            }
        }

        /// <summary>
        /// Tests only for null, not the type, then wraps the pointer and creates a new properties
        /// object on every read, tied to this list.
        /// </summary>
        public virtual TMarkerPropertiesCore this[int index] {
            get { 
                unsafe {
                    TFBXMovieObject* pM = this.pFBXEditorCore.GetMarkerObject(index);
                    TMarkerPropertiesCore p = null;

                    if ( pM != null ) {
                        TFBXEditorMarkerPropertiesCore pP = 
                            new TFBXEditorMarkerPropertiesCore( pM ); 
                        p = pP.CreateMarkerPropertiesCore( this );
                    }

                    return p;
                }
            }
        }

        public virtual IEnumerator GetEnumeratorNonGeneric()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorNonGeneric();
        }

        /// <summary>
        /// Returns this list itself rather than a new enumerator. Every enumeration therefore
        /// shares one position, which is moved back to the start each time an enumeration begins.
        /// </summary>
        public virtual IEnumerator<TMarkerPropertiesCore> GetEnumerator()
        {
            this.Reset();
            return this;
        }

        public virtual void Reset()
        {
            this.i32CurrentIndex = -1;
        }

        /// <summary>
        /// Example with Count 0: -1 + 1 = 0 is not below 0, so the first call returns false and the
        /// cursor stays at -1.
        /// </summary>
        public virtual bool MoveNext()
        {
            int i32NextIndex = this.i32CurrentIndex + 1;

            if ( i32NextIndex < Count ) {
                this.i32CurrentIndex = i32NextIndex;
                return true;
            }

            return false;
        }

        public virtual TMarkerPropertiesCore Current {
            get { 
                return GetCurrent();
            }
        }

        object IEnumerator.Current  {
            get { 
                return Current;
            }
        }

        /// <summary>
        /// Before the first MoveNext, or after Reset, the cursor is -1, and that value reaches the
        /// indexer unchanged.
        /// </summary>
        public virtual TMarkerPropertiesCore GetCurrent ()
        {
            return this[this.i32CurrentIndex];
        }

        /// <summary>
        /// Returns 0 both for a marker at frame 0 and for an unknown or non-marker id.
        /// </summary>
        public virtual uint GetFrame(uint ui32ObjectId)
        {
            uint  ui32Frame;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                ui32Frame = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    ui32Frame = pM->ui32Frame;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", ui32Frame );
            return ui32Frame;
        }

        /// <summary>
        /// Writes the native frame in place; other ids are ignored, with nothing returned to report
        /// it.
        /// </summary>
        public virtual void SetFrame(uint ui32ObjectId, uint ui32Frame)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    pM->ui32Frame = ui32Frame;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        /// <summary>
        /// Deletes only markers, so an audio-track id returns false without reaching
        /// RemoveObjectById.
        /// </summary>
        public virtual bool RemoveById(uint ui32ObjectId)
        {
            bool  bDeleted;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            bDeleted = false;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    bDeleted = this.pFBXEditorCore.RemoveObjectById(ui32ObjectId);
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
            return bDeleted;
        }

        public virtual TMarkerPropertiesCore GetById(
            uint   ui32ObjectId )
        {
            TMarkerPropertiesCore p;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            p = null;

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    TFBXEditorMarkerPropertiesCore pP = 
                        new TFBXEditorMarkerPropertiesCore( pM ); 
                    p = pP.CreateMarkerPropertiesCore( this );
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
            return p;
        }

        /// <summary>
        /// Reads the native object's value, not the managed UserData kept on a properties object.
        /// </summary>
        public virtual long GetUserData(uint ui32ObjectId)
        {
            long  i64UserData;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                i64UserData = 0;

                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    i64UserData = pM->i64UserData;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit with {0}", i64UserData );
            return i64UserData;
        }

        public virtual void SetUserData(uint ui32ObjectId, long i64UserData)
        {
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );

            unsafe {
                TFBXMovieObject* pM = this.pFBXEditorCore.GetObjectById(ui32ObjectId);

                if ( ( pM != null ) && (pM->ui32Type == (int)TFBXMovieObject.Type.CMarker) ) {
                    pM->i64UserData = i64UserData;
                }
            }

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

    # region IDisposable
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
        /// Both branches end in ReleaseUnmanagedResources, which only logs.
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
        /// Also fulfils IDisposable for IEnumerator&lt;T&gt;, so foreach calls it at loop end; the
        /// list stays usable afterwards.
        /// </summary>
        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize( this );
        }
        #endregion
    }
}
