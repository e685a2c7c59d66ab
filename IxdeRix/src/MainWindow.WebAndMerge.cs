/*
 * Handles several settings controls, a developer-mode toggle, two-way messaging with the embedded
 * WebView2 home page, the recordings list that opens items in the video player or image viewer,
 * and merging several recordings into a new project. Settings handlers write into app.settings and
 * then call OnSettingChanged. The page sends commands in through OnWebCommand, which reuses the
 * window's own click handlers. The app sends commands out through OnAppCommand, and
 * SetUIToWebBrowser uses it to push the current state once the first navigation completes. The
 * shared flags webBrowserNavigated, webBrowserError and preventVideoListSelection decide whether
 * navigation and selection events are acted on.
 */
using BBGamesRecorderCore;
using PrideVex;
using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using BBCustomControls;
using System.Windows.Input;

using Syncfusion.Windows.Shared;
using Microsoft.Web.WebView2.Wpf;
using WinForms = System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using System.Windows.Threading;
using PelnoRo;
using Newtonsoft.Json;
using FBXPlayerCore;
using System.Threading.Tasks;

namespace IxdeRix
{
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        private void cbHUDHide_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The checkbox means "hide", so the stored flag is its inverse: checked gives HUDShow
            // = false.
            app.settings.HUDShow = !cbHUDHide.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void lblChangeLog_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBUtils.NavigateWeb(BBConst.FBXPrimeWebUrl + "/change-history/");
        }

        private void btnLimitDiskSpace_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current limit and on/off state, and the settings change
            // only when the user confirms it.
            var dlg = new DiskSpaceLimitDialog();
            dlg.Owner = this;
            dlg.Limit = app.settings.LimitDiskSpaceSize;
            dlg.IsLimited = app.settings.LimitDiskSpace;

            if (dlg.ShowDialog() == true)
            {
                app.settings.LimitDiskSpaceSize = dlg.Limit;
                app.settings.LimitDiskSpace = dlg.IsLimited;

                // Update UI
                string label1Content = IxdeRix.Properties.Resources.Recordings_folder_size_not_limited;
                // When limiting is off, the label keeps the "not limited" text; otherwise the size
                // is formatted into the "limited" resource string.
                if (app.settings.LimitDiskSpace)
                {
                    label1Content = String.Format(IxdeRix.Properties.Resources.Recordings_folder_size_limited, app.settings.LimitDiskSpaceSize);
                }
                this.tbLimitDiskSpace.Text = label1Content;

                // Backup selections
                string currentRecordPath = (videoList.SelectedItem != null ? (videoList.SelectedItem as BBRecording).Path : null);

                UpdateRecordsList(true);
                // Restore selections
                videoList.SelectItemByPath(currentRecordPath);

                OnSettingChanged();
            }
        }

        private void SetResolution()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Builds the combo value as "WIDTHxHEIGHT", so 1920 and 1080 become "1920x1080", which
            // must match an item value exactly.
            cbxResolution.SelectedValue = app.settings.OutputFrameWidth.ToString() + "x" + app.settings.OutputFrameHeight.ToString();
            // If no item has that value, the selection stays at -1 and the first entry is used
            // instead.
            if (cbxResolution.SelectedIndex == -1)
            {
                cbxResolution.SelectedIndex = 0;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbxResolution_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbxResolution.SelectedValue != null)
            {
                // Reverses SetResolution's format: "1280x720" splits into "1280" and "720". Each
                // part is parsed straight into its settings field, and TryParse stores 0 in that
                // field when a part is not a number.
                string[] sizeSegments = (cbxResolution.SelectedValue as string).Split('x');
                int.TryParse(sizeSegments[0], out app.settings.OutputFrameWidth);
                int.TryParse(sizeSegments[1], out app.settings.OutputFrameHeight);
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void SetFrameRateMode()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // The combo's values are TFrameRateTypesCore members, so the setting can be assigned
            // directly.
            cbxFrameRateMode.SelectedValue = app.settings.FrameRateType;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbxFrameRateMode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbxFrameRateMode.SelectedValue != null)
            {
                // The cast relies on the combo's SelectedValue holding a TFrameRateTypesCore
                // value, as SetFrameRateMode puts there.
                app.settings.FrameRateType = (TFrameRateTypesCore)cbxFrameRateMode.SelectedValue;
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        // DevMode
        private void FBXUserPicture_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // determin the shift is pressed?
            // active the developer mode?
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Only a Shift+click flips DevMode. User state, account display and the UI are
                // then refreshed in that order, so the new mode is shown.
                BBLog.Info(MethodBase.GetCurrentMethod(), "Change DevMode");
                DevMode = !DevMode;
                UpdateUserState();

                // show the dev mode
                OnAccountChanged();
                SetupUI(true);

                BBLog.Info(MethodBase.GetCurrentMethod(), "Change DevMode done");
            }
        }

        public void OnWebCommand(string command, string jsonParams)
        {
           // Only "elementClick" is handled; any other command is ignored.
           if (command == "elementClick")
            {
                // The JSON carries an element name that selects the action, plus a url used by the
                // link cases and by "showUI".
                var data = JsonConvert.DeserializeObject<FBXWeb_LinkClick>(jsonParams);
                switch (data.name)
                {
                    case "upgradeToPro":
                        // The existing click handlers are reused with null sender and event args,
                        // so they must not read either.
                        btnGoPro_Click(null, null);
                        break;
                    case "linkForums":
                        pnlGoForums_MouseLeftButtonUp(null, null);
                        break;
                    case "linkHelp":
                        lblViewTheHelp_MouseLeftButtonUp(null, null);
                        break;
                    case "linkEmailUs":
                    case "linkFollowFBX":
                    case "hometab-storebtn":
                    case "navigateUrl":
                        // Every link-style name opens whatever url the page supplied.
                        BBUtils.NavigateWeb(data.url);
                        break;
                    case "showUI":
                        // Only the "streaming" target is handled. It checks the settings button if
                        // it exists, then selects the main settings tab and its streaming sub-tab;
                        // any other url does nothing.
                        if (data.url == "streaming")
                        {
                            if (btnSettings != null)
                            {
                                btnSettings.IsChecked = true;
                            }
                            tabMainSettings.IsSelected = true;
                            lbTabSettingsStreaming.IsSelected = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Json.NET serializes public fields by default, so an instance reaches the page as an
        /// object with "action" and "args" keys.
        /// </summary>
        private struct WebCommandArg<Tx, Ty>
        {
            public Tx action;
            public Ty args;

            public WebCommandArg(Tx action, Ty args)
            {
                this.action = action;
                this.args = args;
            }
        }

        public void OnAppCommand(string command, object prms = null)
        {
            // Builds a script call such as OnAppCommand("setHotkey",
            // {"action":"recordHotkey","args":"F9"}); with a null prms giving a second argument of
            // null. The command is placed between quotes unescaped, so it must be a plain name.
            string js = $"OnAppCommand";
            js += "(";
            js += $"\"{command}\"";
            js += $", {JsonConvert.SerializeObject(prms)}";
            js += ");";
            // The script runs without being awaited, so nothing here waits for or sees its result.
            // When the browser control is null, nothing is sent.
            webBrowser?.ExecuteScriptAsync(js).ConfigureAwait(false);
        }

        void SetHUDInUIShortcutReminder()
        {
            // Shows the RECORD hotkey in display form, upper-cased.
            var hs = HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)]).ToUpper();
            lblHUDShortcutReminder.Text = hs;
        }

        private void SetUIToWebBrowser()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            try
            {
                {
                    // The hotkeys go out one command at a time. The record and record-stop entries
                    // both send the RECORD binding.
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("recordHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)])));
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("recordStopHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)])));
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("pauseHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.PAUSE)])));
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("screenshotHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.CAPTUREFRAME)])));
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("saveClipHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.SAVENLASTSECONDS)])));
                    OnAppCommand("setHotkey", new WebCommandArg<string, string>("markerHotkey", HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Add_Marker)])));

                    OnAppCommand("setAccount", new WebCommandArg<string, string>("id", app.fbxWeb.UserDetails.UserId));

                    // Desktop capture mode maps to "desktop"; every other capture mode is reported
                    // as "game".
                    OnAppCommand("updateSetting", new WebCommandArg<string, string>("recordMode", app.settings.gcmGlobalCaptureMode == TGlobalCaptureModesCore.gcmCaptureDesktop ? "desktop" : "game"));
                    OnAppCommand("updateSetting", new WebCommandArg<string, string>("micRecord", app.settings.AudioMicEnabled ? "on" : "off"));
                    // Streaming is sent as the provider name when enabled and as an empty string
                    // when disabled.
                    OnAppCommand("updateSetting", new WebCommandArg<string, string>("streaming", app.settings.StreamingEnabled? app.settings.StreamingProvider : ""));
                    OnAppCommand("updateSetting", new WebCommandArg<string, string>("webcam", app.settings.RecordWebcam? "on" : "off"));
                }
            }
            catch (Exception exp)
            {
                // A failure in any step, such as a missing hotkey entry, is logged, and the
                // commands after it in the block are not sent.
                BBLog.Exception(MethodBase.GetCurrentMethod(), exp);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void WebBrowser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Once the first navigation has completed, every later navigation in the view is
            // cancelled.
            if (webBrowserNavigated)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Already navigated, cancelling");
                e.Cancel = true;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void WebBrowser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Only the first completion is processed. The flag is set before any other work, so a
            // failed load is not handled twice.
            if (webBrowserNavigated)
            {
                return;
            }

            try
            {
                webBrowserNavigated = true;

                // On failure the error is recorded in webBrowserError, and the error panel is
                // chosen by that flag further down.
                if (!e.IsSuccess)
                {
                    BBLog.Warning(MethodBase.GetCurrentMethod(), $"Error code {e.WebErrorStatus}");

                    // clear the content
                    webBrowser.NavigateToString("");

                    // show the error
                    BBLog.Warning(MethodBase.GetCurrentMethod(), "Set webBrowserError = true");
                    webBrowserError = true;
                }

                // The page gets the current settings even after a failed load.
                SetUIToWebBrowser();

                brdLoading.Visibility = Visibility.Collapsed;

                if (webBrowserError)
                {
                    // Records whether the no-internet panel was hidden before it was shown, so the
                    // recordings tab is selected only the first time the panel appears.
                    var tabPanelHidden = brdNoInternet.Visibility != Visibility.Visible;
                    brdNoInternet.Visibility = Visibility.Visible;
                    gridWebView.Visibility = Visibility.Collapsed;
                    if (tabPanelHidden)
                    {
                        // tell the WPF to reload view
                        tabMainRecordings.IsSelected = true;
                    }
                }
                else
                {
                    brdNoInternet.Visibility = Visibility.Collapsed;
                    gridWebView.Visibility = Visibility.Visible;
                }

                EnableTitleBar(true);
                // RaiseHomeLoadedEvent is queued at Background priority, so it runs after the
                // dispatcher's pending higher-priority work, including layout and render, not
                // inside this handler.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RaiseHomeLoadedEvent();
                }), DispatcherPriority.Background);
            }
            catch (Exception exp)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), exp);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void videoPlayer_VideoState(object sender, VideoStateEventArgs e)
        {
            // Opening a video sets the SHOWINGVIDEO state without clearing it, because the open is
            // not awaited. This close event is where the state is cleared.
            if (e.Kind == VideoStateKind.VS_close)
            {
                UpdateCrashInfo();
            }
        }

        private void videoList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Lets other code change the list selection without closing and reopening items.
            if (preventVideoListSelection)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, preventVideoListSelection = true");
                return;
            }

            // Update prev selected item: was new
            string curPath = null;
            // The image viewer is checked second, so its path wins if both are open.
            if (videoPlayer.IsOpened) curPath = videoPlayer.Editor.OutFilePath;
            if (imageViewer.IsOpened) curPath = imageViewer.ImagePath;
            if (!String.IsNullOrEmpty(curPath))
            {
                BBRecordingInfo curRecord = recordsList.files.FirstOrDefault(x => x.Path == curPath);
                // The item being left loses its "new" mark, both in the stored records and in the
                // list, and the records are saved.
                if (curRecord != null && curRecord.New)
                {
                    curRecord.New = false;
                    videoList.SetItemNewByPath(curPath, false);
                    recordsList.Save(false);
                }
            }

            // Close prev selected item
            videoPlayer.CloseVideo();
            imageViewer.CloseImage();

            VideoEditFinish(false, false);

            UpdateCrashInfo();

            // Open new item
            var curItem = videoList.SelectedItem as BBRecording;
            // Header rows and an empty selection show the "no video selected" panel and hide both
            // viewers.
            brdNoVideoSelected.Visibility = (curItem == null || curItem.Header) ? Visibility.Visible : Visibility.Hidden;
            videoPlayer.Visibility = Visibility.Hidden;
            imageViewer.Visibility = Visibility.Hidden;
            if (curItem != null && !curItem.Header)
            {
                if (curItem.Screenshot)
                {
                    // Opening an image is wrapped in UpdateCrashInfo calls, first with
                    // SHOWINGIMAGE and then with no argument, because the open completes here.
                    UpdateCrashInfo(BBGamesRecorderState.SHOWINGIMAGE);
                    imageViewer.Visibility = Visibility.Visible;
                    imageViewer.OpenImage(curItem.Path, curItem.Name, curItem.RecordingInfo.CreationTime);
                    UpdateCrashInfo();
                }
                else
                {
                    // The video opens asynchronously, so SHOWINGVIDEO is left set and cleared
                    // later by videoPlayer_VideoState on close.
                    UpdateCrashInfo(BBGamesRecorderState.SHOWINGVIDEO);
                    videoPlayer.Visibility = Visibility.Visible;
                    videoPlayer.OpenVideo(
                        curItem.Path, curItem.RecordingInfo.ProjectPath,
                        new VideoPlayerOpenParams()
                        {
                            Title = curItem.Name,
                            CreationTime = curItem.RecordingInfo.CreationTime,
                            DefaultMarkers = curItem.RecordingInfo.RecordedMarkers,
                            IsClip = curItem.Clip
                        }
                    ).ConfigureAwait(false);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #region Merge Video

        private void PromptAndMergeVideo()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Offers only recordings with a non-negative duration, newest first. The dialog
            // returns the chosen items, in order, with their fade choices.
            if (MergeVideoDialog.ShowDialog(recordsList.files.Where(x => x.Duration >= 0).OrderByDescending(x => x.CreationTime).ToList(), out List<MergeVideoItem> OutVideos))
            {
                // A merge needs at least two videos; with fewer, nothing is created.
                if (OutVideos.Count > 1)
                {
                    // A fresh output path is made in the save folder, and a project is created
                    // around it to hold the merged result.
                    string orgOutPath = VideoEditorCore.GetNewVideoPath(Properties.Resources.Merged_video, app.settings.SavePath);
                    FBXProject fbxProject = VideoEditorCore.CreateFBXProject(orgOutPath, app.editorSettings.ProjectsFolder, out string error);
                    if (fbxProject != null)
                    {
                        // The merge runs as the progress dialog's task. A true result means
                        // success, and anything else leads to deleting the project folder.
                        var progressDlg = BBProgressDialog.Create(new BBProgressDialogOptions() { Caption = "Merging video...", Text = Title });
                        if (progressDlg.ShowWithAsyncTask(() =>
                        {
                            uint width = 0;
                            uint height = 0;
                            double fps = 0;
                            foreach (var item in OutVideos)
                            {
                                var mp4Info = BBMP4Info.GetInfo(item.OutPath);
                                // Output size is the input with the largest pixel area: 1280x720
                                // and 1920x1080 give 1920x1080.
                                if (mp4Info.Width * mp4Info.Height > width * height)
                                {
                                    width = mp4Info.Width;
                                    height = mp4Info.Height;
                                }
                                // Frame rate is the highest input rate, rounded when passed on, so
                                // 29.97 and 59.94 give 60.
                                if (fps < mp4Info.FPS)
                                {
                                    fps = mp4Info.FPS;
                                }
                            }
                            List<Tuple<string, string>> inputVideos = OutVideos.Select(x => new Tuple<string, string>(x.OutPath, x.EditPath)).ToList();
                            // Each item's fade choice maps to a transition with fixed values; any
                            // other choice gets a default transition.
                            List<TMergeMoviesTransitionCore> transitions = OutVideos.Select(x => {
                                switch (x.Fade)
                                {
                                    case FBXPlayerCore.TMergeMoviesTransitionTypeCore.mmft_FadeBlack:
                                        return new TMergeMoviesTransitionCore(TMergeMoviesTransitionTypeCore.mmft_FadeBlack, 4000, 0);
                                    case FBXPlayerCore.TMergeMoviesTransitionTypeCore.mmft_Crossfade:
                                        return new TMergeMoviesTransitionCore(TMergeMoviesTransitionTypeCore.mmft_Crossfade, 2000, 2000);
                                    case FBXPlayerCore.TMergeMoviesTransitionTypeCore.mmft_Crossfade_9_16:
                                        return new TMergeMoviesTransitionCore(TMergeMoviesTransitionTypeCore.mmft_Crossfade_9_16, 2000, 2000);
                                    default:
                                        return new TMergeMoviesTransitionCore();
                                }
                            }).ToList();
                            // Trim removes backslashes from both ends of the editor folder, and
                            // exactly one trailing backslash is appended, so "C:\p\edit\\" becomes
                            // "C:\p\edit\".
                            var res = TFBXEditorCore.MergeMovies(inputVideos, transitions, fbxProject.EditorFolderPath.Trim(new char[] { '\\' }) + "\\", width, height, (uint)Math.Round(fps), 1, (ulong ui64Current, ulong ui64Total) =>
                             {
                                 // The progress callback is invoked while the merge runs inside
                                 // the dialog's task, so dialog updates are posted to the UI
                                 // thread through the Dispatcher.
                                 Dispatcher.BeginInvoke(new Action(() =>
                                 {
                                     progressDlg.Maximum = ui64Total;
                                     progressDlg.Progress = ui64Current;
                                 }), DispatcherPriority.Background);
                                 // Returning false asks the merge to stop, once the user cancels
                                 // the dialog.
                                 if (progressDlg.CancelToken.IsCancellationRequested)
                                 {
                                     return false;
                                 }
                                 return true;
                             });
                            return res;
                        }))
                        {
                            BBRecordingInfo outRecord = null;
                            using (VideoEditorCore videoEditor = new VideoEditorCore())
                            {
                                // The finished project is opened to read its real duration, and
                                // only a positive duration produces a record.
                                if (videoEditor.OpenVideo(null, fbxProject.ProjectPath, false, null, TVideoRenderersCore.VRC_FPLAY))
                                {
                                    // Seconds are converted to milliseconds and rounded up:
                                    // 12.3456 s gives 12346.
                                    int duration = (int)Math.Ceiling(videoEditor.VideoDuration * 1000);
                                    if (duration > 0)
                                    {
                                        outRecord = new BBRecordingInfo(fbxProject.OutFilePath, fbxProject.OutFilePath)
                                        {
                                            GameName = Properties.Resources.Merged_video,
                                            Duration = duration,
                                            CreationTime = File.GetCreationTime(fbxProject.ProjectPath),
                                            ProjectPath = fbxProject.ProjectPath
                                        };
                                    }
                                }
                            }

                            if (outRecord != null)
                            {
                                // The new record gets the next capture title for its creation
                                // time. It is added to the records, the list is refreshed, and the
                                // merged item is selected.
                                outRecord.Title = GetCaptureNextTitle(false, outRecord.CreationTime);
                                recordsList.files.Add(outRecord);

                                UpdateRecordsList(true);

                                // Select clip item
                                videoList.SelectItemByPath(outRecord.Path);
                            }
                        }
                        else
                        {
                            // Delete failed capture
                            try
                            {
                                // The half-built project folder is removed, and deletion errors
                                // are ignored.
                                Directory.Delete(fbxProject.RootPath, true);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // Delete failed capture
                        try
                        {
                            Directory.Delete(fbxProject.RootPath, true);
                        }
                        catch { }
                    }
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion
    }
}
