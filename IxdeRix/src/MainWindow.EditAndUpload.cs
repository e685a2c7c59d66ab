/*
 * Runs the edit and upload side of the recordings tab. It also holds a few handlers for settings,
 * the custom background, the tray icon and window state. An upload turns recording off, gets an
 * auth token for the chosen provider through app.fbxWeb, and shows the upload dialog until the
 * user cancels or one upload attempt runs; for Twitch an oversized video is first exported to a
 * temporary file. Editing hides the list/player grid and shows the editor grid; VideoEditStart and
 * VideoEditFinish bracket each session, and the editor's events, routed through
 * videoEditor_VideoEditorAction, keep recordsList.files matched to what the editor saves, adds or
 * renames. Recording stays off while the editor is shown, and usage, movie and edit stats are sent
 * along the way.
 */
using BBAudioCore;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo;
using IxdeRix.Properties;
using Syncfusion.Windows.Shared;
using FBXPlayerCore;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using static PrideVex.BBUtils;

namespace IxdeRix
{
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        #region Methods imported from WindowDragDrop class

        /// <summary>
        /// Needs either recInfo or path; when path is empty the recording's rendered output is
        /// uploaded instead. Recording is turned off for the whole call and turned back on in
        /// finally only if it was on at entry.
        /// </summary>
        private void UploadVideoExternal(UploadVideoProvider provider, BBRecordingInfo recInfo, string path)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // With neither a recording nor a file path there is nothing to upload.
            if (recInfo == null && string.IsNullOrEmpty(path))
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit recInfo == null && string.IsNullOrEmpty(path)");
                return;
            }

            // Read before DisableRecording so that finally restores the state found at entry
            // instead of forcing recording on.
            bool recordingEnabled = recorder.IsRecordingEnabled();
            try
            {
                // Stops whichever player is showing video: the editor's own player while editing,
                // otherwise the list player.
                if (videoEditor.IsEditing)
                    videoEditor.VideoPlayer.Stop();
                else
                    videoPlayer.Stop();

                recorder.DisableRecording();

                var providerName = GetProviderName(provider);

                // Counts the attempt before any authorisation; a provider not listed here adds no
                // stat.
                switch (provider)
                {
                    case UploadVideoProvider.YouTube:
                        app.fbxWeb.AddUsageStat(UsageStatAction.YouTubeUpload, "", 1);
                        break;

                    case UploadVideoProvider.Facebook:
                        app.fbxWeb.AddUsageStat(UsageStatAction.FacebookUpload, "", 1);
                        break;

                    case UploadVideoProvider.Twitch:
                        app.fbxWeb.AddUsageStat(UsageStatAction.TwitchUpload, "", 1);
                        break;
                }

                // The dialog has no cancel button; apRes is assigned inside the task lambda and
                // read after ShowWithAsyncTask returns.
                BBProgressDialog dlg = BBProgressDialog.Create(new BBProgressDialogOptions { Caption = Properties.Resources.Upload, Text = Properties.Resources.Connecting_to_FBX_server_please_wait_d, ShowLoader = true, HideCancel = true });

                GetAuthProviderTokenResult apRes = null;

                dlg.ShowWithAsyncTask(() =>
                {
                    apRes = app.fbxWeb.GetAuthProviderToken(providerName, "upload_video");
                    return true;
                });

                // A connection problem shows an error and ends the upload. Any other failure,
                // including a null result, asks the user to grant upload permission and fetches
                // the token once more only if that request returns true.
                if (apRes == null || apRes.Result != FBXWebResult.OK)
                {
                    if (apRes != null && apRes.Result == FBXWebResult.ConnectionProblem)
                    {
                        BBDialog.Show(Properties.Resources.Failed_to_connect, Properties.Resources.Upload, BBMessageBoxButtons.Ok, BBMessageBoxIcon.Error);
                    }
                    else
                    {
                        // Passes false here, while the change-account path below passes true; that
                        // flag is the only difference between the two permission requests.
                        if (app.fbxWeb.RequestAuthProviderPermissions(providerName, "upload_video", false))
                            apRes = app.fbxWeb.GetAuthProviderToken(providerName, "upload_video");
                    }
                }

                if (apRes != null && apRes.Result == FBXWebResult.OK)
                {
                    // Repeats only after ChangeAccount: a new token is fetched and the dialog is
                    // shown again with that account's picture, name and email. If the new token is
                    // not OK the loop ends, Cancel breaks out, and any other result makes one
                    // upload attempt and then breaks.
                    while (apRes != null && apRes.Result == FBXWebResult.OK)
                    {
                        var dlgRes = UploadVideo.ShowDialog(provider, 
                            apRes.AuthToken.PictureUrl, apRes.AuthToken.Username, apRes.AuthToken.Email,
                            out string nTitle, out string nDescription, out VideoPrivacy nPrivacy);

                        if (dlgRes == UploadVideoResult.ChangeAccount)
                        {
                            app.fbxWeb.RequestAuthProviderPermissions(providerName, "upload_video", true);
                            apRes = app.fbxWeb.GetAuthProviderToken(providerName, "upload_video");
                        }
                        else
                        if (dlgRes == UploadVideoResult.Cancel)
                            break;
                        else
                        {                            
                            // Default for whether the upload counts as watermarked; ExportMP4 or
                            // UpdateOutVideoForRecording overwrite it through their out parameter
                            // whenever they run.
                            bool watermarkPromoEnabled = VideoEditorCore.AddWatermark && VideoEditorCore.AddWatermarkBeforeV3Mode == false;
                            // render false means there is nothing to upload; deleteTempInFile
                            // marks path as a temporary export that must be removed afterwards.
                            bool render = true;
                            bool deleteTempInFile = false;

                            // Only Twitch gets the size check: a width above 1920, a height above
                            // 1080 or an FPS above 60 forces an export to a temporary MP4.
                            if (provider == UploadVideoProvider.Twitch)
                            {
                                // disposeEditor reports that the returned editor was created for
                                // this check, so this method must close and dispose it.
                                var textEdCore = GetCurrentOrNewEditor(recInfo, out bool disposeEditor);

                                if (textEdCore != null)
                                {
                                    if (textEdCore.VideoWidth > 1920 || textEdCore.VideoHeight > 1080 || textEdCore.VideoFPS > 60)
                                    {
                                        deleteTempInFile = true;

                                        // export resolution 
                                        path = PrideVex.BBUtils.GetTempFile("fbxupload.mp4");

                                        // select export me settings
                                        VideoEditorExportMP4Options exportSettings = new VideoEditorExportMP4Options();

                                        // Clamps the frame rate, so 120 becomes 60 and 30 stays
                                        // 30.
                                        exportSettings.FPS = Math.Min(textEdCore.VideoFPS, 60);

                                        // change width and height
                                        double dRatio = (double)textEdCore.VideoWidth / (double)textEdCore.VideoHeight;
                                        // Fits the frame inside 1920x1080 while keeping its aspect
                                        // ratio. For 3840x1080 the ratio is 3.556 and 1920/3.556 =
                                        // 540 ≤ 1080, giving 1920x540. For 2560x1600 the ratio is
                                        // 1.6 and 1920/1.6 = 1200 > 1080, so the height branch
                                        // gives 1728x1080. When only the FPS is over the limit,
                                        // neither branch runs and Width and Height keep their
                                        // option defaults.
                                        if (textEdCore.VideoWidth > 1920 &&
                                            (1920.0 / dRatio <= 1080))
                                        {
                                            exportSettings.Width = 1920;
                                            // The cast to uint truncates, so fractional pixels are
                                            // dropped rather than rounded.
                                            exportSettings.Height = (uint)(exportSettings.Width / dRatio);
                                        }
                                        else if (textEdCore.VideoHeight > 1080)
                                        {
                                            exportSettings.Height = 1080;
                                            exportSettings.Width = (uint)(exportSettings.Height * dRatio);
                                        }

                                        // Uploading goes ahead only if the export reports OK; the
                                        // watermark flag then comes from the export.
                                        render = ExportMP4(textEdCore, path, exportSettings, out watermarkPromoEnabled) == CommandResult.OK;
                                    }

                                    // Only an editor created by GetCurrentOrNewEditor for this
                                    // check is closed and disposed; the user's open editor is left
                                    // alone.
                                    if (disposeEditor)
                                    {
                                        textEdCore.CloseVideo();
                                        textEdCore.Dispose();
                                    }
                                }
                            }

                            // Runs only when no file was given or exported. Because the entry
                            // check rejects a null recInfo with an empty path, recInfo is non-null
                            // here. A path supplied by the caller is uploaded as it is, with no
                            // rendering.
                            if (render && !deleteTempInFile && string.IsNullOrEmpty(path))
                            {
                                render = UpdateOutVideoForRecording(recInfo, out watermarkPromoEnabled) == CommandResult.OK;
                                path = recInfo.Path;
                            }

                            // The YouTube upload is marked as ongoing in the crash info; the call
                            // without arguments after the upload resets it whether or not the
                            // upload succeeded.
                            if (provider == UploadVideoProvider.YouTube)
                                UpdateCrashInfo(BBGamesRecorderState.YouTubeUploadOngoing);

                            // Success stats are sent only when a file was rendered and
                            // UploadVideoInternal returns true; the watermark stat is sent in
                            // addition, not instead.
                            if (render && UploadVideoInternal(provider, recInfo, path, apRes.AuthToken,
                                    nTitle, nDescription, nPrivacy)) 
                            {
                                switch (provider)
                                {
                                    case UploadVideoProvider.YouTube:
                                        app.fbxWeb.AddUsageStat(UsageStatAction.YouTubeUploadSuccess, "", 1);
                                        if (watermarkPromoEnabled)
                                           app.fbxWeb.AddUsageStat(UsageStatAction.YouTubeUploadSuccessWithWatermark, "", 1);
                                        break;

                                    case UploadVideoProvider.Facebook:
                                        app.fbxWeb.AddUsageStat(UsageStatAction.FacebookUploadSuccess, "", 1);
                                        if (watermarkPromoEnabled)
                                            app.fbxWeb.AddUsageStat(UsageStatAction.FacebookUploadSuccessWithWatermark, "", 1);
                                        break;

                                    case UploadVideoProvider.Twitch:
                                        app.fbxWeb.AddUsageStat(UsageStatAction.TwitchUploadSuccess, "", 1);
                                        if (watermarkPromoEnabled)
                                            app.fbxWeb.AddUsageStat(UsageStatAction.TwitchUploadSuccessWithWatermark, "", 1);
                                        break;
                                }
                            }

                            if (provider == UploadVideoProvider.YouTube)
                                UpdateCrashInfo();

                            // Only the Twitch export sets deleteTempInFile, and by then path
                            // points at that temporary file, so a file passed in by the caller is
                            // never deleted.
                            if (deleteTempInFile && File.Exists(path))
                                File.Delete(path);

                            // Leaves the loop after a single attempt, whether the upload succeeded
                            // or failed.
                            break;
                        }
                    }
                }
                else
                    BBLog.Warning(MethodBase.GetCurrentMethod(), "No access_token");


            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; finally still restores recording.
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            finally
            {
                if (recordingEnabled)
                    recorder.EnableRecording();
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Opens recInfo in the editor and swaps the grids. Recording is turned off before the
        /// checks, so the early returns leave it off.
        /// </summary>
        private void VideoEditStart(BBRecordingInfo recInfo)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            recorder.DisableRecording();

            if (recInfo == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit recInfo = null");
                return;
            }

            // A negative duration marks a screenshot, which the editor cannot open.
            if (recInfo.Duration < 0)
            {
                BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit can't edit screenshot");
                return;
            }

            // Player position is taken before the selection is cleared, so the editor opens at the
            // frame the player was showing.
            double position = videoPlayer.Position;            

            videoList.SelectedItem = null;

            brdNoVideoSelected.Visibility = Visibility.Collapsed;

            try
            {
                // !!! important !!!
                // VideoEditor has to have a chance to catch VideoListSelectionChanged event
                // and choose the right editor
                preventVideoListSelection = true;

                // The task returned by EditVideo is not awaited, so InitUIOnOpen and the grid swap
                // run without waiting for the video to finish opening.
                videoEditor.TimelineScale = 0;
                videoEditor.EditVideo(recInfo, position, recInfo.RecordedMarkers).ConfigureAwait(false);
                videoEditor.InitUIOnOpen();

                gridVideoListAndPlayer.Visibility = Visibility.Collapsed;
                gridVideoEditor.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            finally
            {
                // Reset in finally so a failed open does not keep blocking list selection.
                preventVideoListSelection = false;
            }

            // Counted even when EditVideo threw, since the catch above does not return.
            app.fbxWeb.AddUsageStat(UsageStatAction.StartEdit, "", 1);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// VideoEditFinish
        /// </summary>
        /// <param name="selectInPlayer">true - select the edited item in player</param>
        private void VideoEditFinish(bool selectInPlayer, bool updateUI = true)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // With no editing session, only the grid swap, the recording restore and the
            // crash-info reset below run.
            if (videoEditor.IsEditing)
            {                
                // make sure visual is saved (with add video transition case)
                videoEditor.SaveVisualObject(true);

                // Editor state is copied while the video is still open; every later step uses
                // these copies, not videoEditor.
                int editor_VisualCount = videoEditor.VisualObjectsCount;
                bool editorModified = videoEditor.Modified;
                bool editor_VisualModified = videoEditor.VisualModified;

                string path = videoEditor.RecInfo.Path;

                string projectPath = videoEditor.RecInfo.ProjectPath;
                List<string> stickers = videoEditor.GetAddedStickers();
                List<string> sounds = videoEditor.GetAddedSounds();

                BitmapSource thumbFrame = null;

                // A new thumbnail frame is grabbed only when visuals changed, and it is taken at
                // time 0.
                if (editor_VisualModified)
                {
                    thumbFrame = videoEditor.GetImageByTime(0);
                }

                videoEditor.CloseVideo();
                

                // The list entry is found by path; if several share it, the first wins.
                BBRecordingInfo recInfo = recordsList.files.Where(x => x.Path == path).FirstOrDefault();

                // The list is refreshed only when the project path changed or the edit was
                // modified, and the thumbnail is replaced only when the visuals changed.
                if (recInfo != null && (recInfo.ProjectPath != projectPath || editorModified))
                {
                    recInfo.ProjectPath = projectPath;
                    if (thumbFrame != null)
                        recInfo.UpdateThumbImageSource(thumbFrame);

                    UpdateRecordsList();
                }

                // update stats
                app.fbxWeb.UpdateMovieStat(new FBX_UpdateMovieStatEditObjectsCount(recInfo.StatId, editor_VisualCount));

                if (editorModified)
                    app.fbxWeb.UpdateMovieStat(new FBX_UpdateMovieStatEdited(recInfo.StatId, editorModified));

                // One usage stat per entry, so a sticker or sound listed twice is counted twice.
                foreach (var s in stickers)
                    app.fbxWeb.AddUsageStat(UsageStatAction.EditAddSticker, s, 1);

                foreach (var s in sounds)
                    app.fbxWeb.AddUsageStat(UsageStatAction.EditAddSound, s, 1);

                if (selectInPlayer)
                    videoList.SelectItemByPath(path);
            }
            
            // The OpenVideoEditor event passes false so the editor grid stays shown and recording
            // stays off while VideoEditStart opens the next recording.
            if (updateUI)
            {
                gridVideoEditor.Visibility = Visibility.Collapsed;
                gridVideoListAndPlayer.Visibility = Visibility.Visible;

                recorder.EnableRecording();
            }

            UpdateCrashInfo();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// CheckEditMode
        ///  - Disable recording if edit mode is active and recording is enabled
        ///  - Enable recording if edit mode is not active and recording is disabled
        /// </summary>
        private void CheckEditMode()
        {
            // Skipped while either control is null. Edit mode means the recordings tab is selected
            // and the editor grid is visible; recording is switched only when its state disagrees
            // with that.
            if (tabMainRecordings != null && gridVideoEditor != null)
            {
                bool editModeActive = tabMainRecordings.IsSelected && gridVideoEditor.Visibility == Visibility.Visible;

                if (editModeActive && recorder.IsRecordingEnabled())
                {
                    recorder.DisableRecording();
                }
                else if (!editModeActive && !recorder.IsRecordingEnabled())
                {
                    recorder.EnableRecording();
                }
            }
        }

        /// <summary>
        /// Routes editor events to list updates, stats and editor switching; e.Data is cast to a
        /// different type for each kind.
        /// </summary>
        private void videoEditor_VideoEditorAction(object sender, PelnoRo.VideoEditorEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter kind: {0}", e.Kind);

            switch (e.Kind)
            {
                case VideoEditorEventKind.Close: // Save project and close editor 
                    VideoEditFinish(true);                                       
                    break;
                // Appends without checking for an existing entry with the same path; only a
                // positive duration sends an edit stat, so screenshots (negative) and zero-length
                // entries are skipped.
                case VideoEditorEventKind.AddNewRecordingInfo: // Called when a new file is saved
                    {
                        var ev = e.Data as NewRecordingInfo;
                        recordsList.files.Add(ev.RecInfo);
                       
                        UpdateRecordsList(); 
                        
                        if (ev.RecInfo.Duration > 0)
                            AddEditStat(ev.RecInfo, ev.CreatedBy, ev.MP4Info); 
                    }
                    break;
                // Updates an existing entry with the same path in place and clears its cached
                // thumb id; a path not in the list is ignored.
                case VideoEditorEventKind.NewRecordingAdded: // New recording added to project
                    {
                        var recInfo = e.Data as BBRecordingInfo;                        
                        BBRecordingInfo sameRecInfo = recordsList.files.Where(x => x.Path == recInfo.Path).FirstOrDefault();
                        if (sameRecInfo != null)
                        {
                            sameRecInfo.ProjectPath = recInfo.ProjectPath;
                            sameRecInfo.Duration = recInfo.Duration;

                            // clear cached thumb info
                            sameRecInfo.ThumbId = null;
                            
                            UpdateRecordsList(); 
                        }
                    }
                    break;
                case VideoEditorEventKind.UpdatedOutFilePath:
                    {
                        var d = e.Data as UpdateOutFilePathData;
                        UpdateRecordingsOutFilePath(d.RecInfo.Path, d.NewPath);
                    }
                    break;
                // Switches to another recording: the current session ends without reselecting in
                // the player or changing the UI, then the new one opens. An unknown path leaves
                // the editor as it is.
                case VideoEditorEventKind.OpenVideoEditor:
                    {                        
                        var path = e.Data as string;
                        var recInfo = recordsList.files.Where(x => x.Path == path).FirstOrDefault();
                        if (recInfo != null)
                        {
                            VideoEditFinish(false, false);
                            VideoEditStart(recInfo);
                        }
                    }
                    break;               
                case VideoEditorEventKind.ShareAnalyticsAction:
                    {
                        // The cast through object unboxes e.Data, so it must be a boxed
                        // UsageStatAction or an InvalidCastException is thrown.
                        UsageStatAction statAction = (UsageStatAction)(object)e.Data;
                        app.fbxWeb.AddUsageStat(statAction, "", 1);
                    }
                    break;
                case VideoEditorEventKind.BBGamesRecorderState:                    
                    // Data of any other type becomes null through the as cast and is passed to
                    // UpdateCrashInfo as null.
                    UpdateCrashInfo(e.Data as BBGamesRecorderState?);
                    break;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Renames the entry whose Path is oldPath and repoints every entry whose SourcePath was
        /// oldPath. This keeps the source lookup in AddEditStat working after the editor moves its
        /// output file.
        /// </summary>
        private void UpdateRecordingsOutFilePath(string oldPath, string newPath)
        {            
            string path = oldPath;

            var recInfo = recordsList.files.Where(x => x.Path == path).FirstOrDefault();
            if (recInfo != null)
            {
                recInfo.Path = newPath;
            }

            foreach (var rec in recordsList.files.Where(x => x.SourcePath == path))
            {
                rec.SourcePath = newPath;
            }

            UpdateRecordsList();
        }

        private void videoEditor_TimelineScaleChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        #endregion

        private void btnVideoProjectsDir_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Whatever SelectFolder returns is written to both the text box and the editor
            // settings.
            edtVideoProjectsDir.Text = SelectFolder(edtVideoProjectsDir.Text);            
            app.editorSettings.ProjectsFolder = edtVideoProjectsDir.Text;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #region UI

        #region UI Background

        /// <summary>
        /// GetCustomBackground yields a file path or null; null leaves the current background. A
        /// load failure is logged, and the old background stays in place.
        /// </summary>
        private void UpdateCustomBackground()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (app.commonSettings.GetCustomBackground() != null)
            {
                try
                {
                    BitmapImage imgSource = new BitmapImage();

                    using (FileStream fileIn = new FileStream(app.commonSettings.GetCustomBackground(), FileMode.Open, FileAccess.Read))
                    {
                        imgSource.BeginInit();
                        // OnLoad reads the whole image during EndInit, so the stream can be closed
                        // when the using block ends; Freeze makes the image immutable.
                        imgSource.CacheOption = BitmapCacheOption.OnLoad;
                        imgSource.StreamSource = fileIn;
                        imgSource.EndInit();
                        imgSource.Freeze();
                    }

                    ImageBrush imgBrush = new ImageBrush(imgSource);
                    // UniformToFill anchored top-left fills the window and crops any overflow from
                    // the right or bottom edge.
                    imgBrush.Stretch = Stretch.UniformToFill;
                    imgBrush.AlignmentX = AlignmentX.Left;
                    imgBrush.AlignmentY = AlignmentY.Top;
                    imgBrush.Freeze();

                    base.Background = imgBrush;
                }
                catch (Exception err)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed setting custom background");
                    BBLog.Exception(MethodBase.GetCurrentMethod(), err);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void btnResetBackground_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (BBDialog.Show(Properties.Resources.Background_will_be_reset_to_default, Properties.Resources.Custom_Background, BBMessageBoxButtons.OkCancel, BBMessageBoxIcon.Question) == BBDialogResult.Ok)
            {
                // Restores the app's PlayFxMainBackground resource and clears the stored path, so
                // UpdateCustomBackground no longer applies an image.
                base.Background = App.Current.Resources["PlayFxMainBackground"] as System.Windows.Media.Brush;
                app.commonSettings.SetCustomBackground(null);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void btnSelectBackground_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Title = Properties.Resources.Select_Image_File;
            openFileDialog1.Filter = Properties.Resources.Image_Dialog_Filter;

            if (openFileDialog1.ShowDialog() == true)
            {
                bool fileOk = false;

                try
                {
                    // The image is built only as a validity test and then discarded; the path is
                    // stored only if this does not throw.
                    new BitmapImage(new Uri(openFileDialog1.FileName));
                    fileOk = true;
                }
                catch (Exception err)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed loading image file");
                    BBLog.Exception(MethodBase.GetCurrentMethod(), err);
                }

                if (fileOk)
                {
                    app.commonSettings.SetCustomBackground(openFileDialog1.FileName);
                    UpdateCustomBackground();
                }
                else
                {
                    BBDialog.Show(Properties.Resources.Failed_loading_image_file, Properties.Resources.Custom_Background, BBMessageBoxButtons.Ok, BBMessageBoxIcon.Error);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region UI Panel modes

        private void udPanelOpacity_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!udPanelOpacity.Value.HasValue)
                return;

            // The spinner's percent value is divided by 100 to give the opacity.
            PanelOpacity = udPanelOpacity.Value.Value / 100;

            // While holdUpdatingSettings is set, only the window property changes and nothing is
            // written to the settings.
            if (!holdUpdatingSettings)
                app.commonSettings.PanelOpacity = PanelOpacity;
        }

        private void cbGOPLength_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {            
            // Depends on each ComboBoxItem's Content being a string that parses as an integer.
            app.settings.GOPLength = int.Parse((cbGOPLength.SelectedItem as ComboBoxItem).Content as string);

            OnSettingChanged();
        }

        #endregion

        #region UI Webcam format

        private void cbWebcamOptimiseFormat_Click(object sender, RoutedEventArgs e)
        {
            // The setting is stored first so the visibility update and the change notice see the
            // new value.
            app.settings.WebcamOptimiseFormat = cbWebcamOptimiseFormat.IsChecked.Value;

            UpdateWebcamFormatVisibility();

            OnSettingChanged();
        }

        private void UpdateWebcamFormatVisibility()
        {
            // The manual format panel appears only when the optimise checkbox is visible and
            // unchecked; Hidden keeps its layout space, unlike Collapsed.
            if (cbWebcamOptimiseFormat.Visibility == Visibility.Visible && cbWebcamOptimiseFormat.IsChecked.Value == false)
                panelWebcamFormat.Visibility = Visibility.Visible;
            else
                panelWebcamFormat.Visibility = Visibility.Hidden;
        }

        #endregion

        #endregion

        #region EditorStat

        /// <summary>
        /// Sends one edit stat for recInfo; mp4Info is read from the file when the caller did not
        /// pass it, and the method stops if that fails.
        /// </summary>
        private void AddEditStat(BBRecordingInfo recInfo, EditStatCreateAction createdBy, BBMP4Info mp4Info = null)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (mp4Info == null)
            {
                mp4Info = BBMP4Info.GetInfo(recInfo.Path);
                if (mp4Info == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed getting mp4 info");
                    return;
                }
            }

            FBX_EditStat stat = new FBX_EditStat();
            stat.Id = recInfo.StatId;
            stat.OriginId = recInfo.OriginStatId;
            stat.CreatedBy = createdBy.ToString();
            stat.Time = DateTime.UtcNow;
            stat.Version = ProductVersion;
            stat.Duration = mp4Info.Duration;
            stat.Width = (int)mp4Info.Width;
            stat.Height = (int)mp4Info.Height;

            // A missing id, or one equal to Guid.Empty, gets a fresh GUID that is stored on the
            // recording and saved through UpdateRecordsList before sending.
            if (string.IsNullOrEmpty(stat.Id) || stat.Id == Guid.Empty.ToString())
            {
                recInfo.StatId = Guid.NewGuid().ToString();
                stat.Id = recInfo.StatId;

                UpdateRecordsList();
            }

            // The origin id comes from the StatId of the entry whose Path equals
            // recInfo.SourcePath. If that entry or its id is missing the stat is not sent,
            // although a StatId assigned just above stays stored.
            if (string.IsNullOrEmpty(stat.OriginId) || stat.OriginId == Guid.Empty.ToString())
            {                
                var originRecInfo = recordsList.files.Where(x => x.Path == recInfo.SourcePath).FirstOrDefault();
                if (originRecInfo == null || string.IsNullOrEmpty(originRecInfo.StatId) || originRecInfo.StatId == Guid.Empty.ToString())
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "stat.OriginId is empty");                    
                    return;
                }

                recInfo.OriginStatId = originRecInfo.StatId;
                stat.OriginId = recInfo.OriginStatId;

                UpdateRecordsList();
            }

            app.fbxWeb.AddEditStat(stat);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion

        #region UI Tray Icon

        /// <summary>
        /// Restores a minimized window to Normal before bringing it to the foreground through its
        /// window handle.
        /// </summary>
        private void ShowMainWindow()
        {
            Show();
            if (this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            win32SetForegroundWindow(new WindowInteropHelper(this).Handle);
        }

        private void trayStopRecording_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            StopFullscreenRecording();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void TrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Left click acts like the show menu item; right click opens the context menu at the
            // mouse position and brings the menu's own window forward, passing IntPtr.Zero when it
            // has no HwndSource.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
                trayShowFBX_Click(null, null);
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                var p = GetMousePosition();
                contextMenuTrayIcon.Placement = System.Windows.Controls.Primitives.PlacementMode.AbsolutePoint;
                contextMenuTrayIcon.HorizontalOffset = p.X;
                contextMenuTrayIcon.VerticalOffset = p.Y;
                contextMenuTrayIcon.IsOpen = true;

                var handle = IntPtr.Zero;
                var source = PresentationSource.FromVisual(contextMenuTrayIcon) as HwndSource;
                if (source != null)
                {
                    handle = source.Handle;
                }       
                
                win32SetForegroundWindow(handle);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void trayShowFBX_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Tray actions do nothing until webBrowserNavigated is set.
            if (!webBrowserNavigated)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, !webBrowserNavigated");
                return;
            }

            // The home tab is selected only when the window was hidden; a visible window keeps its
            // current tab.
            if (!this.IsVisible && btnHome != null && btnHome.IsEnabled)
            {                
                btnHome.IsChecked = true;
            }            
           
            ShowMainWindow();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void trayViewCaptures_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (!webBrowserNavigated)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, !webBrowserNavigated");
                return;
            }

            if (btnRecordings != null && btnRecordings.IsEnabled)
            {
                btnRecordings.IsChecked = true;                
            }

            ShowMainWindow();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void trayExit_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (!webBrowserNavigated)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, !webBrowserNavigated");
                return;
            }

            // exit silently (without any dialog)
            closeMode = FBXCloseMode.Silent;

            Close();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region ChromelessWindow shortcuts fix

        private void ChromelessWindow_StateChanged(object sender, EventArgs e)
        {            
            // Minimized is never stored, so lastWindowState holds the last Normal or Maximized
            // state.
            if (this.WindowState != WindowState.Minimized)
                 lastWindowState = this.WindowState;
        }

        private void ChromelessWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size is recorded only in the Normal state, so a maximized size never overwrites the
            // restore size.
            if (this.WindowState == WindowState.Normal)
            {
                lastWindowWidth = this.Width;
                lastWindowHeight = this.Height;
            }
        }

        #endregion
    }
}
