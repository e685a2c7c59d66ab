using BBAudioCore;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo;
using BBStyle;
using FBXPlayerCore;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Timer = System.Timers.Timer;
using static BBGamesRecorderCore.BBConst;
using MessageBox = System.Windows.MessageBox;

namespace IxdeRix
{
  public partial class MainWindow : Syncfusion.Windows.Shared.ChromelessWindow, IGUIInteraction, IFBXWebComm
  {
    // All recorders closed
    public bool recorderClosedAll { get; private set; } = false;

    private void Recorder_UpdateCaptureParameters(object sender, BBGamesRecorderUpdateCaptureParametersArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // Deserialize parameters
      dynamic prms = JsonConvert.DeserializeObject(e.sJSONIn);

      // process youtube stream settings, only when streaming is enabled
      if ((prms["ParametersType"] == "StreamParameters") && app.settings.StreamingEnabled && (app.settings.StreamingProvider == "Google"))
      {
        // Youtube requires the stream key and url to be refreshed,
        // so set the stream key and url to the currently used one.
        BBLog.Info(MethodBase.GetCurrentMethod(), "Streaming to youtube, need update stream settings");
        StreamParams sp = null;
        VideoStreamResult vr = StreamProviderCall(app.settings.StreamingProvider, StreamProviderMethod.GetStreamingParams, ref sp, new StreamProviderCallParams() { UpdateBeforeRecord = true });
        // If fetching fresh stream data fails, sJSONOut is not set, so the recorder keeps its
        // incoming server and key.
        if (vr == VideoStreamResult.Ok)
        {
          BBLog.Info(MethodBase.GetCurrentMethod(), "Settings correctly updated");

          // set current stream server and key
          prms["Server"] = sp.RTMPUrl;
          prms["Key"] = sp.StreamKey;
          e.sJSONOut = JsonConvert.SerializeObject(prms);
        }
        else
        {
          BBLog.Error(MethodBase.GetCurrentMethod(), "StreamProviderCall returned {0}", vr);
        }
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    ~MainWindow()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // save settings, stop tray icon (on the UI thread that owns the controls)
      Dispatcher.BeginInvoke((Action)(() => DoOnWindowClose()));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void NavigateHomeTab()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      // make sure that web browser is available
      if(webBrowser?.CoreWebView2 == null)
      {
        BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, no webBrowser");
        return;
      }

      // build url to selected mode and tab if any
      string url = FBXPrimeWebUrl + "/home-tab/";
      if (DevMode && app.commonSettings.UseCustomHomeUrl)
      {
        url = app.commonSettings.CustomHomeUrl;
      }

      // skip navigation if the url is the same and no error happened
      if (lastHomeTabUrl == url)
      {
        // don't skip the reload on error
        if (!webBrowserError || !webBrowserNavigated)
        {
          BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, same url");
          return;
        }
        BBLog.Warning(MethodBase.GetCurrentMethod(), "Reload, webBrowserError");
      }
      lastHomeTabUrl = url;

      // add account state and refresh url params
      url += @"?" + GetAccountStateAsPrimeWebParam() + $@"&refresh={Guid.NewGuid()}";

      // navigate
      webBrowserNavigated = false;
      webBrowserError = false;
      webBrowser.CoreWebView2.Navigate(url);

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }
    private static void DevModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // The handler assumes d is a MainWindow. Selecting the video settings tab and renavigating
      // refreshes the view for the new dev mode.
      MainWindow wnd = d as MainWindow;
      wnd.recorder?.SetDevMode((bool)e.NewValue);
      wnd.lbTabSettingsVideo.IsSelected = true;
      wnd.NavigateHomeTab();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void bbAudio_Notify(object sender, BBAudioNotifyEventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter event: {0}", e);
      // Volume changes are ignored. Any other device event rebuilds the audio setup on the UI
      // thread, because the notification can arrive from another thread.
      if (e.Kind != BBAudioNotifyKind.VolumeChanged)
      {
        Dispatcher.BeginInvoke((Action)(() =>
        {
          SetupAudio();
          OnSettingChanged();
        }));
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void ChromelessWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // Ask direction on X close
      if (!recorderCloseAllCalled && closeMode == FBXCloseMode.AppExit && !app.commonSettings.XCloseNoWarning)
      {
        BBLog.Info(MethodBase.GetCurrentMethod(), "Show 'X Close' warning");
        bool noWarning = false;
        if (XCloseDialog.Show(ref app.commonSettings.XCloseOption, ref noWarning))
        {
          if (noWarning)
          {
            app.commonSettings.XCloseNoWarning = true;
          }
        }
        else
        {
          // Cancelling the dialog aborts the close entirely. The "don't warn again" choice is kept
          // only when the dialog is confirmed.
          e.Cancel = true;
          BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, XCloseDialog cancelled");
          return;
        }
      }

      // Minimize to tray option was selected
      if (closeMode == FBXCloseMode.AppExit && app.commonSettings.XCloseOption == 0)
      {
        videoPlayer.Stop();
        videoEditor.VideoPlayer.Stop();
        Hide();
        e.Cancel = true;
        SaveSettings(false);
        BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, 'hide to tray option is selected', hiding window");
        return;
      }

      // If editor open, close it before closing
      VideoEditFinish(false, true);

      // Close window only in case if all recorders are closed
      if (!recorderClosedAll)
      {
        // First pass: hide and cancel, then close the recorders in the background. When that
        // finishes, Close is called again and this branch is skipped because recorderClosedAll is
        // then true.
        Hide();
        e.Cancel = true;
        BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, base recorder not closed yet");

        // Close recorders
        _ = RecorderCloseAll(true);

        BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        return;
      }

      // close region selection form (for stability, only in case if not already closed)
      if ((regionSelectionForm != null) && !regionSelectionFormClosing)
      {
        regionSelectionForm.Close();
      }

      // Save window state
      app.commonSettings.MainWindowRect = new Rect(lastWindowLeft, lastWindowTop, lastWindowWidth, lastWindowHeight);
      app.commonSettings.MainWindowState = lastWindowState;

      // Check if switch account request was called from FBXPrime GUI
      if (closeMode == FBXCloseMode.AccountSwitch)
      {
        app.MainWindow = fbxLoginDlg;
        app.MainWindow.Show();
      }
      else
      {
        // show feedback
        if (app.commonSettings.ShowFeedback)
        {
          // ask for feedback only while no video was recorded, otherwise stop asking
          if (recordsList.files.Count > 0)
            {
            app.commonSettings.ShowFeedback = false;
            app.commonSettings.Save(true);
          }
          else 
          {
            app.MainWindow = new Feedback();
            app.MainWindow.Show();
          }
        }
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void ChromelessWindow_Closed(object sender, EventArgs e)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      DoOnWindowClose();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private async Task RecorderCloseAll(bool closeWindowOnSuccess)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter closeWindowOnSuccess {0}", closeWindowOnSuccess);
      // prevent double entry to function
      if (!recorderCloseAllCalled)
      {
        recorderCloseAllCalled = true;
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before start async recorder.CloseAll()");
        // ContinueWith runs whether CloseAll completes or throws, so recorderClosedAll becomes
        // true either way and the window can still finish closing. It runs off the UI thread,
        // hence the Dispatcher hop for Close.
        await Task.Run(() => recorder.CloseAll()).ContinueWith((task) =>
        {
          recorderClosedAll = true;
          BBLog.Info(MethodBase.GetCurrentMethod(), "After async recorder.CloseAll()");

          // Close window (prevent double entry to function)
          if (closeWindowOnSuccess)
          {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Async this.Close()");
            Dispatcher.BeginInvoke((Action)(() => Close()));
          }
        });
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void DoOnWindowClose()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter closeEventCalled = {0}", closeEventCalled);
      // Closed only once and after main dialog close is from region selection
      if (!closeEventCalled)
      {
        // To be on the safe side set the state to screen capture
        UpdateCrashInfo(BBGamesRecorderState.ScreenCapture_);

        // Stop memory monitoring
        LowMemoryTimer.Stop();
        LowMemoryTimer.Dispose();

        // Close video and image
        videoPlayer.CloseVideo();
        imageViewer.CloseImage();

        // All of the highlights are considered acknowledged
        foreach (BBRecordingInfo recording in recordsList.files)
        {
          recording.New = false;
        }
        // Save records list with file overwrite
        recordsList.Save(true);

        // Stop thumbnail generation
        videoList.StopThumbnailGeneration();

        // Save settings with file overwrite
        SaveSettings(true);

        BBLog.Info(MethodBase.GetCurrentMethod(), "Before recorder dispose");
        bbAudio?.Dispose();

        // For crash the last state before exit is the recorder due to thread stuck usually
        UpdateCrashInfo(BBGamesRecorderState.Recorder_);

        // Crash prone
        recorder?.Dispose();

        // We are done.
        UpdateCrashInfo(BBGamesRecorderState.ScreenCapture_);

        // Dispose native camera recorders
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before webcam dispose");
        webcam.Dispose();
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before webcamChromakey dispose");
        webcamChromakey.Dispose();

        // Dispose sound meters
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before smSoundSrcMic dispose");
        smSoundSrcMic.Dispose();
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before smSoundSrcPC dispose");
        smSoundSrcPC.Dispose();

        // Hide tray bar icon
        BBLog.Info(MethodBase.GetCurrentMethod(), "Before trayBarIcon hide");

        // Stop service and session thread
        app.fbxWeb.StopStatThread();

        // Stop streaming
        if (StreamCancelToken != null)
        {
          StreamCancelToken.Cancel();
        }

        // Hide notify icon
        if (trayIcon != null)
        {
          trayIcon.Visible = false;
        }

        // Mark close event processed
        closeEventCalled = true;

        // update crash info
        UpdateCrashInfo();
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private void SaveSettings(bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      app.settings.Save(checkLoad);
      app.commonSettings.Save(checkLoad);
      app.editorSettings.Save(checkLoad);
      // The secure settings are saved with the hardware id as the key argument. Visual settings
      // are saved only when the editor has created them.
      app.secureSettings.Save($"{BBHardwareId.Value}", checkLoad);
      if (videoEditor.visualSettings != null) 
      {
        videoEditor.visualSettings.Save();
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }
  }
}
