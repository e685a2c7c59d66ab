/*
 * Holds managed state for one movie object: a user value and an untyped custom-properties slot,
 * neither linked to the native object. The public field pCustomProperties can be filled and read
 * by outside code, which must cast it to the type it was deserialized as. Disposal follows the
 * usual pattern but only logs.
 */
using System;
using BBLogLibraryCore;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace FBXPlayerCore
{
    public class TMovieObjectPropertiesCore : IDisposable
    { 
        # region Properties
     
        /// <summary>
        /// Managed copy only: UserData reads and writes this field and never touches any native
        /// i64UserData.
        /// </summary>
        protected long    i64UserData;
        /// <summary>
        /// Untyped and null until set; callers cast it to the expected type.
        /// </summary>
        public    object  pCustomProperties;
        #endregion

        public TMovieObjectPropertiesCore ()
        {
            this.i64UserData = 0;
            this.pCustomProperties = null;

            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Enter" );
            BBLog.InfoV( System.Reflection.MethodBase.GetCurrentMethod(), "Exit" );
        }

        public virtual long UserData {
            get { return this.i64UserData; }
            set { this.i64UserData = value; }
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
        /// Both branches end in ReleaseUnmanagedResources; the flag only decides whether the
        /// managed step runs first.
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

        public void Dispose() 
        {
            this.Dispose(true);
            GC.SuppressFinalize( this );
        }
        #endregion
    }
}
