/*
 * Handles the main window's lifecycle events, the recorder's callbacks and the pushing of settings
 * to the recorder. Recorder events may arrive on other threads, so each handler posts its UI work
 * through the Dispatcher; Recorder_StateChanged also stores currentState at once, and the other
 * methods read it to decide what to enable. EnableControls locks or unlocks the title bar, tray
 * items and stop button as recording starts and ends. Settings changed during a recording are held
 * back through saveSettingsOnRecordStop and pushed again when the state returns to Idle.
 * DoActivateAfterRecording selects the newest recording in the list once nothing is recording, no
 * clips are being processed and the window is active.
 */
namespace IxdeRix
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Timers;
    using System.Windows;
    using Syncfusion.Windows.Shared;
    using System.Windows.Controls;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;
    using System.Text.RegularExpressions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Interop;
    using BBGamesRecorderCore;
    using BBLogLibraryCore;
    using System.Windows.Media.Effects;
    using System.Windows.Controls.Primitives;
    using System.Security.Cryptography;
    using BBStyle;
    using PrideVex;
    using System.Windows.Media.Animation;
    using Microsoft.Web.WebView2.Core;
    using Microsoft.Web.WebView2.Wpf;

    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {

        #region events handlers

        /// <summary>
        /// Fetches the title bar controls from its template by name; an `as` cast leaves a field
        /// null when the name is missing or the control has another type, which is why later
        /// methods null-check these fields.
        /// </summary>
        private void ChromelessWindow_ContentRendered(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            imgFBXUserPicture = TitleBarTemplate.FindName("imgFBXUserPicture", TitleBar) as Image;
            vbFBXUserPicture = TitleBarTemplate.FindName("vbFBXUserPicture", TitleBar) as Viewbox;
            lblFBXUserName = TitleBarTemplate.FindName("lblFBXUserName", TitleBar) as TextBlock;
            btnHome = TitleBarTemplate.FindName("btnHome", TitleBar) as RadioButton;
            btnSettings = TitleBarTemplate.FindName("btnSettings", TitleBar) as RadioButton;
            btnRecordings = TitleBarTemplate.FindName("btnRecordings", TitleBar) as RadioButton;
            btnSupport = TitleBarTemplate.FindName("btnSupport", TitleBar) as RadioButton;
            pnlGoPro = TitleBarTemplate.FindName("pnlGoPro", TitleBar) as StackPanel;
            pnlPro = TitleBarTemplate.FindName("pnlPro", TitleBar) as StackPanel;
            btnGoPro = TitleBarTemplate.FindName("btnGoPro", TitleBar) as Button;
            loaderGoPro = TitleBarTemplate.FindName("loaderGoPro", TitleBar) as Image;
            btnGoPro1 = TitleBarTemplate.FindName("btnGoPro1", TitleBar) as Button;
            loaderGoPro1 = TitleBarTemplate.FindName("loaderGoPro1", TitleBar) as Image;
            btnGoPro2 = TitleBarTemplate.FindName("btnGoPro2", TitleBar) as Button;
            loaderGoPro2 = TitleBarTemplate.FindName("loaderGoPro2", TitleBar) as Image;
            btnGoPro3 = TitleBarTemplate.FindName("btnGoPro3", TitleBar) as Button;
            loaderGoPro3 = TitleBarTemplate.FindName("loaderGoPro3", TitleBar) as Image;
            btnAccount = TitleBarTemplate.FindName("btnAccount", TitleBar) as ToggleButton;
            pnlLowMemory = TitleBarTemplate.FindName("pnlLowMemory", TitleBar) as StackPanel;
            popupLowMemory = TitleBarTemplate.FindName("popupLowMemory", TitleBar) as Popup;

            // Must follow the lookups, because EnableTitleBar only touches fields that are not
            // null.
            EnableTitleBar(true);

            Topmost = false;

            if (recorder != null)
            {
                // The native window handle comes from WindowInteropHelper, and the window exists
                // once its content has rendered.
                recorder.SetMainWindowHandle(new WindowInteropHelper(this).Handle);
            }

            OnAccountChanged();

            bool lowMemory = GetLowMemory();
            UpdateLowMemoryWarning(lowMemory);

            // When webBrowserError is set, the recordings tab is checked instead of leaving the
            // default selection.
            if (webBrowserError)
            {
                btnRecordings.IsChecked = true;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Closes an idle region selection form when the main window regains focus. The closing
        /// flag stops Close being called on a form that is already closing.
        /// </summary>
        private void ChromelessWindow_Activated(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (recorder != null)
            {
                recorder.OnMainFormFocus();
            }
            if ((regionSelectionForm != null) && (!regionSelectionForm.IsRecording) && !regionSelectionFormClosing)
            {
                regionSelectionForm.Close();
            }
            // IsActive is now true, so a selection that was deferred while the window was inactive
            // can run.
            DoActivateAfterRecording();
            CheckWebcamChromakey();
            CheckASIODevice();

            DisplayInstallHookError();
            DisplaySpaceOnDiskWarning();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The webcam chromakey and ASIO checks run on both activation and deactivation.
        /// </summary>
        private void ChromelessWindow_Deactivated(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            CheckWebcamChromakey();
            CheckASIODevice();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The memory query runs on the timer's thread, and only the panel update is marshalled to
        /// the UI thread with Dispatcher.Invoke, which waits until that update has run.
        /// </summary>
        private void LowMemoryTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool lowMemory = GetLowMemory();
            Dispatcher.Invoke(delegate ()
            {
                UpdateLowMemoryWarning(lowMemory);
            });
        }

        private bool GetLowMemory()
        {
            // The comparison is strict: a load of 80 gives false and 81 gives true.
            return BBUtils.GetMemoryLoad() > 80;
        }

        private void UpdateLowMemoryWarning(bool lowMemory)
        {
            // The panel is only assigned in ChromelessWindow_ContentRendered, so the timer may
            // fire while it is still null.
            if (pnlLowMemory != null)
            {
                pnlLowMemory.Visibility = lowMemory ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string HotkeyToDisplayHotkey(string hotkey)
        {
            // Parses the stored hotkey string into a gesture, then turns it back into text for
            // display.
            return BBKeyGesture.StringToKeyGesture(hotkey).ToString();
        }

        #endregion

        #region Settings

        private void OnSettingChanged()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // While holdUpdatingSettings is set, setting changes are dropped rather than queued;
            // the caller must call again once the hold is released.
            if (holdUpdatingSettings)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, hold update");
                return;
            }

            if (app.fbxWeb.UserDetails != null)
            {
                PelnoRo.VideoEditorCore.AddWatermark = app.fbxWeb.UserDetails.AddWatermarkEdit;
                // The before-V3 watermark mode is the inverse of the user's AddWatermark flag,
                // while AddWatermark follows AddWatermarkEdit.
                PelnoRo.VideoEditorCore.AddWatermarkBeforeV3Mode = !app.fbxWeb.UserDetails.AddWatermark;
            }

            // Users who are not Active and not before-V3 always have the HUD forced on, whatever
            // the settings page holds.
            if ((app.fbxWeb.UserDetails == null) || ((app.fbxWeb.UserDetails.LicenceState != BBLicenceStates.Active) && !app.fbxWeb.UserDetails.BeforeV3User))
            {
                app.settings.HUDShow = true;
            }

            if (recorder != null)
            {
                // The recorder is not reconfigured mid-session. The flag makes
                // Recorder_StateChanged call this method again when the state becomes Idle.
                if ((currentState == BBGamesRecorderState.InstallHookProcess) || (currentState == BBGamesRecorderState.TimelimitReached) || (currentState == BBGamesRecorderState.Recording))
                {
                    saveSettingsOnRecordStop = true;
                }
                else
                {
                    recorder.UpdateSettings(app.settings, app.fbxWeb.UserDetails, new WindowInteropHelper(this).Handle, this);
                    // The flag is cleared only after a successful push, so the Idle handler won't
                    // reapply settings a second time.
                    saveSettingsOnRecordStop = false;
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Unlike OnSettingChanged, this applies the chromakey background whatever the recorder
        /// state is; only holdUpdatingSettings blocks it.
        /// </summary>
        private void OnChromakeyBackgroundChanged()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (holdUpdatingSettings)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, hold update");
                return;
            }

            if (recorder != null)
            {
                recorder.UpdateChromakeyBackground(app.settings);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region Recording

        /// <summary>
        /// A true value means the recorder is idle and the UI is unlocked; false locks navigation
        /// while recording or hooking. The pending selection runs first, before the title bar is
        /// re-enabled.
        /// </summary>
        private void EnableControls(bool enable)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), $"Enter enable: {enable}");

            if (enable)
            {
                DoActivateAfterRecording();
            }

            EnableTitleBar(enable);

            if (trayViewCaptures != null)
            {
                trayViewCaptures.IsEnabled = enable;
            }

            ShowRecordingWarning(!enable);

            if (regionSelectionForm != null)
            {
                // The region form keeps recording enabled during InstallHookProcess even though
                // the rest of the UI is locked.
                regionSelectionForm.IsRecordEnabled = enable || (currentState == BBGamesRecorderState.InstallHookProcess);
            }

            // The stop button is only live in the Recording state. During TimelimitReached or
            // InstallHookProcess the controls are locked, but stopping is not offered.
            btnStopRecording.IsEnabled = !enable && (currentState == BBGamesRecorderState.Recording);

            if (trayStopRecording != null)
            {
                trayStopRecording.IsEnabled = !enable && (currentState == BBGamesRecorderState.Recording);
            }

            if (enable)
            {
                // Audio and webcam controls are refreshed only on unlock, because their enabled
                // state depends on device lists that are not used while locked.
                UpdateForm();
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Each title bar field may be null, for example before ChromelessWindow_ContentRendered
        /// has run, so every control is checked on its own.
        /// </summary>
        private void EnableTitleBar(bool enable)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (btnHome != null)
            {
                btnHome.IsEnabled = enable;
            }

            if (btnSettings != null)
            {
                btnSettings.IsEnabled = enable;
            }

            if (btnRecordings != null)
            {
                btnRecordings.IsEnabled = enable;
            }

            if (btnSupport != null)
            {
                btnSupport.IsEnabled = enable;
            }

            if (pnlGoPro != null)
            {
                pnlGoPro.IsEnabled = enable;
            }

            if (btnAccount != null)
            {
                btnAccount.IsEnabled = enable;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Builds the next default title by taking the highest trailing number among today's titles
        /// and adding one. For example, with a format of "Clip {0}" and today's titles "Clip 1",
        /// "Clip 4" and "My run", the result is "Clip 5".
        /// </summary>
        private string GetCaptureNextTitle(bool screenshot, DateTime date)
        {
            var defaultTitleFormat = screenshot ?
                IxdeRix.Properties.Resources.Default_Screenshot_Title :
                IxdeRix.Properties.Resources.Default_Movie_Title;

            // Only files created on the same calendar day count, so numbering starts again at 1
            // each day.
            var named = recordsList.files.Where(x => x.CreationTime.Date == date.Date).ToList();

            int index = 1;
            // Formatting the title format with an empty string gives the bare prefix, and the
            // pattern accepts only that prefix followed by digits to the end. Titles the user has
            // renamed are ignored.
            Regex r = new Regex(String.Format("^{0}(?<index>\\d+)$", String.Format(defaultTitleFormat, "")), RegexOptions.Compiled);
            foreach (var recordInList in named)
            {
                foreach (Match match in r.Matches(recordInList.Title))
                {
                    int matchNum;
                    // A number too large for an int fails TryParse and is skipped.
                    if (int.TryParse(match.Groups["index"].Value, out matchNum))
                    {
                        index = Math.Max(index, matchNum + 1);
                    }
                }
            }

            return String.Format(defaultTitleFormat, index);
        }

        /// <summary>
        /// The handler may be raised off the UI thread, so all list and UI work is posted with
        /// BeginInvoke and runs after this method returns.
        /// </summary>
        private void Recorder_FileRecorded(object sender, BBGamesRecorderFileRecordedArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            Dispatcher.BeginInvoke((Action)(() =>
            {
                BBLog.Info("Recorder_FileRecorded inner Enter");

                // An empty path means no file was produced, and the event is ignored.
                if (e.Path.Length > 0)
                {
                    // Any existing entry for the same path is removed first, so a rewritten file
                    // is not listed twice.
                    recordsList.Remove(e.Path);

                    var gameName = String.IsNullOrEmpty(e.GameName) ? Properties.Resources.Undefined_game : e.GameName;

                    // A path equal to the source path marks an original recording; any other path
                    // is a file derived from that source.
                    var isSourceFile = (e.Path == e.SourcePath);
                    // When the recorder gives no stat id, a fresh GUID is generated so every
                    // record has one.
                    var statId = (e.StatId == Guid.Empty) ? Guid.NewGuid().ToString() : e.StatId.ToString();
                    string originStatId = "";

                    if (isSourceFile)
                    {
                        originStatId = statId;
                    }
                    else
                    {
                        // A derived file inherits its origin stat id from its source record. If
                        // the source is not in the list, the origin id stays an empty string.
                        var sourceRecord = recordsList.files.Where(x => x.Path == e.SourcePath).FirstOrDefault();

                        if (sourceRecord != null)
                        {
                            originStatId = sourceRecord.StatId;
                        }
                    }

                    // A negative duration marks a screenshot, so the screenshot title format is
                    // chosen.
                    var record = new BBRecordingInfo(e.Path, e.SourcePath)
                    {
                        GameName = gameName,
                        Title = GetCaptureNextTitle(e.Duration < 0, DateTime.Now),
                        Duration = e.Duration,
                        StatId = statId,
                        OriginStatId = originStatId,
                        New = true,
                        TimelimitReached = e.TimelimitReached
                    };

                    // Each marker timestamp from the MP4 becomes one RecordedMarkers entry.
                    foreach (var timestamp in e.MP4MarkersTimestamps)
                    {
                        record.RecordedMarkers.Add(new BBRecordMarker() { Time = timestamp });
                    }


                    recordsList.files.Add(record);
                    UpdateRecordsList(true);

                    // Only original recordings become the pending selection here; derived files
                    // are selected only through the zero-duration branch below.
                    if (isSourceFile)
                    {
                        LastRecordedPath = e.Path;
                    }

                    if (btnRecordings != null)
                    {
                        btnRecordings.IsChecked = true;
                    }
                    // Files with a duration of zero or less, captured while nothing is recording,
                    // are selected at once instead of waiting for a state change.
                    if ((record.Duration <= 0) && (currentState != BBGamesRecorderState.InstallHookProcess) && (currentState != BBGamesRecorderState.Recording))
                    {
                        LastRecordedPath = e.Path;
                        DoActivateAfterRecording();
                    }

                    if (isSourceFile)
                    {
                        // Marker usage is counted only for original recordings, so derived files
                        // don't count the same markers twice.
                        if (record.RecordedMarkers.Count > 0)
                        {
                            app.fbxWeb.AddUsageStat(UsageStatAction.Markers, "", record.RecordedMarkers.Count);
                        }
                    }

                    // Edit stats are only kept for files with a positive duration. They are
                    // recorded as RecordStop for originals and Modified for derived files.
                    if (record.Duration > 0)
                    {
                        AddEditStat(record, isSourceFile ? EditStatCreateAction.RecordStop : EditStatCreateAction.Modified, null);
                    }

                    // Stats are sent to fbxWeb right away rather than waiting for its normal
                    // processing.
                    app.fbxWeb.ForceProcessStat();
                }
                BBLog.Info("Recorder_FileRecorded inner Exit");
            }));
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void Recorder_ClipsProgress(object sender, BBGamesRecorderClipsProgressArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), $"Enter, current {e.Current}, total {e.Total}");

            // The warning uses the recordings button's disabled state as the sign that controls
            // are locked.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                ClipsCurrent = e.Current;
                ClipsTotal = e.Total;
                ShowRecordingWarning((btnRecordings != null) && !btnRecordings.IsEnabled);
                // The selection is re-checked now that the clip counts have changed, since
                // DoActivateAfterRecording waits for clip processing to finish.
                DoActivateAfterRecording();
            }));

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void Recorder_StateChanged(object sender, BBGamesRecorderStateEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter state: {0}", e.State);
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "{0}", e);
            // currentState is set on the calling thread before dispatching, so code that runs
            // before the posted delegate already sees the new state.
            currentState = e.State;
            // The fullscreen flag is captured now, because it may change before the delegate runs
            // on the UI thread.
            var curFullscreenRecordingStarted = fullscreenRecordingStarted;

            Dispatcher.BeginInvoke((Action)(() =>
            {
                UpdateCrashInfo(e);

                switch (e.State)
                {
                    // Both hook installation and recording start the timing clock and lock the UI.
                    case BBGamesRecorderState.InstallHookProcess:
                        recordStartTime = DateTime.Now;
                        EnableControls(false);
                        break;
                    case BBGamesRecorderState.TimelimitReached:
                        EnableControls(false);
                        break;
                    case BBGamesRecorderState.Recording:
                        recordStartTime = DateTime.Now;
                        EnableControls(false);
                        break;
                    // On return to Idle, fullscreen recording is stopped if it was running when
                    // the event came in, the UI is unlocked, and any settings held back during
                    // recording are applied.
                    case BBGamesRecorderState.Idle:
                        if (curFullscreenRecordingStarted)
                        {
                            StopFullscreenRecording();
                        }

                        EnableControls(true);

                        if (saveSettingsOnRecordStop)
                        {
                            OnSettingChanged();
                        }

                        break;

                    case BBGamesRecorderState.Warmup:
                        EnableControls(true);
                        break;
                }

                // The recording UI timer runs only in the Recording state; every other state stops
                // it.
                if (e.State == BBGamesRecorderState.Recording)
                {
                    RecordingUITimer.Start();
                }
                else
                {
                    RecordingUITimer.Stop();
                }

                if (e.State == BBGamesRecorderState.Idle)
                {
                    // The hook error dialog appears only once the recorder is back to Idle. The
                    // test setting forces it even without an error.
                    if ((e.Error == BBGamesRecorderError.InstallHookError) || app.hiddenSettings.UseTestInstallHookErrorDlg)
                    {
                        OnInstallHookError(e.StateDetails);
                    }
                }
                if ((e.State == BBGamesRecorderState.InstallHookProcess) || (e.State == BBGamesRecorderState.Warmup))
                {
                    // Success is reported for InstallHookProcess or Warmup, but never while the
                    // test setting forces the error dialog.
                    if ((e.Error == BBGamesRecorderError.Success) && !app.hiddenSettings.UseTestInstallHookErrorDlg)
                    {
                        OnInstallHookSuccess(e.StateDetails);
                    }
                }
            }));
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void Recorder_StatReceived(object sender, BBGamesRecorderStatArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            Dispatcher.BeginInvoke((Action)(() =>
            {
                // The stat is forwarded on the UI thread, like every other fbxWeb call here.
                app.fbxWeb.AddMovieStat(e.Stat);
            }));

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void DoActivateAfterRecording()
        {
            // Selection waits until nothing is recording or hooking, no clips are processing, a
            // path is pending and the window has focus; otherwise the path stays pending for a
            // later call.
            if ((currentState != BBGamesRecorderState.InstallHookProcess) && (currentState != BBGamesRecorderState.Recording) && !IsClipsProcessingActive() && (!String.IsNullOrEmpty(LastRecordedPath)) && IsActive)
            {
                if (!videoEditor.IsEditing)
                {
                    videoList.SelectItemByPath(LastRecordedPath);
                }
                // The pending path is cleared even when the editor is busy, so that selection is
                // dropped rather than deferred.
                LastRecordedPath = null;
            }
        }

        private void UpdateForm()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // A source with no devices is disabled and forced unchecked, so a leftover check
            // cannot enable separate tracks.
            cbSoundSrcMic.IsEnabled = cbxSoundSrcMic.Items.Count > 0;
            cbSoundSrcMic.IsChecked = cbSoundSrcMic.IsEnabled ? cbSoundSrcMic.IsChecked : false;

            cbSoundSrcPC.IsEnabled = cbxSoundSrcPC.Items.Count > 0;
            cbSoundSrcPC.IsChecked = cbSoundSrcPC.IsEnabled ? cbSoundSrcPC.IsChecked : false;

            cbSoundsSeparateTracks.IsEnabled = cbSoundSrcPC.IsChecked.Value || cbSoundSrcMic.IsChecked.Value;

            btnRecordWebcam.IsEnabled = cbxWebcamSource.Items.Count > 0;
            UpdateWebcamFormatVisibility();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion

    }
}
