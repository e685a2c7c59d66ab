/*
 * Runs one background log-server process that reads log messages from client processes and, on
 * request, zips log sessions, settings files and a listing of the install folder, then uploads the
 * archive. OnStartup claims a named mutex, becomes the server and starts a polling timer.
 * Log-library state changes are moved onto the UI thread, where a ServerRequest either shows the
 * report window or sends silently. SendLog builds the zip through PrepareLogFile and hands it to
 * ReportSender, whose callbacks reset the shared flags bSendingReport and bUIActive and the
 * sendReportWindow field. The timer stops the server once no clients remain, but it skips its
 * check while a report or a dialog is active.
 */
using System;
using System.Threading;
using System.Windows;
using System.Reflection;
using BBLogLibraryCore;
using PrideVex;
using BBCustomControls;
using BBStyle;
using BBGamesRecorderCore;
using System.IO;
using SydaRia.Properties;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;
using System.Text;

namespace SydaRia
{
  /// <summary>
  /// Persisted to LogServerSettings.xml. Version is overwritten at every startup, and ReportEmail
  /// is written by the report window when Send passes validation.
  /// </summary>
  [Serializable]
  public class Settings
  {
    public string Version;
    public string ReportEmail;
  }

  public partial class App : Application
  {
    /// <summary>
    /// Static so that SendReportWindow can store ReportEmail. It stays null until OnStartup loads
    /// it, which is why OnExit checks it before saving.
    /// </summary>
    public static Settings settings;

    /// <summary>
    /// Cancelled on ServerStop. Only silent sends upload with this token, because interactive sends
    /// switch to the progress dialog's token.
    /// </summary>
    private CancellationTokenSource globalCancelToken = new CancellationTokenSource();

    private Mutex runningMutex;
    /// <summary>
    /// When false, the timer shuts the application down instead of polling for clients.
    /// </summary>
    private bool serverSet;
    private Timer timer;
    private BBLog bbLog;
    /// <summary>
    /// True from the moment the report window opens until ReportSender completes or fails. While
    /// set, a new request only raises the window and the timer skips its checks.
    /// </summary>
    private bool bSendingReport;
    /// <summary>
    /// True while a modal message or window runs on the UI thread, so the timer does not stop the
    /// server in the middle of a user interaction.
    /// </summary>
    private bool bUIActive;
    private string logPath;
    private BBProgressDialog progressDlg;
    private const string SettingsFileName = "LogServerSettings.xml";

    SendReportWindow sendReportWindow;

    public App()
    {
      BBUtils.SetProcessShutdownParameters(100, 0);
      // The default OnLastWindowClose would end the process when the report window or a message
      // box closed, so shutdown happens only through explicit Shutdown calls.
      ShutdownMode = ShutdownMode.OnExplicitShutdown;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      BBLog.InitServer();

      var noTimer = false;

      // Check the startup arguments.
      for (var i = 1; i < Environment.GetCommandLineArgs().Length; i++)
      {
        // Index 0 is the executable path, so scanning starts at 1. The "/r" argument, matched
        // case-insensitively, requests a report immediately at startup.
        if (Environment.GetCommandLineArgs()[i].ToLower() == "/r")
        {
          noTimer = true;
        }
      }

      runningMutex = new Mutex(false, BBConst.LogServerRunningMutexName);

      // A zero timeout returns at once. False means another instance already owns the mutex, so
      // this one forwards any "/r" request to it as a ServerRequest notification and exits.
      if (!runningMutex.WaitOne(0, false))
      {
        if (noTimer)
        {
          BBLog.Notify(BBLogNotify.ServerRequest);
        }

        Current.Shutdown();

        return;
      }

      try
      {
        serverSet = true;

        BBLog.SetServer();

        bSendingReport = false;
        progressDlg = null;

        logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BBConst.CompanyName, BBConst.AppNameLongNS);

        bbLog = new BBLog();

        BBLog.StartReadMessages(logPath, 30 * 1024 * 1024, BBLogMode.Server);

        bbLog.StateChanged += BBLog_StateChanged;

        BBLog.SetThreadName("main");
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBStyleHelper.Init()");
        BBStyleHelper.Init();

        // Fires first after 2000 ms and then every 2000 ms on a thread-pool thread, which is why
        // UI work in OnTimerTime goes through the Dispatcher.
        timer = new Timer(OnTimerTime, null, 2000, 2000);

		settings = (Settings)BBSettings.Load(SettingsFileName, typeof(Settings));
        settings.Version = BBUtils.GetApplicationVersion();

        if (noTimer)
        {
          // Calls the handler directly with an empty Msg, so the window opens with default
          // BBSendLogParams.
          BBLog_StateChanged(null, new BBLogLibStateEventArgs{ State = BBLogLibState.ServerRequest });
        }
      }
      catch (Exception ex)
      {
        BBLog.Info(MethodBase.GetCurrentMethod(), "Exception occured: {0}", ex.Message);

        // Startup failures are logged and announced as ServerStop instead of propagating out of
        // OnStartup.
        BBLog.Notify(BBLogNotify.ServerStop);
      }
    }

    protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      base.OnSessionEnding(e);

      // Keeps this process from ever blocking the end of a Windows session.
      e.Cancel = false;

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    protected override void OnExit(ExitEventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      base.OnExit(e);

      BBLog.StopReadMessages();

      // Settings are saved only if OnStartup got far enough to load them.
      if (settings != null)
      {
		BBSettings.Save(SettingsFileName, settings);
      }

      runningMutex.Dispose();
    }

    private void ReportSender_Progress(int progress)
    {
      // Progress is marshalled to the UI thread. The null check covers the case where the dialog
      // has already been closed by completion.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        if (progressDlg != null)
        {
          progressDlg.Progress = progress;
        }
      }));
    }

    private void ReportSender_Complete(bool cancelled)
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        if (progressDlg != null)
        {
          progressDlg.Close();
          progressDlg = null;
        }

        // Restarts polling so the first client check comes 3000 ms after the send ends, then every
        // 2000 ms.
        timer.Change(3000, 2000);
        bSendingReport = false;
        sendReportWindow = null;

        // A cancelled send closes quietly. bUIActive keeps the timer idle while the confirmation
        // box is open.
        if (!cancelled)
        {
          bUIActive = true;
          BBDialog.Show(SydaRia.Properties.Resources.Report_sent, SydaRia.Properties.Resources.Send_a_Report, BBMessageBoxButtons.OK, BBMessageBoxIcon.Information);
          bUIActive = false;
        }
      }));
    }

    private void ReportSender_Error()
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        progressDlg.Close();
        progressDlg = null;
        timer.Change(3000, 2000);
        bSendingReport = false;
        sendReportWindow = null;

        bUIActive = true;
        BBDialog.Show(SydaRia.Properties.Resources.Failed_sending_report, SydaRia.Properties.Resources.Send_a_Report, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
        bUIActive = false;
      }));
    }

    private void BBLog_StateChanged(object sender, BBLogLibStateEventArgs e)
    {
      // All state handling runs on the UI thread, so the flags and the window are only touched
      // from that single thread.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        switch (e.State)
        {
          case BBLogLibState.ServerStop:
            // The global token is cancelled first so that a silent upload in progress stops before
            // shutdown.
            globalCancelToken.Cancel();
            Current.Shutdown();
            return;

          case BBLogLibState.ServerRequest:
            {
              // Only one interactive report at a time. A repeat request just brings the existing
              // window forward.
              if (bSendingReport)
              {
                if (sendReportWindow != null)
                {
                  sendReportWindow.BringToFront();
                }

                return;
              }

              bUIActive = true;

              var sendLogParams = new BBSendLogParams();

              // Msg may carry JSON that overrides the defaults. If the JSON is malformed it is
              // ignored and the defaults are kept.
              if (!String.IsNullOrEmpty(e.Msg))
              {
                try
                {
                  sendLogParams = JsonConvert.DeserializeObject<BBSendLogParams>(e.Msg);
                }
                catch {}
              }

              var ret = true;

              // Silent requests skip the window and the bSendingReport guard and go straight to
              // SendLog with the given parameters.
              if (!sendLogParams.Silent)
              {
                bSendingReport = true;
                sendReportWindow = new SendReportWindow();
                sendReportWindow.Topmost = true;
                sendReportWindow.edtEmail.Text = sendLogParams.Email;
                sendReportWindow.edtDesc.Text = sendLogParams.Text;
                if (sendLogParams.LogCollect.HasValue)
                {
                  // Clamps to the last list item. For example, a value of 5 with 3 items selects
                  // index 2.
                  sendReportWindow.cbxLogsToSend.SelectedIndex = Math.Min((int)sendLogParams.LogCollect.Value, sendReportWindow.cbxLogsToSend.Items.Count - 1);
                }

                // Blocks in a nested message loop until Send or Cancel sets DialogResult. The
                // result is true only after Send validation succeeds.
                if (sendReportWindow.ShowDialog().Value)
                {
                  // The combo index is cast back to BBLogCollect, so the item order must match the
                  // enum order.
                  sendLogParams.LogCollect = (BBLogCollect)sendReportWindow.cbxLogsToSend.SelectedIndex;
                  sendLogParams.Email = sendReportWindow.edtEmail.Text;
                  sendLogParams.Subject = BBConst.AppNameShort + " report - " + sendReportWindow.edtEmail.Text;
                  // The user's description is followed by a blank line and then the TextBottom
                  // from the request.
                  sendLogParams.Text = sendReportWindow.edtDesc.Text + "\r\n\r\n" + sendLogParams.TextBottom;
                }
                else
                {
                  ret = false;
                  bSendingReport = false;
                }
              }

              if (ret)
              {
                // False means zipping failed or there was nothing to send, which clears the
                // interactive state here. True means the upload has started and the ReportSender
                // callbacks will clear it.
                ret = SendLog(sendLogParams);

                if (!sendLogParams.Silent)
                {
                  bSendingReport = ret;
                  if (!bSendingReport)
                  {
                    sendReportWindow = null;
                  }
                }
              }

              bUIActive = false;
            }
            break;
        }
      }));
    }

    private bool SendLog(BBSendLogParams sendLogParams)
    {
      // PrepareLogFile signals its outcome through the path string: "error" after an exception, an
      // empty string when no sessions match, otherwise the path of the zip.
      var logFile = PrepareLogFile(sendLogParams.Email, sendLogParams.LogCollect.Value);
      if (logFile == "error")
      {
        if (!sendLogParams.Silent)
        {
          BBDialog.Show(SydaRia.Properties.Resources.Failed_sending_report, SydaRia.Properties.Resources.Send_a_Report, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
        }
        return false;
      }
      else if (logFile == "")
      {
        if (!sendLogParams.Silent)
        {
          BBDialog.Show(SydaRia.Properties.Resources.No_log_files_to_send, SydaRia.Properties.Resources.Send_a_Report, BBMessageBoxButtons.OK, BBMessageBoxIcon.Warning);
        }
        return false;
      }

      var ct = globalCancelToken.Token;

      if (!sendLogParams.Silent)
      {
        var options = new BBProgressDialogOptions { Text = SydaRia.Properties.Resources.Sending_d, Caption = SydaRia.Properties.Resources.Send_Report };
		progressDlg = BBProgressDialog.Show(options);
        ct = progressDlg.CancelToken.Token;   // use the modal dialog's cancel token, dont use global cancel token
      }

      var reportSender = new ReportSender();
      // Silent sends attach no handlers, so they show no dialogs and do not touch the flags or
      // restart the timer.
      if (!sendLogParams.Silent)
      {
        reportSender.ProgressEvent += ReportSender_Progress;
        reportSender.CompleteEvent += ReportSender_Complete;
        reportSender.ErrorEvent += ReportSender_Error;
      }


      var logProp = new PrideVex.LogProperties
      {
        User = "", 
        AppName = BBConst.AppNameLong,
        EmailTo = BBConst.SendReportEmail,
        EmailFrom = sendLogParams.Email,
        Subject = sendLogParams.Subject,
        Message = sendLogParams.Text,
        FreshdekTicketInfo = new FreshdeskTicketInfo
        {
          Product = "FlashBack",
          Type = "Support",
          Status = FreshdeskTicketStatus.Open,
          Priority = FreshdeskTicketPriority.Low,
          Group = "FB Support",
          Agent = "Blueberry Support",
        }
      };

      // The upload is handed off here. Its outcome for interactive sends arrives through the
      // events attached above.
      reportSender.SendReport2(BBConst.SendReportUrl2, logProp, logFile, ct);

      return true;
    }

    private void OnTimerTime(object state)
    {
      // While a report or dialog is active, the client check and any stop are deferred to a later
      // tick.
      if (bSendingReport || bUIActive)
      {
        return;
      }

      if (serverSet)
      {
        // A count of zero or fewer clients is treated as the host application having exited.
        // scheduledServerStop makes sure ServerStop is sent only once, even though the timer keeps
        // ticking until shutdown.
        if (BBLog.CheckClients() <= 0)
        {
          if (!scheduledServerStop)
          {
	        BBLog.Warning(MethodBase.GetCurrentMethod(), "Host application exited, notify logger with BBLogNotify.ServerStop");
            BBLog.Notify(BBLogNotify.ServerStop);
          }

          scheduledServerStop = true;
        }
      }
      else
      {
        Dispatcher.BeginInvoke(new Action(() => // To run the code into the User interface thread
        {
          Current.Shutdown();
        }));
      }
    }

    /// <summary>
    /// Set after the first ServerStop notification sent by the timer.
    /// </summary>
    bool scheduledServerStop;

    private string PrepareLogFile(string fromEmail, BBLogCollect logCollect)
    {
      try
      {
        // Selects session folders according to logCollect. An empty result makes the caller report
        // that there are no logs.
        var foldersToSend = BBLog.GetLogSessions(logPath, logCollect);
        if (foldersToSend.Length == 0)
        {
          return "";
        }

        // The zip is named after the sender's email and placed in the temp folder. If deleting an
        // old copy fails, a counter is appended, e.g. name.zip, then name_1.zip, then name_2.zip.
        var zipName = "FBXLogReport_from_" + fromEmail + ".zip";
        var logFile = Path.Combine(Path.GetTempPath(), zipName);

        if (File.Exists(Path.Combine(logFile)))
        {
          try
          {
            File.Delete(logFile);
          }
          catch {}
        }

        var i = 0;
        while (File.Exists(Path.Combine(logFile)))
        {
          logFile = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(zipName) + "_" + (++i).ToString() + Path.GetExtension(zipName));
        }

        using (var zip = ZipFile.Open(logFile, ZipArchiveMode.Create))
        {
          foreach (var folder in foldersToSend)
          {
            foreach (var file in Directory.GetFiles(folder.path))
            {
              // Each session's files are stored under that session folder's own name, so a file at
              // sessions\abc\log.txt becomes abc/log.txt in the zip.
              AddFileToZip(zip, new DirectoryInfo(folder.path).Name, file, null);
            }
          }

          // Adding settings
          var settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), BBConst.CompanyName, BBConst.AppNameLongNS);
          // Takes top-level .xml, .tmp and .bak files from the roaming settings folder, skipping
          // securesettings.tmp and securesettings.bak. Union drops duplicate paths.
          var settingsXmlFiles = Directory.EnumerateFiles(settingsFolder, "*.xml", SearchOption.TopDirectoryOnly);
          var settingsTmpFiles = Directory.EnumerateFiles(settingsFolder, "*.tmp", SearchOption.TopDirectoryOnly).Where(x => !x.ToLower().EndsWith("securesettings.tmp"));
          var settingsBakFiles = Directory.EnumerateFiles(settingsFolder, "*.bak", SearchOption.TopDirectoryOnly).Where(x => !x.ToLower().EndsWith("securesettings.bak"));
          foreach (var file in settingsXmlFiles.Union(settingsTmpFiles).Union(settingsBakFiles))
          {
            try
            {
              var lines = File.ReadLines(file);

              // A file containing a line with <FBXUserId> or <FBXToken> is rewritten to a temp
              // file without those lines and zipped under its original name. The temp copy is then
              // deleted.
              if (lines.Any(x => x.Contains("<FBXUserId>") || x.Contains("<FBXToken>")))
              {
                // file contains token or userid
                var tempFile = Path.GetTempFileName();
                using (System.IO.StreamWriter sw = new StreamWriter(tempFile, false, Encoding.UTF8))
                {
                  foreach (var line in lines)
                  {
                    if (!line.Contains("<FBXUserId>") && !line.Contains("<FBXToken>"))
                    {
                      sw.WriteLine(line);
                    }
                  }

                  sw.Close();
                }

                AddFileToZip(zip, "", tempFile, Path.GetFileName(file));
                File.Delete(tempFile);
              }
              else
              {
                AddFileToZip(zip, "", file, null);
              }
            }
            catch (Exception ex)
            {
              // A failure on one file is logged and that file is skipped, so it does not abort the
              // whole archive.
              BBLog.Error(MethodBase.GetCurrentMethod(), "Failed adding file {0}", file);
              BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
            }
          }

          // install.log and the folder scan both come from the directory of the running
          // executable.
          var currDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
          var installLogFile = Path.Combine(currDir, "install.log");
          if (File.Exists(installLogFile))
          {
            AddFileToZip(zip, "", installLogFile, null);
          }

          // add Program folder scan info
          try
          {
            var scan = "";
            // Returns false only when the directory is missing, in which case no listing is added.
            if (ScanFolder(ref scan, currDir, 0))
            {
              using (System.IO.MemoryStream installDirScanStream = new MemoryStream(Encoding.UTF8.GetBytes(scan)))
              {
                AddStreamToZip(zip, "", installDirScanStream, "InstallDirScan.txt");
              }
            }
          }
          catch (Exception ex)
          {
            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
          }
        }

        // The archive is disposed before the path is returned, so every entry has been written.
        return logFile;
      }
      catch (Exception ex)
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "PrepareLogFile in catch block");
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
      }

      return "error";
    }

    /// <summary>
    /// Builds a recursive text listing. Each subdirectory is written as "name\" and followed by its
    /// contents one tab deeper, then files are listed with their size and product version. For
    /// example, folder x holding a 1024-byte a.dll at version 1.2 gives "x\" and then "\ta.dll
    /// (size: 1024, version: 1.2)". If a file cannot be read, its size stays 0 and its version is
    /// omitted.
    /// </summary>
    bool ScanFolder(ref string scan, string path, int level)
    {
      if (!Directory.Exists(path))
      {
        return false;
      }

      foreach (var dir in Directory.GetDirectories(path))
      {
        // Trimming the backslashes makes GetFileName return the last path segment instead of an
        // empty string.
        var folder = Path.GetFileName(dir.Trim('\\'));
        scan += new string('\t', level) + folder + "\\\r\n";

        ScanFolder(ref scan, dir, level + 1);
      }

      foreach (var file in Directory.GetFiles(path))
      {
        long size = 0;
        try
        {
          var fileInfo = new FileInfo(file);
          size = fileInfo.Length;
        }
        catch {}

        var version = "";
        try
        {
          var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);
          if (fileVersionInfo != null && !string.IsNullOrEmpty(fileVersionInfo.ProductVersion))
          {
            version = ", version: " + fileVersionInfo.ProductVersion;
          }
        }
        catch {}

        var extra = "";

        scan += new string('\t', level) + string.Format("{0} (size: {1}{2}{3})\r\n", Path.GetFileName(file), size, version, extra);
      }

      return true;
    }



    private void AddFileToZip(ZipArchive zip, string folderName, string file, string fileNameInZip = null)
    {
      if (string.IsNullOrEmpty(fileNameInZip))
      {
        // The entry name defaults to the source file's name. An empty folderName places the entry
        // at the zip root.
        fileNameInZip = Path.GetFileName(file);
      }

      using (var entry = zip.CreateEntry(Path.Combine(folderName, fileNameInZip)).Open())
      using (var fileStream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        var bArray = new byte[fileStream.Length];
        fileStream.Read(bArray, 0, bArray.Length);
        entry.Write(bArray, 0, bArray.Length);
      }
    }

    private void AddStreamToZip(ZipArchive zip, string folderName, Stream dataStream, string fileNameInZip)
    {
      var entry = zip.CreateEntry(Path.Combine(folderName, fileNameInZip));
      // The stream is rewound so callers can pass it without resetting its position themselves.
      dataStream.Position = 0;

      using (var entryStream = entry.Open())
      {
        var bArray = new byte[dataStream.Length];
        dataStream.Read(bArray, 0, bArray.Length);
        entryStream.Write(bArray, 0, bArray.Length);
      }
    }
  }
}
