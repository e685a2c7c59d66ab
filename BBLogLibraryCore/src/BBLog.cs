using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace BBLogLibraryCore
{
  /// <summary>
  /// The log of every process of the program. A process appends its lines to its own file in the
  /// message folder (BusPath); the log server (SydaRia) reads them from there into the folder of
  /// its log session, and passes notifications between the processes.
  /// </summary>
  public partial class BBLog
  {
    private static readonly object sync = new object();
    private static BBLogLevel level = BBLogLevel.Debug;
    private static StreamWriter writer;

    [ThreadStatic]
    private static string threadName;

    /// <summary>
    /// Whether function traces are logged; set with the Verbose level.
    /// </summary>
    public static bool ssLogFunctions;

    /// <summary>
    /// The folder through which the processes and the log server exchange lines and notifications.
    /// </summary>
    internal static string BusPath
    {
      get { return Path.Combine(Path.GetTempPath(), "BBLogLibraryCore"); }
    }

    internal static int ProcessId
    {
      get { return Process.GetCurrentProcess().Id; }
    }

    /// <summary>
    /// Sets the lowest level that is written.
    /// </summary>
    public static void SetLevel(BBLogLevel logLevel)
    {
      level = logLevel;
      ssLogFunctions = logLevel <= BBLogLevel.Verbose;
    }

    /// <summary>
    /// Names the calling thread in its log lines.
    /// </summary>
    public static void SetThreadName(string name)
    {
      threadName = name;
    }

    public static void Info(MethodBase method, string format, params object[] args)
    {
      Write(BBLogLevel.Info, "INFO", method, format, args);
    }

    public static void Info(MethodBase method)
    {
      Write(BBLogLevel.Info, "INFO", method, null, null);
    }

    public static void Info(string message)
    {
      Write(BBLogLevel.Info, "INFO", null, message, null);
    }

    public static void InfoV(MethodBase method, string format, params object[] args)
    {
      Write(BBLogLevel.Verbose, "VERBOSE", method, format, args);
    }

    public static void InfoD(MethodBase method, string format, params object[] args)
    {
      Write(BBLogLevel.Debug, "DEBUG", method, format, args);
    }

    public static void InfoD(MethodBase method)
    {
      Write(BBLogLevel.Debug, "DEBUG", method, null, null);
    }

    public static void Warning(MethodBase method, string format, params object[] args)
    {
      Write(BBLogLevel.Warning, "WARNING", method, format, args);
    }

    public static void Warning(string message)
    {
      Write(BBLogLevel.Warning, "WARNING", null, message, null);
    }

    public static void Error(MethodBase method, string format, params object[] args)
    {
      Write(BBLogLevel.Error, "ERROR", method, format, args);
    }

    public static void ErrorD(MethodBase method, string message)
    {
      Write(BBLogLevel.Debug, "ERROR", method, message, null);
    }

    public static void Exception(MethodBase method, Exception ex)
    {
      Write(BBLogLevel.Error, "EXCEPTION", method, ex?.ToString(), null);
    }

    public static void ExceptionD(MethodBase method, Exception ex)
    {
      Write(BBLogLevel.Debug, "EXCEPTION", method, ex?.ToString(), null);
    }

    private static void Write(BBLogLevel lineLevel, string tag, MethodBase method, string format, object[] args)
    {
      if (lineLevel < level)
      {
        return;
      }

      var text = format ?? "";
      if (args != null && args.Length > 0)
      {
        try
        {
          text = string.Format(format, args);
        }
        catch (FormatException)
        {
          text = format + " " + string.Join(", ", args);
        }
      }

      var where = method == null ? "" : (method.DeclaringType == null ? "" : method.DeclaringType.Name + ".") + method.Name + ": ";
      var thread = threadName ?? Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString();
      var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-9} [{2}] {3}{4}", DateTime.Now, tag, thread, where, text);

      lock (sync)
      {
        try
        {
          if (writer == null)
          {
            Directory.CreateDirectory(BusPath);
            var file = Path.Combine(BusPath, Process.GetCurrentProcess().ProcessName + "_" + ProcessId + ".log");
            writer = new StreamWriter(new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete));
          }

          writer.WriteLine(line);
          writer.Flush();
        }
        catch (IOException)
        {
          // Logging never stops the caller.
        }
      }
    }

    private static void CloseWriter()
    {
      lock (sync)
      {
        writer?.Dispose();
        writer = null;
      }
    }
  }
}
