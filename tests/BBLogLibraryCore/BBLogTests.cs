/*
 * Runs the log server and client in one process. The constructor starts the server reading
 * messages into a fresh temporary folder. Each test writes lines or notifications, then polls the
 * session files until the expected text appears. WaitForSessionText retries for about five seconds
 * and returns an empty string on timeout, so the following Assert.Contains fails. Dispose stops
 * reading, sets the level back to Debug and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BBLogLibraryCore;
using Xunit;

namespace BradeVan.Tests
{
  /// <summary>
  /// The log client and server in one process: lines and notifications go through the message
  /// folder as between the main program and SydaRia.
  /// </summary>
  public class BBLogTests : IDisposable
  {
    private readonly string logPath = Path.Combine(Path.GetTempPath(), "BBLogTests_" + Guid.NewGuid().ToString("N"));

    public BBLogTests()
    {
      BBLog.InitServer();
      BBLog.StartReadMessages(logPath, 1024 * 1024, BBLogMode.Server);
    }

    public void Dispose()
    {
      BBLog.StopReadMessages();
      // SetLevel is static, so a test that raises the level must not leave it raised for later
      // tests.
      BBLog.SetLevel(BBLogLevel.Debug);
      Directory.Delete(logPath, true);
    }

    private string WaitForSessionText(string expected)
    {
      // 50 tries with 100 ms between them is roughly five seconds.
      for (var i = 0; i < 50; i++)
      {
        // Reads every file of the last two sessions, so a line written to either session is found.
        var text = string.Concat(BBLog.GetLogSessions(logPath, BBLogCollect.LastTwoSessions)
          .SelectMany(s => Directory.GetFiles(s.path))
          .Select(f => File.ReadAllText(f)));
        if (text.Contains(expected))
        {
          return text;
        }

        Thread.Sleep(100);
      }

      return "";
    }

    [Fact]
    public void ClientLinesLandInAListedSession()
    {
      var marker = Guid.NewGuid().ToString("N");
      BBLog.SetThreadName("testthread");
      BBLog.Warning(MethodBase.GetCurrentMethod(), "line {0} {1}", marker, 7);

      var text = WaitForSessionText(marker);

      // Expected line layout: the thread name in brackets, then class.method taken from
      // MethodBase, then the message formatted with its arguments.
      Assert.Contains("[testthread] BBLogTests.ClientLinesLandInAListedSession: line " + marker + " 7", text);
      Assert.Contains("WARNING", text);
    }

    [Fact]
    public void NotifyReachesStateChangedWithPayload()
    {
      var log = new BBLog();
      var received = new ManualResetEventSlim();
      BBLogLibStateEventArgs args = null;
      log.StateChanged += (sender, e) => { args = e; received.Set(); };

      // The JSON payload must arrive unchanged as Msg, with the ServerRequest state. Each wait
      // bounds the test at ten seconds.
      BBLog.Notify(BBLogNotify.ShowSendReport, "{\"Email\":\"a@b.c\"}");

      Assert.True(received.Wait(10000));
      Assert.Equal(BBLogLibState.ServerRequest, args.State);
      Assert.Equal("{\"Email\":\"a@b.c\"}", args.Msg);

      // Reset so that the next wait is released only by the ServerStop notification, which carries
      // no payload.
      received.Reset();
      BBLog.Notify(BBLogNotify.ServerStop);
      Assert.True(received.Wait(10000));
      Assert.Equal(BBLogLibState.ServerStop, args.State);
      Assert.Null(args.Msg);
    }

    [Fact]
    public void LevelFilterDropsLinesBelowTheSetLevel()
    {
      var marker = Guid.NewGuid().ToString("N");
      // At Info level the InfoD and InfoV lines are dropped. The kept line is written after them,
      // so once it appears the absence check is meaningful.
      BBLog.SetLevel(BBLogLevel.Info);
      BBLog.InfoD(MethodBase.GetCurrentMethod(), "dropped " + marker);
      BBLog.InfoV(MethodBase.GetCurrentMethod(), "dropped " + marker);
      BBLog.Info(MethodBase.GetCurrentMethod(), "kept {0}", marker);

      var text = WaitForSessionText("kept " + marker);

      Assert.Contains("kept " + marker, text);
      Assert.DoesNotContain("dropped " + marker, text);
    }

    [Fact]
    public void StalePidFileOfAnEndedServerDoesNotStopStartLogger()
    {
      // The ended server's id now belongs to another process (this one), started at another time.
      var pidFile = Path.Combine(Path.GetTempPath(), "BBLogLibraryCore", "server.pid");
      // Writes this process's id with a start time that cannot be its own, so the id check must
      // see the file as stale.
      File.WriteAllText(pidFile, Process.GetCurrentProcess().Id + " " + new DateTime(2000, 1, 1).Ticks);

      // The server exe is missing here, so the start shows as the failure it logs.
      BBLog.StartLogger("missing-" + Guid.NewGuid().ToString("N") + ".exe");

      // StartLogger logs its failure under its own name, and the test waits for that line.
      Assert.Contains("BBLog.StartLogger: ", WaitForSessionText("BBLog.StartLogger: "));
      File.Delete(pidFile);
    }

    [Fact]
    public void GetLogSessionsSkipsEmptyAndOldSessions()
    {
      var root = Path.Combine(logPath, "root");
      Directory.CreateDirectory(Path.Combine(root, "empty"));
      foreach (var name in new[] { "new", "old" })
      {
        Directory.CreateDirectory(Path.Combine(root, name));
        File.WriteAllText(Path.Combine(root, name, "a.log"), name);
      }
      // Backdates the old session's only file by three days. The empty folder is skipped in both
      // windows, and a root that does not exist gives an empty list.
      File.SetLastWriteTime(Path.Combine(root, "old", "a.log"), DateTime.Now.AddDays(-3));

      Assert.Equal(new[] { "new" }, BBLog.GetLogSessions(root, BBLogCollect.Last2Days).Select(s => new DirectoryInfo(s.path).Name));
      Assert.Equal(new[] { "new", "old" }, BBLog.GetLogSessions(root, BBLogCollect.Last5Days).Select(s => new DirectoryInfo(s.path).Name));
      Assert.Empty(BBLog.GetLogSessions(Path.Combine(logPath, "missing"), BBLogCollect.LastDay));
    }
  }
}
