using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using BBLogLibraryCore;
using System.Diagnostics;


namespace FBXPlayerCore
{
    /// <summary>
    /// Holds what the native export progress callback needs: a pointer to this instance, the
    /// callback delegate, its GC handle and pointer, and the movie counters.
    /// </summary>
    public class TFBXMultiExportProgressorParameters : IDisposable
    {
        #region Local Members 

        /// <summary>
        /// Pointer to this class when it's pinned.
        /// </summary>
        public IntPtr thisAsPointer;

        /// <summary>
        /// This class as a callback.
        /// </summary>
        public TProgressEventStatic thisAsCallback;

        /// <summary>
        /// This class as a handle when it's callback is allocated
        /// </summary>
        public GCHandle callbackAsHandle;

        /// <summary>
        /// The pointer for the calback.
        /// </summary>
        public IntPtr thisAsCallbackPointer;

        /// <summary>
        /// The current movie being parsed.
        /// </summary>
        public UInt32 ui32CurrentMovie;

        /// <summary>
        /// The total amount of movies that are being parsed.
        /// </summary>
        public UInt32 ui32TotalMovies;

        #endregion

        #region Constructors 

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TFBXMultiExportProgressorParameters()
        {
            using (BBCodeTimer tTimer = new BBCodeTimer(new StackTrace())) 
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
                // The pointers start as zero and the callback as null. callbackAsHandle keeps its
                // default unallocated value, so disposing before it is allocated frees nothing.
                thisAsPointer = IntPtr.Zero;
                thisAsCallback = null;
                thisAsCallbackPointer = IntPtr.Zero;
                // Both counters start at 0, which means 0 of 0 movies before any export begins.
                ui32CurrentMovie = 0;
                ui32TotalMovies = 0;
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
            // Delegates to the native cleanup so the callback handle is freed on either dispose
            // path.
            FinaliseNativeResources();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Frees the GC Handle for callback.
        /// </summary>
        private void FinaliseNativeResources()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Calling Free on an unallocated GCHandle throws, so the handle is checked first. Free
            // also clears IsAllocated, so a second Dispose is harmless.
            if (callbackAsHandle.IsAllocated) { callbackAsHandle.Free(); }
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
                // True comes from the public Dispose. Both branches end up freeing the callback
                // handle.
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
            GC.SuppressFinalize(this);
        }//Dispose

        #endregion

        #endregion
    }
}
