/*
 * Handles events from the main window's settings panel. Several small handlers copy control values
 * into app.settings, app.commonSettings, app.secureSettings or app.editorSettings and then call
 * OnSettingChanged. For streaming, UpdateStreamingKeys fetches each provider's params on a
 * background task into StreamingPlatforms. UpdateStreamingUI then matches the Twitch, YouTube and
 * custom radio buttons to app.settings.StreamingProvider and passes the chosen RTMP URL and key to
 * recorder.SetStreamingSettings. rbStream_Click is the shared path for selecting or clearing a
 * provider, and the login buttons, labels, enable toggle and custom edits all go through it.
 * UpdateCrashInfo filters recorder states into app.crashStat, and the install-hook methods match a
 * game against an embedded games list and set a flag that DisplayInstallHookError consumes to show
 * a warning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo;
using BBStyle;
using Microsoft.VisualBasic.FileIO;
using System.Text.RegularExpressions;
using IxdeRix.Properties;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http;
using Syncfusion.Windows.Shared;
using static BBGamesRecorderCore.ReplayManager.Tlayouts;
using System.Xml.Serialization;
using System.Windows.Resources;

namespace IxdeRix
{
    partial class MainWindow
    {
        private void cbNvEncSupportPsychoAQ_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            // IsChecked is a nullable bool, so .Value throws InvalidOperationException if it is
            // ever null; the same holds for every IsChecked.Value read below.
            app.settings.VideoNvEncPsychoAQ = cbNvEncSupportPsychoAQ.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        private void cbNvEncSupportLookAhead_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            app.settings.VideoNvEncLookAhead = cbNvEncSupportLookAhead.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The home URL options live in app.commonSettings, unlike the encoder flags above, which
        /// go to app.settings.
        /// </summary>
        private void cbUseCustomHomeUrl_Click(object sender, RoutedEventArgs e)
        {
            app.commonSettings.UseCustomHomeUrl = cbUseCustomHomeUrl.IsChecked.Value;
            OnSettingChanged();
        }

        private void edtCustomHomeUrl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke stores the raw text and raises OnSettingChanged; the text is not
            // trimmed or validated here.
            app.commonSettings.CustomHomeUrl = edtCustomHomeUrl.Text;
            OnSettingChanged();
        }

        private void UpdateCrashInfo()
        {
            // The cast picks the event-args overload, because a bare null would be ambiguous
            // between it and the BBGamesRecorderState? overload. With no event, the decision rests
            // on currentState alone.
            UpdateCrashInfo((BBGamesRecorderStateEventArgs)null);
        }

        /// <summary>
        /// Wraps a bare state in an event whose Error is BB_OK. A null state passes a null event
        /// on, which behaves like the parameterless call.
        /// </summary>
        private void UpdateCrashInfo(BBGamesRecorderState? state)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            BBGamesRecorderStateEventArgs e = null;
            if (state != null)
            {
                e = new BBGamesRecorderStateEventArgs() { State = state.Value, Error = BBGamesRecorderError.BB_OK };
            }
            UpdateCrashInfo(e);
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Decides whether to add a crash statistic. An incoming event counts when its State lies
        /// before FM_CANCELING in enum order. A recording event under Global Capture is never
        /// reported. Otherwise a busy currentState forces a report: not idle, not stopped, and
        /// either not recording or recording under Global Capture. Example: no event, currentState
        /// FM_RECORDING, Global Capture off gives no report; with Global Capture on, it reports
        /// FM_INITIALIZING.
        /// </summary>
        private void UpdateCrashInfo(BBGamesRecorderStateEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            if (e != null)
            {
                //Avoid thread issues
                e = e.Clone() as BBGamesRecorderStateEventArgs;
            }
            // Global Capture counts as on only for gcmOn; any other mode value is treated as off.
            bool bGlobalCapture = app.settings.gcmGlobalCaptureMode == TGlobalCaptureModesCore.gcmOn;
            
            // Relies on enum ordering: states declared before FM_CANCELING are reportable. A null
            // event starts as not reportable.
            bool report = e != null && e.State < BBGamesRecorderState.FM_CANCELING;
            //Avoid overwrite idle state from starting with Global Capture
            if (e != null && e.State == BBGamesRecorderState.FM_RECORDING && bGlobalCapture)
            {
                report = false;
            }
            else if (currentState != BBGamesRecorderState.FM_IDLE &&
                currentState != BBGamesRecorderState.FM_STOPPED &&
                (currentState != BBGamesRecorderState.FM_RECORDING || bGlobalCapture))
            {
                // Reached only when the event is not a Global Capture recording event, so a busy
                // recorder is reported even if the event itself was at or past FM_CANCELING.
                report = true;
            }

            if (report)
            {
                if (e == null)
                {
                    // With no event, a busy recorder is logged as FM_INITIALIZING, which the next
                    // step may relabel.
                    e = new BBGamesRecorderStateEventArgs() { State = BBGamesRecorderState.FM_INITIALIZING, Error = BBGamesRecorderError.BB_OK };
                }

                // Only FM_INITIALIZING is relabelled. The checks run in order, so an open editor
                // wins over the video player, and the player wins over the image viewer.
                if (e.State == BBGamesRecorderState.FM_INITIALIZING)
                {
                    if (videoEditor.IsEditing)
                    {
                        e.State = BBGamesRecorderState.EDITOR_IDLE;
                    }
                    else if (videoPlayer.IsOpened)
                    {
                        e.State = BBGamesRecorderState.PLAYER_IDLE;
                    }
                    else if (imageViewer.IsOpened)
                    {
                        e.State = BBGamesRecorderState.IMAGEVIEWER_IDLE;
                    }
                }

                // AddStat receives the possibly relabelled event.
                app.crashStat.AddStat(e);
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Cancelling the previous token before creating a new one means an older refresh that
        /// finishes later drops its results instead of overwriting newer ones.
        /// </summary>
        private async Task UpdateStreamingKeys()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            // Create a new cancellation token, rewriting the old one.
            if (StreamCancelToken != null)
            {
                StreamCancelToken.Cancel();
            }
            StreamCancelToken = new CancellationTokenSource();
            CancellationToken cancelToken = StreamCancelToken.Token;

            // Results are collected per call and published as a whole. StreamingPlatforms is
            // replaced, not merged, so providers missing from this run drop out of it.
            var curStreams = new Dictionary<string, StreamParams>();

            // Provider calls block, so the loop runs on a thread-pool thread. The await completes
            // once the loop has run and the UI update has been posted, which may be before that
            // update executes.
            await Task.Run(() =>
            {
                foreach (var item in StreamingProviders)
                {
                    // Cancellation is checked between providers; a call already in progress gets
                    // the token and may return early on its own.
                    if (cancelToken.IsCancellationRequested) { break; }

                    //Do not try to reach Youtube until is really implemented in FBX.
                    if (item == "Google" && app.commonSettings.YoutubeStream == null)
                    {
                        continue;
                    }

                    // A provider is queried only if the web service lists it for the user; a null
                    // list skips every provider and publishes an empty dictionary.
                    if (app.fbxWeb.UserDetails.StreamingProviders is not null && app.fbxWeb.UserDetails.StreamingProviders.Contains(item))
                    {
                        // The result is null when the call fails. A null entry still lands in the
                        // dictionary, and the UI methods treat it like a missing provider.
                        curStreams[item] = GetStreamParams(item, out _, cancelToken);
                    }
                }

                // WPF controls must be touched on the dispatcher thread, so the swap is posted
                // there. The token is checked again on that thread because a newer refresh may
                // have started while the post was waiting.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!cancelToken.IsCancellationRequested)
                    {
                        StreamingPlatforms = curStreams;
                        UpdateStreamingUI();
                    }
                }));
            });



            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// res stays null unless StreamProviderCall succeeds; the status comes back through error.
        /// </summary>
        private StreamParams GetStreamParams(string provider, out VideoStreamResult error, CancellationToken? cancelToken = null)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            StreamParams res = null;
            error = StreamProviderCall(provider, StreamProviderMethod.GetStreamingParams, ref res, null, cancelToken);
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
            return res;
        }

        /// <summary>
        /// Calls the provider's social client with the token the web service keeps for it. For
        /// GetStreamingParams p is set only on success; with UpdateBeforeRecord a YouTube call
        /// creates a new broadcast from the saved YouTube stream settings.
        /// </summary>
        private VideoStreamResult StreamProviderCall(string provider, StreamProviderMethod method, ref StreamParams p, StreamProviderCallParams prm, CancellationToken? cancelToken = null)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter provider: {0}, method: {1}", provider, method);
            // The stored token is fetched with the "stream" argument before the cancellation
            // check, so a cancelled refresh can still make this request.
            var token = app.fbxWeb.GetAuthProviderToken(provider, "stream");
            if (token == null || token.Result != FBXWebResult.OK)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, no token: {0}", token?.Result);
                // A ConnectionProblem from the web service is the only failure passed on as its
                // own status; a null token or any other result becomes Error.
                return token != null && token.Result == FBXWebResult.ConnectionProblem ? VideoStreamResult.ConnectionProblem : VideoStreamResult.Error;
            }
            // Cancellation returns Error, the same status as a real failure.
            if (cancelToken.HasValue && cancelToken.Value.IsCancellationRequested)
            {
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, cancelled");
                return VideoStreamResult.Error;
            }

            VideoStreamResult res = VideoStreamResult.Error;
            // The client is disposed when the using block ends; the StreamParams built below keep
            // strings and the AuthToken, not the client.
            using (var client = PrideVex.Social.SocialClient.GetClient(provider))
            {
                // If no client exists for the provider name, res stays Error.
                if (client != null)
                {
                    client.SetAccessToken(token.AuthToken.ClientId, token.AuthToken.UserId, token.AuthToken.AccessToken);
                    if (method == StreamProviderMethod.StopStream)
                    {
                        // Stopping exists only for FacebookClient; any other client makes the cast
                        // null and returns Error. If p is null, a null video id is passed.
                        res = (client as PrideVex.Social.FacebookClient)?.StopStream(p?.VideoId) ?? VideoStreamResult.Error;
                    }
                    else
                    {
                        PrideVex.Social.VideoStreamParams vsp;
                        var ys = app.commonSettings.YoutubeStream;
                        // A new broadcast is created only when the caller sets UpdateBeforeRecord,
                        // the client is a GoogleClient and saved YouTube settings exist; otherwise
                        // the provider's current streaming params are read.
                        if (prm != null && prm.UpdateBeforeRecord && client is PrideVex.Social.GoogleClient google && ys != null)
                        {
                            // The dialog lists Public, Unlisted, Private in that order.
                            var privacy = new[] { PrideVex.Social.GoogleClient.LiveStreamPrivacy.Public, PrideVex.Social.GoogleClient.LiveStreamPrivacy.Unlisted, PrideVex.Social.GoogleClient.LiveStreamPrivacy.Private };
                            // ys.Privacy indexes the array, so it must be 0, 1 or 2. For example,
                            // 1 maps to Unlisted, while 3 throws IndexOutOfRangeException.
                            res = google.CreateNewStream(ys.Title, ys.Description, ys.Tags, privacy[ys.Privacy], out vsp);
                        }
                        else
                        {
                            res = client.GetStreamingParams(out vsp);
                        }
                        // A failed call or null vsp leaves p untouched, so the caller's previous
                        // value survives through the ref parameter.
                        if (res == VideoStreamResult.Success && vsp != null)
                        {
                            // vsp.URL becomes RTMPUrl and vsp.Key becomes StreamKey. The AuthToken
                            // is kept so the UI can show its Username.
                            p = new StreamParams() { VideoId = vsp.VideoId, RTMPUrl = vsp.URL, StreamKey = vsp.Key, AuthToken = token.AuthToken };
                        }
                    }
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// A provider counts as usable when its entry exists and has a non-null RTMPUrl. The result
        /// is cached in streamTwitchEnabled, which UpdateStreamingUI and the permission handler
        /// read after this call.
        /// </summary>
        private void UpdateTwitchStreamingUI()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            var twitchStream = StreamingPlatforms.ContainsKey("Twitch") ? StreamingPlatforms["Twitch"] : null;
            streamTwitchEnabled = twitchStream != null && twitchStream.RTMPUrl != null;
            rbStreamTwitch.IsEnabled = streamTwitchEnabled;

            if (streamTwitchEnabled)
            {
                // Relies on AuthToken being set together with RTMPUrl, as StreamProviderCall does.
                lblStreamTwitchState.Text = twitchStream.AuthToken.Username;
                btnStreamTwitchPermission.Content = Properties.Resources.CHANGE_ACCOUNT_U;
            }
            else
            {
                // An unusable provider is also unchecked, so the selection cannot point at missing
                // params.
                rbStreamTwitch.IsChecked = false;
                lblStreamTwitchState.Text = Properties.Resources.Not_logged_in;
                btnStreamTwitchPermission.Content = Properties.Resources.LOGIN_U;
            }
            btnStreamTwitchPermission.Visibility = Visibility.Visible;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Same checks as the Twitch method, but under the "Google" key, with an extra settings
        /// button.
        /// </summary>
        private void UpdateYouTubeStreamingUI()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            var youTubeStream = StreamingPlatforms.ContainsKey("Google") ? StreamingPlatforms["Google"] : null;
            streamYouTubeEnabled = youTubeStream != null && youTubeStream.RTMPUrl != null;
            rbStreamYouTube.IsEnabled = streamYouTubeEnabled;

            if (streamYouTubeEnabled)
            {
                lblStreamYouTubeState.Text = youTubeStream.AuthToken.Username;
                btnStreamYouTubePermission.Content = Properties.Resources.CHANGE_ACCOUNT_U;
                // On a usable login with no saved YouTube settings, the settings dialog opens at
                // once. The handler receives null sender and args and ignores both.
                if (app.commonSettings.YoutubeStream == null)
                {
                    btnStreamYouTubeSettings_Click(null, null);
                }
                btnStreamYouTubeSettings.IsEnabled = true;
            }
            else
            {
                rbStreamYouTube.IsChecked = false;
                lblStreamYouTubeState.Text = Properties.Resources.Not_logged_in;
                btnStreamYouTubePermission.Content = Properties.Resources.LOGIN_U;
                btnStreamYouTubeSettings.IsEnabled = false;
            }
            btnStreamYouTubePermission.Visibility = Visibility.Visible;
            btnStreamYouTubeSettings.Visibility = Visibility.Visible;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Custom streaming needs both a server URL and a key that are not blank; text made only of
        /// whitespace counts as blank.
        /// </summary>
        private bool GetStreamCustomEnabled()
        {
            return !string.IsNullOrWhiteSpace(app.settings.StreamingCustomServerUrl) && !string.IsNullOrWhiteSpace(app.secureSettings.StreamingCustomKey);
        }

        /// <summary>
        /// Get current selected streaming, returning both auth token response and stream key.
        /// </summary>
        /// <returns></returns>
        private StreamParams GetCurrentStreamParams()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            StreamParams res = null;
            // Buttons are tested in the order Twitch, YouTube, custom, and the first checked one
            // wins. If none is checked, or the checked provider's entry is absent or null, the
            // result is null.
            if (rbStreamTwitch.IsChecked.Value)
            {
                res = StreamingPlatforms.ContainsKey("Twitch") ? StreamingPlatforms["Twitch"] : null;
            }
            else if (rbStreamYouTube.IsChecked.Value)
            {
                res = StreamingPlatforms.ContainsKey("Google") ? StreamingPlatforms["Google"] : null;
            }
            else if (rbStreamCustom.IsChecked.Value)
            {
                // Custom params are built from settings on each call, with an empty VideoId and no
                // AuthToken.
                res = new StreamParams()
                {
                    VideoId = "",
                    RTMPUrl = app.settings.StreamingCustomServerUrl,
                    StreamKey = app.secureSettings.StreamingCustomKey
                };
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
            return res;
        }

        /// <summary>
        /// Must run after any change to StreamingPlatforms. It recomputes the enabled flags,
        /// restores the radio selection from the saved provider key, and switches streaming off
        /// when no usable selection remains. Example: the saved provider is "Google" but YouTube
        /// has no RTMPUrl, so no radio is checked, streamParams is null, and the recorder is told
        /// to stop streaming.
        /// </summary>
        private void UpdateStreamingUI()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            UpdateTwitchStreamingUI();
            UpdateYouTubeStreamingUI();
            var streamCustomEnabled = GetStreamCustomEnabled();
            rbStreamCustom.IsEnabled = streamCustomEnabled;

            // The per-provider methods above must run first, because they set the
            // streamTwitchEnabled and streamYouTubeEnabled values read here.
            rbStreamTwitch.IsChecked = streamTwitchEnabled && app.settings.StreamingProvider == "Twitch";
            rbStreamYouTube.IsChecked = streamYouTubeEnabled && app.settings.StreamingProvider == "Google";
            rbStreamCustom.IsChecked = streamCustomEnabled && app.settings.StreamingProvider == "Custom";

            var streamParams = GetCurrentStreamParams();

            if (streamParams == null)
            {
                // A stored enabled flag cannot outlive a usable selection.
                app.settings.StreamingEnabled = false;
            }
            btnStreamEnable.IsChecked = app.settings.StreamingEnabled;
            if (streamParams != null)
            {
                // The label uses display names such as "Youtube" or "Server", not the storage
                // keys.
                StreamEnableLabel = string.Format(Properties.Resources.Stream_to_p, GetSelectedStreamLabel());
            }
            else
            {
                StreamEnableLabel = Properties.Resources.Activate_streaming;
            }

            //Only send RTMP params if at least one streaming option is available
            if (app.settings.StreamingEnabled && streamParams != null)
            {
                // The recorder gets the URL and key only when streaming is on and a selection
                // exists; otherwise it is told to disable, with null values.
                recorder.SetStreamingSettings(true, streamParams.RTMPUrl, streamParams.StreamKey, GetSelectedStreamLabel(), false);
            }
            else
            {
                recorder.SetStreamingSettings(false, null, null, null, false);
            }
            // Forces the RTMP streamer protocol. OnSettingChanged runs only when the stored value
            // differs, so repeated refreshes do not report a change.
            if (app.settings.spRTMPStreamerProtocol != TBBStreamerProtocolCore.spcRTMPStreamer)
            {
                app.settings.spRTMPStreamerProtocol = TBBStreamerProtocolCore.spcRTMPStreamer;
                OnSettingChanged();
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Maps a radio button to the key used in StreamingPlatforms and StreamingProvider. Any
        /// other sender, including null, gives an empty string.
        /// </summary>
        private string GetBtnStreamName(object sender)
        {
            if (sender == rbStreamTwitch)
            {
                return "Twitch";
            }
            else if (sender == rbStreamYouTube)
            {
                return "Google";
            }
            else if (sender == rbStreamCustom)
            {
                return "Custom";
            }
            return "";
        }

        /// <summary>
        /// Returns display names, which differ from the storage keys: "Google" shows as "Youtube"
        /// and the custom button as "Server". Comparing with == true treats an unset IsChecked as
        /// unchecked.
        /// </summary>
        private string GetSelectedStreamLabel()
        {
            if (rbStreamTwitch.IsChecked == true)
            {
                return "Twitch";
            }
            else if (rbStreamYouTube.IsChecked == true)
            {
                return "Youtube";
            }
            else if (rbStreamCustom.IsChecked == true)
            {
                return "Server";
            }
            return "";
        }

        /// <summary>
        /// Unlike GetCurrentStreamParams, each later check overwrites the earlier ones, so with
        /// several checked the custom button wins over YouTube and YouTube over Twitch.
        /// </summary>
        private RadioButton GetSelectedStreamItem()
        {
            RadioButton res = null;
            if (rbStreamTwitch.IsChecked == true)
            {
                res = rbStreamTwitch;
            }
            if (rbStreamYouTube.IsChecked == true)
            {
                res = rbStreamYouTube;
            }
            if (rbStreamCustom.IsChecked == true)
            {
                res = rbStreamCustom;
            }
            return res;
        }

        /// <summary>
        /// Maps a clicked label to its radio button by reference; any other sender gives null.
        /// </summary>
        private RadioButton GetSelectedStreamItemFromLabel(object lbl)
        {
            RadioButton res = null;
            if (lbl == lblStreamTwitch)
            {
                res = rbStreamTwitch;
            }
            if (lbl == lblStreamYouTube)
            {
                res = rbStreamYouTube;
            }
            if (lbl == lblStreamCustom)
            {
                res = rbStreamCustom;
            }
            return res;
        }

        /// <summary>
        /// A RadioButton sender sets up the recorder for that provider and saves its key as
        /// StreamingProvider. A null or non-RadioButton sender disables streaming in the recorder
        /// and leaves StreamingProvider unchanged.
        /// </summary>
        private void rbStream_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            var btnName = GetBtnStreamName(sender);
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Name: " + btnName);
            // The custom branch below does not use streamParams; it reads the URL and key from
            // settings.
            var streamParams = sender != null && !string.IsNullOrEmpty(btnName) && StreamingPlatforms.ContainsKey(btnName) ? StreamingPlatforms[btnName] : null;
            // GetSelectedStreamLabel reads IsChecked, so callers check the button first, as the
            // label and permission handlers do before calling in.
            if (sender is RadioButton)
            {
                if (sender == rbStreamCustom)
                {
                    // Passes true without calling GetStreamCustomEnabled; the text-change handlers
                    // keep rbStreamCustom disabled while the URL or key is blank.
                    recorder.SetStreamingSettings(true, app.settings.StreamingCustomServerUrl, app.secureSettings.StreamingCustomKey, GetSelectedStreamLabel(), false);
                }
                else
                {
                    // A provider with no params is sent as disabled, with a null URL and key.
                    recorder.SetStreamingSettings(streamParams != null, streamParams?.RTMPUrl, streamParams?.StreamKey, GetSelectedStreamLabel(), false);
                }

                app.settings.StreamingProvider = btnName;
                StreamEnableLabel = string.Format(Properties.Resources.Stream_to_p, GetSelectedStreamLabel());
            }
            else
            {
                recorder.SetStreamingSettings(false, null, null, null, false);
                StreamEnableLabel = Properties.Resources.Activate_streaming;
            }
            // Both branches refresh the web UI and report a settings change.
            SetUIToWebBrowser();
            OnSettingChanged();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Lets a click on a label select its radio. A disabled or already checked button is left
        /// alone. Setting IsChecked in code does not raise Click, so rbStream_Click is called
        /// directly.
        /// </summary>
        private void lblStream_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            RadioButton rb = GetSelectedStreamItemFromLabel(sender);
            if (rb != null && rb.IsEnabled)
            {
                if (rb.IsChecked != true)
                {
                    rb.IsChecked = true;
                    rbStream_Click(rb, null);
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Turning streaming on replays the current radio selection through rbStream_Click, and
        /// turning it off passes null. If it is on but no radio is checked, the selection is null,
        /// so the recorder is disabled while StreamingEnabled stays true.
        /// </summary>
        private void btnStreamEnable_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            app.settings.StreamingEnabled = btnStreamEnable.IsChecked.Value;
            object selItem = null;
            if (app.settings.StreamingEnabled)
            {
                //Recover last checked radio button when enabled
                selItem = GetSelectedStreamItem();
            }

            rbStream_Click(selItem, null);
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Statuses not listed here, such as Success or ConnectionProblem, show no dialog.
        /// </summary>
        private void ShowVideoStreamError(VideoStreamResult res)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), $"Enter error: {res}");
            switch (res)
            {
                case VideoStreamResult.Error:
                    BBDialog.Show(Properties.Resources.An_error_has_occurred, Properties.Resources.Streaming, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    break;
                case VideoStreamResult.DirectFailed:
                    BBDialog.Show(Properties.Resources.Failed_to_connect, Properties.Resources.Streaming, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    break;
                case VideoStreamResult.NoDefaultStream:
                    BBDialog.Show(Properties.Resources.No_default_stream_found, Properties.Resources.Streaming, BBMessageBoxButtons.OK, BBMessageBoxIcon.Warning);
                    break;
                case VideoStreamResult.SetupFailed:
                    BBDialog.Show(Properties.Resources.FBX_could_not_setup_streaming, Properties.Resources.Attention, BBMessageBoxButtons.OK, BBMessageBoxIcon.Warning);
                    break;
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Get streaming key using a OAuth method.
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        private StreamParams GetStreamingAuthToken(string provider)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            StreamParams res = null;
            var apiRes = VideoStreamResult.Error;

            if (res == null || res.RTMPUrl == null)
            {
                if (apiRes == VideoStreamResult.NoDefaultStream || apiRes == VideoStreamResult.DirectFailed)
                {
                    ShowVideoStreamError(apiRes);
                }
                else if (app.fbxWeb.RequestAuthProviderPermissions(provider, "stream", true))
                {
                    // Cancel is hidden, so the user waits until the fetch returns.
                    var options = new BBProgressDialogOptions()
                    {
                        Caption = Properties.Resources.Streaming,
                        Text = Properties.Resources.Connecting_to_FBX_server_please_wait_d,
                        ShowLoader = true,
                        HideCancel = true
                    };
                    // The lambda assigns res and apiRes through closure capture, and the status
                    // check below reads those captured variables.
                    BBProgressDialog.Create(options).ShowWithAsyncTask(() =>
                    {
                        res = GetStreamParams(provider, out apiRes);
                        return true;
                    });
                    // Any non-success status goes to ShowVideoStreamError, which shows nothing for
                    // ConnectionProblem.
                    if (apiRes != VideoStreamResult.Success)
                    {
                        ShowVideoStreamError(apiRes);
                    }
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
            return res;
        }

        /// <summary>
        /// Logs in to Twitch or switches the account. An unusable provider has its entry removed
        /// first, so a failed login leaves it absent. A usable provider keeps its old entry if the
        /// new request returns null.
        /// </summary>
        private void btnStreamTwitchPermission_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            var old = rbStreamTwitch.IsChecked.Value;
            // If not enabled, remove current values to reget them
            if (!streamTwitchEnabled)
            {
                StreamingPlatforms.Remove("Twitch");
            }
            var res = GetStreamingAuthToken("Twitch");
            if (res != null)
            {
                StreamingPlatforms["Twitch"] = res;
            }
            // Refreshes streamTwitchEnabled, which the next check reads.
            UpdateTwitchStreamingUI();
            if (res != null && streamTwitchEnabled)
            {
                rbStreamTwitch.IsChecked = true;
            }
            // If the button is checked, the selection is applied again; if it was checked before
            // but not now, streaming is disabled through the null path. Example: Twitch was
            // selected and the login fails, so the UI update unchecks it, old is true, and
            // rbStream_Click(null, null) disables the recorder.
            if (rbStreamTwitch.IsChecked.Value)
            {
                rbStream_Click(rbStreamTwitch, null);
            }
            else if (old)
            {
                rbStream_Click(null, null);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Same flow as the Twitch handler under the "Google" key; the UI update may also open the
        /// YouTube settings dialog when none are saved.
        /// </summary>
        private void btnStreamYouTubePermission_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            bool old = rbStreamYouTube.IsChecked.Value;
            // If not enabled, remove current values to reget them
            if (!streamYouTubeEnabled)
            {
                StreamingPlatforms.Remove("Google");
            }
            var res = GetStreamingAuthToken("Google");
            if (res != null)
            {
                StreamingPlatforms["Google"] = res;
            }
            UpdateYouTubeStreamingUI();
            if (res != null && streamYouTubeEnabled)
            {
                rbStreamYouTube.IsChecked = true;
            }

            if (rbStreamYouTube.IsChecked.Value)
            {
                rbStream_Click(rbStreamYouTube, null);
            }
            else if (old)
            {
                rbStream_Click(null, null);
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Also called with null arguments from UpdateYouTubeStreamingUI.
        /// </summary>
        private void btnStreamYouTubeSettings_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            YoutubeStreamDialog.Show();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Each edit saves the URL and re-evaluates custom streaming. The recorder changes only
        /// while streaming is on and custom is selected. A complete URL and key are sent again; a
        /// blank one unchecks custom and disables streaming through rbStream_Click(null, null).
        /// </summary>
        private void edtStreamCustomServer_TextChanged(object sender, TextChangedEventArgs e)
        {
            app.settings.StreamingCustomServerUrl = edtStreamCustomServer.Text;
            var streamCustomEnabled = GetStreamCustomEnabled();
            rbStreamCustom.IsEnabled = streamCustomEnabled;
            if (btnStreamEnable.IsChecked.Value)
            {
                if (rbStreamCustom.IsChecked.Value)
                {
                    if (streamCustomEnabled)
                    {
                        recorder.SetStreamingSettings(true, app.settings.StreamingCustomServerUrl, app.secureSettings.StreamingCustomKey, GetSelectedStreamLabel(), false);
                    }
                    else
                    {
                        rbStreamCustom.IsChecked = false;
                        rbStream_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the server handler, but the key is stored in app.secureSettings rather than
        /// app.settings.
        /// </summary>
        private void edtStreamCustomKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            app.secureSettings.StreamingCustomKey = edtStreamCustomKey.Text;
            var streamCustomEnabled = GetStreamCustomEnabled();
            rbStreamCustom.IsEnabled = streamCustomEnabled;
            if (btnStreamEnable.IsChecked.Value)
            {
                if (rbStreamCustom.IsChecked.Value)
                {
                    if (streamCustomEnabled)
                    {
                        recorder.SetStreamingSettings(true, app.settings.StreamingCustomServerUrl, app.secureSettings.StreamingCustomKey, GetSelectedStreamLabel(), false);
                    }
                    else
                    {
                        rbStreamCustom.IsChecked = false;
                        rbStream_Click(null, null);
                    }
                }
            }
        }

        private void lblStreamToFacebooLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Navigates to a support page built from BBConst.FBXPrimeWebUrl.
            BBUtils.NavigateWeb(BBConst.FBXPrimeWebUrl + "/support/streaming/streaming-to-facebook/");
        }

        private void cbxEditAutoSave_Click(object sender, RoutedEventArgs e)
        {
            // Auto-save belongs to app.editorSettings.
            app.editorSettings.EditAutoSave = cbxEditAutoSave.IsChecked.Value;
            OnSettingChanged();
        }

        /// <summary>
        /// Deserializes the GamesList.xml application resource into gamesList. On failure gamesList
        /// keeps its previous value, and GetInstallHookGameInfo accepts a null list.
        /// </summary>
        private void LoadGameList()
        {
            try
            {
                //Pack URI format https://msdn.microsoft.com/en-us/library/aa970069%28v=vs.110%29.aspx
                Uri resourceUri = new Uri("/GamesList.xml", UriKind.Relative);
                //Extract resource from uri
                StreamResourceInfo streamInfo = Application.GetResourceStream(resourceUri);

                //Create XML serializer from object deserialization
                System.Xml.Serialization.XmlSerializer serializer =  new System.Xml.Serialization.XmlSerializer(typeof(BBGamesList));
                //deserialize object from file stream
                gamesList = (serializer.Deserialize(streamInfo.Stream) as BBGamesList);
            } 
            catch (Exception ex)
            {
                // Exceptions, such as a failed resource lookup or a deserialization error, are
                // logged and not rethrown.
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Consumes the flag set by OnInstallHookError and shows at most one warning dialog at a
        /// time, guarded by InstallHookErrorWarningActive.
        /// </summary>
        private void DisplayInstallHookError()
        {
            if (!InstallHookErrorWarningNeededOnActivate)
                return;
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            // The flag is cleared before the active check, so a request that arrives while a
            // dialog is showing is dropped, not deferred.
            InstallHookErrorWarningNeededOnActivate = false;

            if (InstallHookErrorWarningActive)
            {
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, already showing");
                return;
            }
            InstallHookErrorWarningActive = true;
            BBDialogOptions options = new BBDialogOptions()
            {
                Caption = Title,
                Text = Properties.Resources.FBX_didnt_record,
                Icon = BBMessageBoxIcon.Warning,
                Buttons = BBMessageBoxButtons.YesNo,
                ButtonNames = new string[] { Properties.Resources.GO_TO_SETTINGS_U, Properties.Resources.CLOSE_U },
                DontShowAgainVisible = true
            };
            BBDialog dlg = BBDialog.Create(options);
            dlg.ShowDialog();
            
            // Don't-show-again turns the warning off in commonSettings, and OnInstallHookError
            // checks that setting before raising the flag.
            if (dlg.IsDontShowAgainSet)
            {
                app.commonSettings.InstallHookErrorWarning = false;
            }

            if (dlg.ModalResult == BBDialogResult.Yes)
            {
                // Settings open only while the recorder is initializing or recording; in other
                // states Yes just closes the dialog.
                if (currentState == BBGamesRecorderState.FM_INITIALIZING || currentState == BBGamesRecorderState.FM_RECORDING)
                {
                    // Open settings to recording tab
                    if (btnSettings != null)
                    {
                        btnSettings.IsChecked = true;
                    }
                    tabMainSettings.IsSelected = true;
                    lbTabSettingsRecording.IsSelected = true;
                }
            }
            // The usage stat is counted for each dialog shown, whichever button was pressed.
            app.fbxWeb.AddUsageStat(UsageStatAction.UsageStatsInstallHookError, "", 1);
            InstallHookErrorWarningActive = false;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns the first game in list order whose exe names contain the running exe, compared
        /// case-insensitively. If the game has name patterns, one of them must also match the game
        /// name as a case-insensitive regex. Example: exe listed and pattern "^b" with game name
        /// "B2" matches; with game name "c" the search moves on. An invalid pattern throws from the
        /// Regex constructor and is not caught here.
        /// </summary>
        private BBGameInfo GetInstallHookGameInfo(BBGamesRecorderStateDetails stateDetails)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            BBGameInfo foundGame = null;
            if (gamesList != null && gamesList.Games != null)
            {
                foreach (BBGameInfo game in gamesList.Games)
                {
                    //Check if exe names are available
                    if (game.ExeNames != null)
                    {
                        //Check if the game exe name matches with any of the exe file names in xml data
                        if (game.ExeNames.Any(x => string.Compare(x, stateDetails.GameExeName, true) == 0))
                        {
                            //Check if there are any Game Name REGEX patterns
                            if (game.GameNamePatterns != null && game.GameNamePatterns.Count() > 0)
                            {
                                //Check if game name pattern matches with running game
                                foreach (string gameNamePattern in game.GameNamePatterns)
                                {
                                    //Create REGEX with name pattern of game on XML data
                                    Regex expression = new Regex(gameNamePattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                    // IsMatch throws on a null input, so GameName must be non-null
                                    // here.
                                    if (expression.IsMatch(stateDetails.GameName) == true)
                                    {
                                        foundGame = game;
                                        // This break only leaves the pattern loop; the check below
                                        // ends the game loop.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                //No name pattern, game identified with exe name match
                                foundGame = game;
                            }
                        }
                    }
                    //Check if game is already found
                    if (foundGame != null)
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Found game {0}", foundGame.Name);
                        break;
                    }
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
            return foundGame;

        }

        /// <summary>
        /// Only records the request; DisplayInstallHookError shows the dialog later. Nothing is
        /// recorded when the warning is off, a dialog is already up, or the game is not listed,
        /// unless UseTestInstallHookErrorDlg forces it. In that case InstallHookErrorGameInfo may
        /// be null.
        /// </summary>
        private void OnInstallHookError(BBGamesRecorderStateDetails stateDetails)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            if (stateDetails != null && app.commonSettings.InstallHookErrorWarning && !InstallHookErrorWarningActive)
            {
                BBGameInfo foundGame = GetInstallHookGameInfo(stateDetails);
                if (foundGame != null || app.hiddenSettings.UseTestInstallHookErrorDlg)
                {
                    InstallHookErrorWarningNeededOnActivate = true;
                    InstallHookErrorGameInfo = foundGame;
                }
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

    }
}
