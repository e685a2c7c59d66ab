using System;
using System.Diagnostics;
using System.Reflection;
using BBLogLibraryCore;

namespace FBXPlayerCore
{
    /// <summary>
    /// Logs how long a block took, from construction to disposal, under the method that created it.
    /// </summary>
    public class BBCodeTimer : IDisposable
    {
        private MethodBase method;

        private Stopwatch stopwatch;

        public BBCodeTimer(StackTrace stackTrace)
        {
            method = stackTrace.GetFrame(0).GetMethod();
            stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            stopwatch.Stop();
            BBLog.InfoV(method, "Took {0} ms", stopwatch.ElapsedMilliseconds);
        }
    }
}
