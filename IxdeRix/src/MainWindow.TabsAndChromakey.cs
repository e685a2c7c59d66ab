/*
 * Handles events for the main window's navigation buttons, settings pages, chroma-key webcam
 * preview, account actions and small popups. Most handlers copy a control's value into
 * app.settings and then call OnSettingChanged. CheckWebcamChromakey and CheckASIODevice run the
 * webcam chroma-key preview and the ASIO level meter only while the settings tab shows their page,
 * the window is active and no recording is running or paused; otherwise they stop them. The
 * encoder download runs inside a progress dialog's async task and posts progress back to the UI
 * thread through the Dispatcher. The account upgrade action refreshes user details on a worker
 * thread before deciding between the store page and a dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Net;
using System.IO;
using Syncfusion.Windows.Shared;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Threading.Tasks;

using BBCustomControls;
using PrideVex;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;


namespace IxdeRix
{
    public partial class MainWindow : ChromelessWindow, BBGamesRecorderCore.IGUIInteraction, IFBXWebComm
    {
        void ChromelessWindow_LocationChanged(object sender, EventArgs e)
        {
            // Only positions taken in the Normal state are stored, so moving to maximized or
            // minimized does not overwrite the last restored-window position.
            if (WindowState == WindowState.Normal)
            {
                lastWindowLeft = Left;
                lastWindowTop = Top;
            }
        }


        private void rbStreamBitrateAdaptive_Click(object sender, RoutedEventArgs e)
        {
            // When adaptive bitrate is not allowed, the click changes nothing and no settings
            // change is raised.
            if (IsStreamBitrateAdaptiveAllowed)
            {
                app.settings.bmRTMPBitrateMode = TRTMPBitrateModeCore.BITRATE_CONTROL_MODE_ADAPTIVE;
                OnSettingChanged();
            }
        }


        private void rbStreamBitrateCustom_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same guard as the adaptive button, so the custom mode is also only stored
            // while IsStreamBitrateAdaptiveAllowed is true.
            if (IsStreamBitrateAdaptiveAllowed)
            {
                app.settings.bmRTMPBitrateMode = TRTMPBitrateModeCore.BITRATE_CONTROL_MODE_CUSTOM;
                OnSettingChanged();
            }
        }


        private void cbxStreamBitrateCustom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item's text is parsed as the bitrate, so an item reading "3500" stores
            // 3500; each item's Content must be a string of digits.
            app.settings.ui32RTMPBitrate = UInt32.Parse((cbxStreamBitrateCustom.SelectedItem as ComboBoxItem).Content as string);
            OnSettingChanged();
        }


        private void udRTMPStreamDelay_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An empty up-down control has no value, and that case leaves the stored delay as it
            // was.
            if (udRTMPStreamDelay.Value.HasValue)
            {
                // Converts the control's seconds to milliseconds, so 2.5 becomes 2500.
                app.settings.ui64RTMPPrebufferStreamMs = (UInt64)(udRTMPStreamDelay.Value * 1000);
                OnSettingChanged();
            }
        }


        private void udRTMPOutputBitrateLimitKbps_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (udRTMPOutputBitrateLimitKbps.Value.HasValue)
            {
                // The value is cast to an unsigned integer, so any fractional part of the
                // control's value is dropped.
                app.settings.ui32RTMPOutputBitrateLimitKbps = (UInt32)udRTMPOutputBitrateLimitKbps.Value.Value;
                OnSettingChanged();
            }
        }


        private void cbxXCloseOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stored in commonSettings rather than app.settings, and no OnSettingChanged call
            // follows.
            app.commonSettings.XCloseOption = cbxXCloseOption.SelectedIndex;
        }


        private void btnScreenshotsDir_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // The text box takes whatever SelectFolder returns, and the setting is only saved when
            // that value differs from the stored path.
            edtScreenshotsDir.Text = SelectFolder(edtScreenshotsDir.Text);
            if (app.settings.ScreenshotPath != edtScreenshotsDir.Text)
            {
                app.settings.ScreenshotPath = edtScreenshotsDir.Text;
                OnSettingChanged();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void lblDownloadX264_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // With the new encoders, the encoder is downloaded in-app and selected; otherwise the
            // user is only sent to an external download page.
            if (UseNewVideoEncoders)
            {
                var options = new BBProgressDialogOptions { Caption = Title, Text = Properties.Resources.Downloading_x264_d };
                var dlg = BBProgressDialog.Create(options);
                // DownloadX264 runs as the dialog's async task, and ok is true only when it
                // reports a completed download.
                bool ok = dlg.ShowWithAsyncTask(DownloadX264, null);
                if (ok)
                {
                    // After a successful download, the encoder selection switches to this encoder
                    // and SetupVideo reapplies the video setup.
                    app.settings.VideoEncoder = BBVideoEncoder.H264EncoderMFT;
                    app.settings.i32FBv6EncoderType = (int)TFBv6VideoEncoderTypeCore.x264Encoder;
                    app.settings.sFBv6EncoderName = "";
                    SetupVideo();
                }
            }
            else
            {
                BBUtils.NavigateWeb("https://sourceforge.net/projects/x264vfw/files/latest/download");
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        /// <summary>
        /// Finds the first executable link on the directory listing for this OS's bitness,
        /// downloads it to a temp file with progress and cancel support, then moves it into the
        /// custom data folder. Returns false when no link is found, the download fails or the user
        /// cancels.
        /// </summary>
        private bool DownloadX264(BBProgressDialog progressDlg, object prm)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool res = false;
            string filename = null;
            string url = "https://artifacts.videolan.org/x264/";
            // The listing folder depends on the OS bitness, not on the bitness of the process.
            url += Environment.Is64BitOperatingSystem ? "release-win64/" : "release-win32/";
            using (var client = new HttpClient())
            {
                // .Result blocks the calling thread until the request ends; this method runs as
                // the progress dialog's task.
                var response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    var responseString = response.Content.ReadAsStringAsync().Result;
                    // Captures each anchor's href into the "link" group and its inner text into
                    // "text"; quotes may be single or double.
                    Regex regex = new Regex("\\<a\\s+href=('|\")(?<link>[^'\"]+)('|\")\\s*\\>(?<text>.*?)\\<\\/a\\>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    foreach (Match m in regex.Matches(responseString))
                    {
                        // Links are lowercased before the check, so an href of "Setup.EXE" matches
                        // and is later requested as "setup.exe".
                        string link = m.Groups["link"].Value.ToLower();
                        if (link.EndsWith(".exe"))
                        {
                            filename = link;
                            break;
                        }
                    }
                }
            }

            if(!string.IsNullOrEmpty(filename))
            { 
                string localfolder = Path.Combine(BBSettings.GetCustomDataPath(), BBConst.VideolanX264Folder);
                // The link is relative to the listing URL, so only its file-name part names the
                // local copy.
                string localfilename = Path.Combine(localfolder, Path.GetFileName(filename));

                BBUtils.TryCreateDirectory(localfolder);
                // Clearing the folder leaves the new download as its only file.
                BBUtils.TryEmptyDirectory(localfolder);

                // Bytes go to a temp file first, so an interrupted download never appears under
                // the final name.
                var tempfile = Path.GetTempFileName();
                using (FileStream sourceFile = File.Open(tempfile, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    try
                    {
                        // The download URL is the listing URL plus the relative link found above.
                        var request = System.Net.HttpWebRequest.Create(url + filename);
                        var response = request.GetResponse();
                        long length = response.ContentLength;
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Start downloading file");
                        using (Stream remoteStream = response.GetResponseStream())
                        {
                            byte[] buffer = new byte[4096];
                            int bytesRead;
                            do
                            {
                                // The last Read returns 0, and writing zero bytes is harmless
                                // before the loop ends.
                                bytesRead = remoteStream.Read(buffer, 0, 4096);
                                sourceFile.Write(buffer, 0, bytesRead);

                                //Update progress dialog
                                if (progressDlg != null)
                                {
                                    // The size is copied into a local so that each posted update
                                    // shows the size at the time it was posted, not when it runs.
                                    long currentFileSize = sourceFile.Length;
                                    // Progress is posted to the UI thread because this loop runs
                                    // on the dialog's task thread; Send priority puts it ahead of
                                    // other queued work.
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        progressDlg.Maximum = length;
                                        progressDlg.Progress = currentFileSize;
                                    }), System.Windows.Threading.DispatcherPriority.Send);
                                }
                            }
                            while (bytesRead > 0 && !progressDlg.CancelToken.IsCancellationRequested);
                        }
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Download completed");

                        // A download that ran to the end still fails if cancel was requested
                        // during it.
                        res = !progressDlg.CancelToken.IsCancellationRequested;
                    }
                    catch (Exception ex)
                    {
                        // On any exception res stays false, and the cleanup below runs.
                        BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed downloading file {0}", url + filename);
                    }
                }

                // This runs after the using block has closed the temp file stream, so the file can
                // be moved or deleted.
                if (res)
                {
                    File.Move(tempfile, localfilename);
                }
                else
                {
                    // On failure or cancel, the temp file and the whole local folder are removed,
                    // so no partial encoder is left behind.
                    if (File.Exists(tempfile))
                        File.Delete(tempfile);
                    Directory.Delete(localfolder, true);
                }

            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with result {0}", res);

            return res;
        }


        private void cbUseChromaKey_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox change is saved, then CheckWebcamChromakey starts or stops the preview
            // to match the new state.
            app.settings.bUseChromaKeying = cbUseChromaKey.IsChecked.Value;
            OnSettingChanged();
            CheckWebcamChromakey();
        }


        private void slChromaKeySensitivity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Maps the slider's 0–100 range to 0–1, so 35 becomes 0.35; the preview gets the new
            // value at once.
            app.settings.fChromaKeyingSensitivity = (float)slChromaKeySensitivity.Value / 100f;
            webcamChromakey.SetSensitivity(app.settings.fChromaKeyingSensitivity);
            // While the thumb is being dragged, saving waits for slider_DragCompleted, so the
            // settings are saved once per drag instead of once per tick.
            if (!currentSlider_IsDragging)
            {
                OnSettingChanged();
            }
        }


        /// <summary>
        /// Shows either the button or its image, never both; passing false hides the button and
        /// shows the image in its place.
        /// </summary>
        private void SetGoProVisible(bool visible, Button btn, Image img)
        {
            if (btn != null)
                btn.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            if (img != null)
                img.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
        }


        /// <summary>
        /// Builds a query fragment for the web store from the account state; for example, Free with
        /// user id "42" gives "accountstate=free&amp;accountid=42". A state not listed in the
        /// switch leaves just "accountstate=", and the id is added only when it is non-empty.
        /// </summary>
        private string GetAccountStateAsPrimeWebParam()
        {
            string ret = "accountstate=";
            switch (AccountState)
            {
                case FBXAccountState.Guest:
                    ret += "guest";
                    break;

                case FBXAccountState.Free:
                    ret += "free";
                    break;

                case FBXAccountState.FreeBeforeV3:
                    ret += "earlyadopter";
                    break;

                case FBXAccountState.ProLifetime:
                    ret += "lifetime";
                    break;

                case FBXAccountState.ProSubscriber:
                    ret += "subscriber";
                    break;
            }


            if (!string.IsNullOrEmpty(app.fbxWeb.UserDetails?.UserId))
                ret += "&accountid=" + app.fbxWeb.UserDetails?.UserId;

            return ret;
        }


        private void btnGoPro_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking the account button first closes its popup.
            if (btnAccount != null)
                btnAccount.IsChecked = false;

            // All four buttons are swapped for their loader images while the user details refresh
            // runs in the background.
            SetGoProVisible(false, btnGoPro, loaderGoPro);
            SetGoProVisible(false, btnGoPro1, loaderGoPro1);
            SetGoProVisible(false, btnGoPro2, loaderGoPro2);
            SetGoProVisible(false, btnGoPro3, loaderGoPro3);
            Task.Run(() =>
            {
                // Refreshes the user's details on a thread-pool thread so the UI stays responsive
                // during the web call.
                app.fbxWeb.UpdateUserDetails();

                // UI work returns to the dispatcher, because controls can only be touched on the
                // UI thread.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    SetGoProVisible(true, btnGoPro, loaderGoPro);
                    SetGoProVisible(true, btnGoPro1, loaderGoPro1);
                    SetGoProVisible(true, btnGoPro2, loaderGoPro2);
                    SetGoProVisible(true, btnGoPro3, loaderGoPro3);

                    UpdateUserState();
                    OnAccountChanged();
                    SetUIToWebBrowser();
                    OnSettingChanged();
                    // Guest and both free states count as not upgraded; any other state gets the
                    // "already upgraded" message instead.
                    if (AccountState == FBXAccountState.Guest || AccountState == FBXAccountState.Free || AccountState == FBXAccountState.FreeBeforeV3)
                    {
                        // If an order was just placed, the store is not opened again; a dialog is
                        // shown instead.
                        if (!app.fbxWeb.UserDetails.OrderJustPlaced)
                        {
                            BBUtils.NavigateWeb(BBConst.FBXPrimeWebUrl + "/store?fbxsource=app&" + GetAccountStateAsPrimeWebParam());
                        }
                        else
                        {
                            BBDialogOptions options = new BBDialogOptions();
                            options.Caption = Title;
                            options.Text = Properties.Resources.Youve_already_upgraded;
                            options.Buttons = BBMessageBoxButtons.OKCancel;
                            options.ButtonNames = new string[] { Properties.Resources.EXIT_FBX_U, Properties.Resources.CLOSE_U };

                            BBDialogResult res = BBDialog.Show(options);
                            // A Cancel result closes the window in silent close mode.
                            if (res == BBDialogResult.Cancel)
                            {
                                closeMode = FBXCloseMode.Silent;
                                this.Close();
                            }
                        }
                    }
                    else
                    {
                        BBDialog.Show(Properties.Resources.Your_account_has_already_been_upgraded,
                                    Title,
                                    BBMessageBoxButtons.OK,
                                    BBMessageBoxIcon.Information);
                    }

                }), System.Windows.Threading.DispatcherPriority.Background);
            });
        }


        private void btnExportsDir_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Unlike the screenshots folder, the export path is saved and OnSettingChanged is
            // raised even when the folder is unchanged.
            edtExportsDir.Text = SelectFolder(edtExportsDir.Text);
            app.settings.ExportPath = edtExportsDir.Text;
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void ChromelessWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored while recording or paused, so Space cannot toggle playback during a
            // capture.
            if (currentState != BBGamesRecorderState.BBGamesRecorderState_Recording &&
                currentState != BBGamesRecorderState.BBGamesRecorderState_Paused)
            {
                if (e.Key == Key.Space)
                {
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Space pressed");

                    // Space toggles the editor's player while editing, and the main video player
                    // otherwise.
                    if (videoEditor.IsEditing)
                    {
                        videoEditor.VideoPlayer.SwitchPlayback();
                    }
                    else
                    {
                        videoPlayer.SwitchPlayback();
                    }
                }

                // While editing, every key, Space included, is also passed to the editor.
                if (videoEditor.IsEditing)
                {
                    videoEditor.HandleKeyDownEvent(e);
                }
            }
        }


        private void btnHome_Checked(object sender, RoutedEventArgs e)
        {
            // Each navigation button's checked state selects the matching main tab.
            tabMainHome.IsSelected = btnHome.IsChecked.Value;
        }


        private void btnRecordings_Checked(object sender, RoutedEventArgs e)
        {
            tabMainRecordings.IsSelected = btnRecordings.IsChecked.Value;
        }


        private void btnSettings_Checked(object sender, RoutedEventArgs e)
        {
            tabMainSettings.IsSelected = btnSettings.IsChecked.Value;
        }


        private void btnSupport_Checked(object sender, RoutedEventArgs e)
        {
            tabMainSupport.IsSelected = btnSupport.IsChecked.Value;
        }


        private void btnRecordings_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This is very weird. On a Click, IsChecked value is already set as it 
            // should be after user clicking the button. However, the click event is
            // triggered _after_ the MainTabControl's SelectionChanged event, so the
            // changes required within the SelectionChanged can't soly rely on the
            // IsChecked value not changing during such events. They are 2 separate events
            // and one can't cause the other.
            // Providing a value through PreviewMouseLeftButtonUp before the changes
            // to IsChecked value are committed by the InternalClickEvent, provides the
            // information we need. Which is the previous state of the IsChecked value.
            //
            // This happens on Syncfusion WPF RadioButton version 15.2.0.55
            // Original event execution order:
            // 1. btnRecordings_PreviewMouseLeftButtonUp  <- ADDED
            // 2. MainTabControl_SelectionChanged
            // 3. btnRecordings_Checked
            // 4. btnRecordings_Click                     <- ADDED

            btnRecordingsLastChecked = btnRecordings.IsChecked.Value;
        }


        private void btnRecordings_Click(object sender, RoutedEventArgs e)
        {
            // Uses the state saved in the preview handler, so editing ends only when Recordings
            // was already checked before this click; it does not end when the click merely
            // switched to Recordings.
            if (btnRecordingsLastChecked && videoEditor.IsEditing)
            {
                VideoEditFinish(true, true);
            }
        }


        private void MainTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as the settings list and
            // combo boxes; this check handles only changes of the main tabs.
            if (e.OriginalSource == MainTabControl)
            {
                CheckWebcamChromakey();
                CheckASIODevice();
                CheckEditMode();
                
                if (tabMainHome.IsSelected)
                {
                    // Runs only when the Home tab is the one now selected.
                    NavigateHomeTab();
                }
            }
        }


        private void lbTabSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the settings page can show or hide the webcam and audio pages, so both
            // previews are checked again.
            CheckWebcamChromakey();
            CheckASIODevice();
        }


        private void StartWebcamChromakey()
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

            // Starts only when webcam recording and chroma key are both enabled, the preview
            // object exists and is not running, and a webcam source is set.
            if (btnRecordWebcam.IsChecked.Value)
            {
                if (cbUseChromaKey.IsChecked.Value &&
                    webcamChromakey != null &&
                    !webcamChromakey.Started() &&
                    app.settings.WebcamSource != null)
                {
                    // The built-in background is loaded fully at once (OnLoad) and stored in the
                    // field, so rbChromakeyNoBackground_Click can reuse it.
                    defaultChromakeyBackground = new BitmapImage();
                    defaultChromakeyBackground.BeginInit();
                    defaultChromakeyBackground.CacheOption = BitmapCacheOption.OnLoad;
                    defaultChromakeyBackground.UriSource = new Uri("pack://application:,,,/Images/WebcamChromaBack.png");
                    defaultChromakeyBackground.EndInit();

                    // The preview is started 200 ms later, from a worker thread that posts back to
                    // the dispatcher at Background priority.
                    Task.Run(() =>
                    {
                        System.Threading.Thread.Sleep(200);

                        Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            //Stop video preview if running (cannot have two webcam previews running).
                            webcam.Stop();

                            // The built-in background is used unless a custom background is both
                            // enabled and set.
                            BitmapImage backImg = defaultChromakeyBackground;
                            if (app.settings.UseChromakeyBackground && app.settings.GetChromakeyBackground() != null)
                            {
                                backImg = GetChromakeyBackground();
                            }
                            // The preview's image source becomes the webcam control's Source; the
                            // rotation flag is passed inverted.
                            webcamImage.Source = webcamChromakey.StartPreviewWithBmpSource(
                                app.settings.WebcamSource,
                                app.settings.WebcamFormat,
                                !app.settings.WebcamRotate180,
                                backImg, null);

                            // Color, sensitivity and smoothing are applied after the preview
                            // starts, taking their values from the current settings.
                            webcamChromakey.SetColor(app.settings.ChromakeyColor);
                            webcamChromakey.SetSensitivity(app.settings.fChromaKeyingSensitivity);
                            webcamChromakey.SetSmoothing(app.settings.fChromaKeyingSmoothing);
                        }), DispatcherPriority.Background);
                    });
                }
            }

            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void StopWebcamChromakey()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            if (webcamChromakey != null)
            {
                if (webcamChromakey.Started())
                {
                    webcamChromakey.Stop();
                }
            }

            // Clears the built-in background on every stop, even when the preview was not running.
            defaultChromakeyBackground = null;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void RestartWebcamChromakey()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Does nothing when the preview is not running; otherwise it restarts, so the current
            // settings take effect.
            if (webcamChromakey != null)
            {
                if (webcamChromakey.Started())
                {
                    StopWebcamChromakey();
                    StartWebcamChromakey();
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void CheckWebcamChromakey()
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

            // The preview may run only when the window is active, no recording is running or
            // paused, and the Settings tab shows the webcam page; in every other case it is
            // stopped.
            if (currentState != BBGamesRecorderState.BBGamesRecorderState_Recording &&
                currentState != BBGamesRecorderState.BBGamesRecorderState_Paused &&
                this.IsActive &&
                tabMainSettings.IsSelected && lbTabSettingsWebcam.IsSelected)
            {
                StartWebcamChromakey();
            }
            else
            {
                StopWebcamChromakey();
            }

            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void CheckASIODevice()
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

            // Uses the same rules as CheckWebcamChromakey, but for the audio page and the ASIO
            // level meter.
            if (currentState != BBGamesRecorderState.BBGamesRecorderState_Recording &&
                currentState != BBGamesRecorderState.BBGamesRecorderState_Paused &&
                this.IsActive &&
                tabMainSettings.IsSelected && lbTabSettingsAudio.IsSelected)
            {
                StartASIOMeter();
            }
            else
            {
                StopASIOMeter();
            }

            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");
        }


        /// <summary>
        /// Loads the saved custom background from the path in settings and freezes it, which makes
        /// it read-only and usable from any thread.
        /// </summary>
        private BitmapImage GetChromakeyBackground()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            var bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache; //added in case the user is just back-and-forwarding it
            // OnLoad reads the whole file during EndInit, so the file is not held open afterwards.
            bmp.CacheOption = BitmapCacheOption.OnLoad;
            bmp.UriSource = new Uri(app.settings.GetChromakeyBackground());
            bmp.EndInit();
            bmp.Freeze();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

            return bmp;
        }


        private void btnChromakeyBackground_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            OpenFileDialog openDlg = new OpenFileDialog();
            openDlg.Title = IxdeRix.Properties.Resources.Select_Image_File;
            openDlg.Filter = IxdeRix.Properties.Resources.Image_Dialog_Filter;
            // ShowDialog returns a nullable bool; only an explicit true means a file was picked.
            if (openDlg.ShowDialog() == true)
            {
                bool isValidImage = false;
                try
                {
                    // Building a BitmapImage from the file serves as the validity check; a decode
                    // failure throws and is logged below.
                    BitmapImage img = new BitmapImage(new Uri(openDlg.FileName));
                    isValidImage = true;
                }
                catch (Exception ex)
                {
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed loading image file");
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
                }

                if (isValidImage)
                {
                    // Saves the path, switches the background to the new image at once and
                    // notifies listeners of the change.
                    app.settings.UseChromakeyBackground = true;
                    app.settings.SetChromakeyBackground(openDlg.FileName);
                    webcamChromakey.SetBackground(GetChromakeyBackground());
                    OnChromakeyBackgroundChanged();
                }
                else
                {
                    // The user's answer to this dialog is not used; the file is not picked again.
                    BBDialog.Show(Properties.Resources.Failed_loading_image_file,
                                        Properties.Resources.Custom_Background,
                                        BBMessageBoxButtons.RetryCancel,
                                        BBMessageBoxIcon.Warning);

                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void rbChromakeyNoBackground_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Switches back to the built-in background loaded by StartWebcamChromakey.
            app.settings.UseChromakeyBackground = false;
            webcamChromakey.SetBackground(defaultChromakeyBackground);
            OnChromakeyBackgroundChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void btnChromakeyColor_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Red and blue are checked in order, and any other state, including none checked,
            // falls back to green.
            if (btnChromakeyRed.IsChecked.Value)
            {
                app.settings.ChromakeyColor = Colors.Red;
            }
            else if (btnChromakeyBlue.IsChecked.Value)
            {
                app.settings.ChromakeyColor = Colors.Blue;
            }
            else
            {
                app.settings.ChromakeyColor = Colors.Green;
            }

            // The new color goes to the running preview at once and is then saved.
            webcamChromakey.SetColor(app.settings.ChromakeyColor);
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void rbChromakeyImageBackground_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            //As an UX decision it was decided to force user to pick an image the first time
            if (app.settings.GetChromakeyBackground() == null)
            {
                // With no stored image, the file picker opens first, and the handler is called
                // with null arguments.
                btnChromakeyBackground_Click(null, null);
            }

            // Still no image means the picker was cancelled or the file was invalid, so the
            // selection goes back to no background.
            if (app.settings.GetChromakeyBackground() == null)
            {
                //No image selected -> back to no background
                rbChromakeyNoBackground.IsChecked = true;
            }
            else if (!app.settings.UseChromakeyBackground)
            {
                app.settings.UseChromakeyBackground = true;
                webcamChromakey.SetBackground(GetChromakeyBackground());
                OnChromakeyBackgroundChanged();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void lblAttributions_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Recording is disabled while the modal dialog is open and re-enabled afterwards only
            // if it was enabled before.
            bool wasRecording = recorder.IsRecordingEnabled();
            recorder.DisableRecording();

            AttributionsDialog dlg = new AttributionsDialog();
            dlg.ShowDialog();

            if (wasRecording)
            {
                recorder.EnableRecording();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void popupAccount_Closed(object sender, EventArgs e)
        {
            if (btnAccount != null)
                btnAccount.IsChecked = false;
        }


        private void lblSwitchAccounts_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            if (btnAccount != null)
                btnAccount.IsChecked = false;

            // A non-null login dialog is kept in fbxLoginDlg, and the window then closes in
            // account-switch mode; a null result leaves the window open.
            if ((fbxLoginDlg = app.fbxWeb.Login(forceLogin: true)) != null)
            {
                closeMode = FBXCloseMode.AccountSwitch;
                this.Close();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void rbSoundSrcPCSystem_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Both sound-source buttons write the same flag, with opposite values.
            app.settings.bCaptureAudioDirectlyFromTheGame = false;
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void rbSoundSrcPCGame_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            app.settings.bCaptureAudioDirectlyFromTheGame = true;
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as Slider;
            // Moves the thumb straight to the click point, with 5 pixels of padding on each side.
            // For example, width 210, maximum 100 and a click at x=105 give 100/200*100 = 50; a
            // click at x=2 gives a negative value that is then clamped to 0.
            var val = Math.Round((e.GetPosition(slider).X - 5) / (slider.ActualWidth-10) * slider.Maximum);
            slider.Value = Math.Max(0, Math.Min(val, slider.Maximum));
        }


        private void slider_DragStarted(object sender, RoutedEventArgs e)
        {
            // This flag stops the sensitivity handler from saving on every value change while
            // dragging.
            currentSlider_IsDragging = true;
        }


        private void slider_DragCompleted(object sender, RoutedEventArgs e)
        {
            currentSlider_IsDragging = false;
            // Saves the settings once, when the drag ends.
            OnSettingChanged();
        }


        private void popupAccount_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                (sender as Popup).IsOpen = false;
            }
        }


        private void lblAccountDetails_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (btnAccount != null)
                btnAccount.IsChecked = false;

            // The URL carries the user id and token from common settings as query parameters, with
            // page=account.
            BBUtils.NavigateWeb(app.fbxWeb.ServerUrl + "/tokenlogin?id=" + app.commonSettings.FBXUserId + "&at=" + app.commonSettings.FBXToken + "&page=account");
        }


        private void cbStretchVideo_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // The checkbox value is copied straight into the setting.
            app.settings.bDisablePaddingForFinalImage = cbStretchVideo.IsChecked.Value;
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void cbVideoDisableAsynchronousEvents_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            app.settings.bMSMFEncoderDisableAsynchronousEvents = cbVideoDisableAsynchronousEvents.IsChecked.Value;
            OnSettingChanged();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        private void pnlLowMemory_MouseEnter(object sender, MouseEventArgs e)
        {
            if (popupLowMemory != null)
            {
                // Opens the popup and starts the timer, which closes it again once the mouse
                // leaves the panel.
                popupLowMemory.IsOpen = true;

                LowMemoryUITimer.Start();
            }
        }


        private void LowMemoryUITimer_Tick(object sender, EventArgs e)
        {
            bool popupClose = true;
            if (this.IsActive)
            {
                // The mouse position is measured relative to the panel, so the panel's own area
                // runs from (0,0) to (ActualWidth, ActualHeight).
                Point pos = Mouse.GetPosition(pnlLowMemory);
                // For example, with a 100×40 panel, (50,20) keeps the popup open and (120,10)
                // closes it; an inactive window always closes it.
                if (pos.X >= 0 && pos.Y >= 0 &&
                    pos.X < pnlLowMemory.ActualWidth && pos.Y < pnlLowMemory.ActualHeight)
                {
                    popupClose = false;
                }
            }

            if (popupClose)
            {
                // Closing the popup also stops the timer, so it does not tick again until the next
                // MouseEnter.
                popupLowMemory.IsOpen = false;
                LowMemoryUITimer.Stop();
            }
        }

    }

}
