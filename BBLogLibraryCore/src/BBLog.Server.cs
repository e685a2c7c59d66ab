using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace BBLogLibraryCore
{
  public partial class BBLog
  {
    private const string ClientExtension = ".client";
    private const string NotifyExtension = ".ntf";
    private const string ServerFileName = "server.pid";

    private static readonly List<BBLog> instances = new List<BBLog>();
    private static readonly Dictionary<string, long> readOffsets = new Dictionary<string, long>();
    private static readonly Dictionary<string, int> sessionFileParts = new Dictionary<string, int>();
    private static string sessionPath;
    private static long sessionMaxFileSize;
    private static Thread readThread;
    private static volatile bool reading;
    private static int notifySequence;

    /// <summary>
    /// Raised on the server's reading thread when a notification arrives.
    /// </summary>
    public event EventHandler<BBLogLibStateEventArgs> StateChanged;

    public BBLog()
    {
      lock (instances)
      {
        instances.Add(this);
      }
    }

    /// <summary>
    /// Prepares the message folder; every instance of the log server calls it first.
    /// </summary>
    public static void InitServer()
    {
      Directory.CreateDirectory(BusPath);
    }

    /// <summary>
    /// Makes this process the log server that the clients find with GetServer; the file holds its
    /// id and start time, and StopReadMessages removes it.
    /// </summary>
    public static void SetServer()
    {
      File.WriteAllText(Path.Combine(BusPath, ServerFileName), ProcessId + " " + Process.GetCurrentProcess().StartTime.Ticks);
    }

    /// <summary>
    /// Returns the process id of the running log server, or 0 when none runs.
    /// </summary>
    public static int GetServer()
    {
      int pid;
      long startTicks;
      var file = Path.Combine(BusPath, ServerFileName);
      var fields = File.Exists(file) ? File.ReadAllText(file).Split(' ') : new string[0];
      if (fields.Length != 2 || !int.TryParse(fields[0], out pid) || !long.TryParse(fields[1], out startTicks) || !IsAlive(pid, startTicks))
      {
        return 0;
      }

      return pid;
    }

    /// <summary>
    /// Registers this process as a client of the log server and starts the server, an exe in the
    /// program's folder, unless one runs already.
    /// </summary>
    public static void StartLogger(string exeFileName)
    {
      Directory.CreateDirectory(BusPath);
      File.WriteAllText(Path.Combine(BusPath, ProcessId + ClientExtension), exeFileName);
      if (GetServer() != 0)
      {
        return;
      }

      try
      {
        Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeFileName)) { UseShellExecute = false });
      }
      catch (Exception ex)
      {
        Exception(MethodBase.GetCurrentMethod(), ex);
      }
    }

    /// <summary>
    /// Leaves the log server's clients and waits for the server to exit, as it does when its
    /// last client has left.
    /// </summary>
    public static void StopServerAndWaitForExit()
    {
      var server = GetServer();
      CloseWriter();
      File.Delete(Path.Combine(BusPath, ProcessId + ClientExtension));
      if (server == 0)
      {
        return;
      }

      try
      {
        Process.GetProcessById(server).WaitForExit(10000);
      }
      catch (ArgumentException)
      {
        // Exited already.
      }
    }

    /// <summary>
    /// Sends a notification to the log server, which raises StateChanged with it.
    /// </summary>
    public static void Notify(BBLogNotify kind, string msg = null)
    {
      Directory.CreateDirectory(BusPath);
      var name = string.Format("{0:D19}_{1}_{2}", DateTime.UtcNow.Ticks, ProcessId, Interlocked.Increment(ref notifySequence));
      var temp = Path.Combine(BusPath, name + ".tmp");
      File.WriteAllText(temp, (int)kind + "\n" + msg);
      File.Move(temp, Path.Combine(BusPath, name + NotifyExtension));
    }

    /// <summary>
    /// Returns the number of client processes that still run.
    /// </summary>
    public static int CheckClients()
    {
      var count = 0;
      foreach (var file in Directory.GetFiles(BusPath, "*" + ClientExtension))
      {
        int pid;
        if (int.TryParse(Path.GetFileNameWithoutExtension(file), out pid) && IsAlive(pid))
        {
          count++;
        }
        else
        {
          File.Delete(file);
        }
      }

      return count;
    }

    /// <summary>
    /// Starts a new log session under logPath and reads the processes' lines into it, each file
    /// of the session up to maxFileSize bytes, and the notifications, until StopReadMessages.
    /// </summary>
    public static void StartReadMessages(string logPath, long maxFileSize, BBLogMode mode)
    {
      Directory.CreateDirectory(BusPath);
      sessionPath = Path.Combine(logPath, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff"));
      Directory.CreateDirectory(sessionPath);
      sessionMaxFileSize = maxFileSize;

      // Notifications left from a run without a server are out of date.
      foreach (var file in Directory.GetFiles(BusPath, "*" + NotifyExtension))
      {
        if (File.GetLastWriteTimeUtc(file) < DateTime.UtcNow.AddMinutes(-1))
        {
          File.Delete(file);
        }
      }

      reading = true;
      readThread = new Thread(() =>
      {
        while (reading)
        {
          ReadLines();
          ReadNotifications();
          Thread.Sleep(200);
        }
      }) { IsBackground = true, Name = "BBLogReader" };
      readThread.Start();
    }

    /// <summary>
    /// Stops reading and writes the lines that are left into the session. The log server also
    /// removes its pid file.
    /// </summary>
    public static void StopReadMessages()
    {
      reading = false;
      readThread?.Join(5000);
      readThread = null;
      ReadLines();
      if (GetServer() == ProcessId)
      {
        File.Delete(Path.Combine(BusPath, ServerFileName));
      }
    }

    /// <summary>
    /// Returns the log sessions under logPath that hold files, newest first, as many as collect says.
    /// </summary>
    public static BBLogSession[] GetLogSessions(string logPath, BBLogCollect collect)
    {
      if (!Directory.Exists(logPath))
      {
        return new BBLogSession[0];
      }

      var sessions = new DirectoryInfo(logPath).GetDirectories()
        .Select(d => new { Folder = d, Files = d.GetFiles() })
        .Where(s => s.Files.Length > 0)
        .Select(s => new { s.Folder, Time = s.Files.Max(f => f.LastWriteTime) })
        .OrderByDescending(s => s.Time);

      var days = new[] { 1, 2, 5 };
      var chosen = collect == BBLogCollect.LastTwoSessions
        ? sessions.Take(2)
        : sessions.Where(s => s.Time >= DateTime.Now.AddDays(-days[(int)collect]));

      return chosen.Select(s => new BBLogSession { path = s.Folder.FullName }).ToArray();
    }

    /// <summary>
    /// Whether the process runs; with startTicks, also whether it started then (within a second),
    /// so that a later process given the same id is not taken for it.
    /// </summary>
    private static bool IsAlive(int pid, long startTicks = 0)
    {
      try
      {
        var process = Process.GetProcessById(pid);
        return !process.HasExited && (startTicks == 0 || Math.Abs(process.StartTime.Ticks - startTicks) < TimeSpan.TicksPerSecond);
      }
      catch (ArgumentException)
      {
        return false;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
      catch (Win32Exception)
      {
        return false;
      }
    }

    private static void ReadLines()
    {
      if (sessionPath == null)
      {
        return;
      }

      foreach (var file in Directory.GetFiles(BusPath, "*.log"))
      {
        try
        {
          long offset;
          readOffsets.TryGetValue(file, out offset);
          byte[] data;
          using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
          {
            stream.Seek(offset, SeekOrigin.Begin);
            data = new byte[stream.Length - offset];
            Array.Resize(ref data, stream.Read(data, 0, data.Length));
          }

          if (data.Length > 0)
          {
            AppendToSession(Path.GetFileNameWithoutExtension(file), data);
            readOffsets[file] = offset + data.Length;
          }

          // The file of a process that has exited is done once it is read.
          int pid;
          var name = Path.GetFileNameWithoutExtension(file);
          if (int.TryParse(name.Substring(name.LastIndexOf('_') + 1), out pid) && !IsAlive(pid))
          {
            File.Delete(file);
            readOffsets.Remove(file);
          }
        }
        catch (IOException)
        {
          // Read again on the next pass.
        }
      }
    }

    private static void AppendToSession(string name, byte[] data)
    {
      int part;
      sessionFileParts.TryGetValue(name, out part);
      var target = Path.Combine(sessionPath, name + (part > 0 ? "_" + part : "") + ".log");
      if (File.Exists(target) && new FileInfo(target).Length + data.Length > sessionMaxFileSize)
      {
        sessionFileParts[name] = ++part;
        target = Path.Combine(sessionPath, name + "_" + part + ".log");
      }

      using (var stream = new FileStream(target, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
      {
        stream.Write(data, 0, data.Length);
      }
    }

    private static void ReadNotifications()
    {
      foreach (var file in Directory.GetFiles(BusPath, "*" + NotifyExtension).OrderBy(f => f))
      {
        string text;
        try
        {
          text = File.ReadAllText(file);
          File.Delete(file);
        }
        catch (IOException)
        {
          continue;
        }

        var split = text.IndexOf('\n');
        var kind = (BBLogNotify)int.Parse(text.Substring(0, split));
        var msg = text.Substring(split + 1);
        var args = new BBLogLibStateEventArgs
        {
          State = kind == BBLogNotify.ServerStop ? BBLogLibState.ServerStop : BBLogLibState.ServerRequest,
          Msg = msg.Length == 0 ? null : msg
        };

        BBLog[] listeners;
        lock (instances)
        {
          listeners = instances.ToArray();
        }

        foreach (var listener in listeners)
        {
          listener.StateChanged?.Invoke(listener, args);
        }
      }
    }
  }
}
