using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics;
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    /// <summary>
    /// The transition between the movies.
    /// </summary>
    public class TMergeMoviesTransitionCore : IDisposable
    {
        #region Local Members

        #region Miscelaneous Globals

        /// <summary>
        /// Set only by the constructors and never changed afterwards in this class.
        /// </summary>
        private TMergeMoviesTransitionTypeCore TransitionType;
        private UInt64 ui64FadeLengthMs;
        private UInt64 ui64FadePauseMs;
        #endregion

        #endregion

        #region Constructors

        public TMergeMoviesTransitionCore(TMergeMoviesTransitionTypeCore TransitionType, UInt64 ui64FadeLengthMs, UInt64 ui64FadePauseMs)
        {
            using (BBCodeTimer tTimer = new BBCodeTimer(new StackTrace())) 
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
                // The parameters share the field names, so "this." is required; without it each
                // value would be assigned back to its own parameter.
                this.TransitionType = TransitionType;
                this.ui64FadeLengthMs = ui64FadeLengthMs;
                this.ui64FadePauseMs = ui64FadePauseMs;
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            }//using
        }

        /// <summary>
        /// Defaults are no transition, a 2000 ms fade (2 s) and a 1000 ms pause (1 s).
        /// </summary>
        public TMergeMoviesTransitionCore()
        {
            using (BBCodeTimer tTimer = new BBCodeTimer(new StackTrace())) 
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
                this.TransitionType = TMergeMoviesTransitionTypeCore.None;
                this.ui64FadeLengthMs = 2000;
                this.ui64FadePauseMs = 1000;
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            }//using
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Called as the instance is being destroyed.
        /// Uses IDisposable pattern for deterministic finalisation.
        /// </summary>
        private void FinaliseManagedResources()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The managed path also runs the native cleanup, so Dispose(true) covers both.
            FinaliseNativeResources();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Called as the instance is being destroyed- but only for the native libraries because they need to be explicitly freed.
        /// </summary>
        private void FinaliseNativeResources()
        {
            // There is nothing to free here yet, so this only logs.
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #region IDisposable interface implementation

        /// <summary>
        /// Dispose handleGC.
        /// </summary>
        /// <param name="bIsStillUsable"> bool. Whether or not the object is completely destroyed (MANAGED and NATIVE code.) </param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool bIsStillUsable)
        {
            using (BBCodeTimer tTimer = new BBCodeTimer(new StackTrace())) 
            {
                // The public Dispose passes true, which runs managed and native cleanup; false
                // runs native cleanup only.
                if (bIsStillUsable)
                {
                    FinaliseManagedResources();
                }//if
                else
                {
                    FinaliseNativeResources();
                }//else
            }//using
        }//Dispose

        /// <summary>
        /// Dispose handleGC.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Disposal has already released everything, so the runtime is told not to finalize
            // this instance.
            GC.SuppressFinalize(this);
        }//Dispose
        #endregion

        #endregion

    }//class TMergeMoviesTransitionCore

}//NS
