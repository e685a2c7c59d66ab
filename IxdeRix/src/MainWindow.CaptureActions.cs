/*
 * Handles the actions raised for recordings in the capture list through one handler that
 * dispatches on the event kind: fullscreen toggle, merge, rename, favorite, delete to the recycle
 * bin, MP4 export, open folder, uploads, starting an edit and adding new recordings. The target
 * recording comes from the video editor's output path while editing, otherwise from the event item
 * or the list selection. Rebuilding and exporting video disable the recorder and re-enable it in
 * finally if it was on, and get a VideoEditorCore from GetCurrentOrNewEditor, closing and
 * disposing it only when that helper opened it. Uploads run on a background thread behind a modal
 * progress dialog and can be retried after a connection failure. The checkbox and up-down handlers
 * copy their values into app.settings and call OnSettingChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PrideVex;
using BBCustomControls;
using PelnoRo;
using BBLogLibraryCore;
using FBXPlayerCore;
using Microsoft.Win32;
using BBGamesRecorderCore;
using Syncfusion.Windows.Shared;

namespace IxdeRix
{
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        /// <summary>
        /// FullscreenToggle and MergeVideos return before any target is looked up. Every other kind
        /// except AddVideo needs a recording and logs an error without acting when none is found.
        /// e.Result is set here only, to false, when a removal fails.
        /// </summary>
        void CaptureAction(object sender, CaptureEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter kind: {0}", e.Kind);

            if (e.Kind == CaptureEventKind.FullscreenToggle)
            {
                // On entering fullscreen, the current margin is saved and the player is taken out
                // of gridVideo. Its DataContext is copied from the grid because a WPF element no
                // longer inherits it once it leaves the grid.
                if (!videoPlayer.FullscreenMode)
                {
                    playerMargin = videoPlayer.Margin;
                    videoPlayer.Margin = new Thickness(0);
                    gridVideo.Children.Remove(videoPlayer);
                    videoPlayer.DataContext = gridVideo.DataContext;
                }

                // The flag flips between the two blocks, so exactly one of them runs per toggle:
                // the first when entering fullscreen and the second when leaving it.
                videoPlayer.FullscreenMode = !videoPlayer.FullscreenMode;

                if (!videoPlayer.FullscreenMode)
                {
                    // Restores the margin saved on entry and puts the player back into the grid
                    // with the grid's data context.
                    videoPlayer.Margin = playerMargin;
                    gridVideo.Children.Add(videoPlayer);
                    videoPlayer.DataContext = gridVideo.DataContext;
                }

                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

                return;
            }

            if (e.Kind == CaptureEventKind.MergeVideos)
            {
                PromptAndMergeVideo();

                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

                return;
            }

            BBRecording item = null;
            BBRecordingInfo recInfo = null;

            // While editing, the target is the stored recording whose path equals the editor's
            // output file and item stays null. As a result, Remove and EditStart, which need item,
            // do nothing in this mode.
            if (videoEditor.IsEditing)
            {
                recInfo = recordsList.files.FirstOrDefault(x => x.Path == videoEditor.OutFilePath);
            }
            else
            {
                // An item carried by the event takes precedence over the list's current selection.
                item = e.Item;

                if (item == null)
                {
                    item = videoList.SelectedItem as BBRecording;
                }
                if (item != null)
                {
                    recInfo = item.RecordingInfo;
                }
            }

            // AddVideo carries its new recordings in the event data, so it is the only
            // kind allowed to continue without a target recording.
            if (recInfo == null && e.Kind != CaptureEventKind.AddVideo)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, selected item is null");

                return;
            }

            // True only when the list's selection is the same recording as the target, compared by
            // path; Remove uses it to decide whether to move the selection away and back.
            bool isItemSelected = recInfo != null && videoList.SelectedItem != null && (videoList.SelectedItem as BBRecording).Path == recInfo.Path;

            switch (e.Kind)
            {
                case CaptureEventKind.Rename:
                    {
                        // Ignores null, non-string or empty data. Otherwise it updates the list
                        // entry, the stored title and the saved list together, and it updates the
                        // player's title only when the renamed item is the selected one.
                        if (e.Data != null && e.Data is string && !String.IsNullOrEmpty(e.Data as string))
                        {
                            string newName = e.Data as string;
                            videoList.SetItemNameByPath(recInfo.Path, newName);
                            recInfo.Title = newName;

                            recordsList.Save(false);

                            if (item == videoList.SelectedItem)
                            {
                                videoPlayer.SetVideoTitle(newName);
                            }
                        }
                    }
                    break;
                case CaptureEventKind.ToggleFavorite:
                    {
                        // The favorite flag is flipped in place and the list is saved immediately
                        // so the change persists.
                        recInfo.Starred = !recInfo.Starred;
                        recordsList.Save(false);
                    }
                    break;
                case CaptureEventKind.Remove:
                    {
                        if (item != null)
                        {
                            // Both the caption and the text of the confirmation depend on whether
                            // the item is a screenshot or a recording file.
                            string msgBoxText = item.Screenshot ? Properties.Resources.Delete_screenshot : Properties.Resources.Delete_recording_file;
                            if (BBDialog.Show(item.Screenshot ? Properties.Resources.Move_the_file_to_trash : Properties.Resources.Move_the_recording_file_to_trash, msgBoxText, BBMessageBoxButtons.YesNo, BBMessageBoxIcon.Warning) == BBDialogResult.Yes)
                            {
                                BBRecording selectedAfterRemove = null;

                                // When the removed item is selected, the entry to select
                                // afterwards is picked while the item is still listed, and the
                                // selection is cleared before any file is touched; if deletion
                                // fails, the selection is put back below.
                                if (isItemSelected)
                                {
                                    selectedAfterRemove = videoList.GetItemToSelectAfterRemove(item);
                                    videoList.SelectedItem = null;
                                }

                                bool deleteOK = true;

                                // A file that no longer exists counts as already deleted, so
                                // deleteOK stays true and the entry can still leave the list.
                                // Existing files go to the recycle bin; any exception marks the
                                // removal as failed.
                                if (File.Exists(item.Path))
                                {
                                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Delete file {0}", item.Path);
                                    try
                                    {
                                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(item.Path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                                    }
                                    catch (Exception ex)
                                    {
                                        deleteOK = false;
                                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed deleting file");
                                        BBLog.ExceptionD(MethodInfo.GetCurrentMethod(), ex);
                                    }
                                }

                                // The whole directory containing ProjectPath goes to the recycle
                                // bin, and only after the video step succeeded; an empty
                                // ProjectPath or a missing folder skips this step without failing.
                                if(deleteOK)
                                {
                                    try
                                    {
                                        if (!String.IsNullOrEmpty(item.RecordingInfo.ProjectPath))
                                        {
                                            BBLog.Info(MethodInfo.GetCurrentMethod(), "Delete project {0}", item.RecordingInfo.ProjectPath);

                                            string projectFolder = Path.GetDirectoryName(item.RecordingInfo.ProjectPath);
                                            if (Directory.Exists(projectFolder))
                                            {
                                                Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(projectFolder, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        deleteOK = false;
                                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed deleting project folder");
                                        BBLog.ExceptionD(MethodInfo.GetCurrentMethod(), ex);
                                    }
                                }

                                // Only full success removes the entry from recordsList, refreshes
                                // the list and selects the neighbour chosen earlier. On failure
                                // the entry stays, the selection is restored and e.Result = false
                                // tells the caller.
                                if (deleteOK)
                                {
                                    recordsList.Remove(item.Path);

                                    UpdateRecordsList();

                                    if (selectedAfterRemove != null)
                                    {
                                        videoList.SelectItemByPath(selectedAfterRemove.Path);
                                    }
                                }
                                else
                                {
                                    if (isItemSelected)
                                    {
                                        videoList.SelectedItem = item;
                                    }
                                    e.Result = false;
                                }
                            }
                        }
                    }
                    break;
                case CaptureEventKind.ExportMP4:
                    {
                        app.fbxWeb.AddUsageStat(UsageStatAction.ExportMP4);

                        // While editing, the export uses the editor's own RecInfo rather than the
                        // entry found by path.
                        if (videoEditor.IsEditing)
                        {
                            recInfo = videoEditor.RecInfo;
                        }

                        if (recInfo.Duration < 0)
                        {
                            // this is exception case, video is broken and we have nothing to do with it, open it's location
                            if (File.Exists(recInfo.Path))
                            {
                                BBUtils.OpenFileFolder(recInfo.Path);
                            }
                            else
                            {
                                BBDialog.Show(Properties.Resources.File_not_found_c, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                            }
                            // Leaves the switch without prompting for an export path.
                            break;
                        }

                        string outPath;

                        // On success, a dialog offers to open the exported file's folder; its
                        // first button is the Yes result. The handler captures outPath and never
                        // cancels the button's action.
                        if (PromptAndExportMP4(recInfo, out outPath) == CommandResult.Success)
                        {
                            var dlgOpts = new BBDialogOptions();
                            dlgOpts.Icon = BBMessageBoxIcon.Info;
                            dlgOpts.Text = Properties.Resources.MP4_saved;
                            dlgOpts.Caption = Properties.Resources.Export_to_MP4;
                            dlgOpts.Buttons = BBMessageBoxButtons.YesNo;
                            dlgOpts.ButtonNames = new[] { Properties.Resources.OPEN_IN_FOLDER_U, Properties.Resources.CLOSE_U };
                            BBDialog dlg = BBDialog.Create(dlgOpts);
                            dlg.BeforeActionEvent += delegate (BBDialogResult kind, out bool cancelAction)
                            {
                                cancelAction = false;
                                if (kind == BBDialogResult.Yes)
                                {
                                    BBUtils.OpenFileFolder(outPath);
                                }
                            }
                            ;
                            dlg.ShowDialog();
                        }
                    }
                    break;

                case CaptureEventKind.OpenFolder:
                    BBUtils.OpenFileFolder(recInfo.Path);
                    break;

                case CaptureEventKind.UploadFacebook:
                    // e.Data as string yields null when the event data is not a string, and that
                    // null is passed on.
                    UploadVideoExternal(UploadVideoProvider.Facebook, recInfo, e.Data as string);
                    break;
                case CaptureEventKind.UploadYouTube:
                    UploadVideoExternal(UploadVideoProvider.YouTube, recInfo, e.Data as string);
                    break;
                case CaptureEventKind.UploadTwitch:
                    UploadVideoExternal(UploadVideoProvider.Twitch, recInfo, e.Data as string);
                    break;
                case CaptureEventKind.EditStart:
                    {
                        // Editing starts only for a list or event item, so nothing happens while
                        // the editor is already open.
                        if (item != null)
                        {
                            VideoEditStart(item.RecordingInfo);
                        }
                    }
                    break;
                case CaptureEventKind.AddVideo:
                    {
                        // AddVideo expects e.Data to be a list of BBRecordingInfo; an empty list
                        // changes nothing.
                        List<BBRecordingInfo> captureRecordInfos = e.Data as List<BBRecordingInfo>;

                        // Each added recording gets a generated title from its creation time before it
                        // is added; the last one in the list is selected afterwards.
                        if (captureRecordInfos.Count > 0)
                        {
                            foreach (var ri in captureRecordInfos)
                            {
                                ri.Title = GetCaptureNextTitle(false, ri.CreationTime);
                                recordsList.files.Add(ri);
                            }

                            UpdateRecordsList(true);
                            videoList.SelectItemByPath(captureRecordInfos[captureRecordInfos.Count - 1].Path);
                        }
                    }
                    break;
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }


        /// <summary>
        /// Reuses an editor already open on the same path, checking the player first and then the
        /// video editor with PathsEqual; otherwise it opens a fresh VideoEditorCore on the video,
        /// project and recorded markers. isNewEditor = true means the caller owns the editor and
        /// must call CloseVideo and Dispose. A failed open disposes the new editor and returns
        /// null, with isNewEditor still true.
        /// </summary>
        VideoEditorCore GetCurrentOrNewEditor(BBRecordingInfo recInfo, out bool isNewEditor)
        {
            isNewEditor = false;

            if(videoPlayer.IsOpened && videoPlayer.Editor.OutFilePath.PathsEqual(recInfo.Path))
            {
                return videoPlayer.Editor;
            }

            if (videoEditor.IsEditing && videoEditor.OutFilePath.PathsEqual(recInfo.Path))
            {
                return videoEditor.EditorCore;
            }

            isNewEditor = true;

            VideoEditorCore newEditor = new VideoEditorCore();
            if (newEditor.OpenVideo(recInfo.Path, recInfo.ProjectPath, false, recInfo.RecordedMarkers, TVideoRenderersCore.VR_MSMediaPlayer))
            {
                return newEditor;
            }

            newEditor.Dispose();
            return null;
        }



        /// <summary>
        /// Rebuilds the output video only when the video file is missing and the project file
        /// exists; otherwise it returns Success without work. In that case hasWatermark keeps the
        /// static flag value, e.g. AddWatermark true and AddWatermarkBeforeV3Mode false gives true.
        /// Recording is disabled for the duration and re-enabled in finally only if it was on at
        /// entry.
        /// </summary>
        CommandResult UpdateOutVideoForRecording(BBRecordingInfo recInfo, out bool hasWatermark)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            CommandResult result = CommandResult.Success;

            hasWatermark = VideoEditorCore.AddWatermark && !VideoEditorCore.AddWatermarkBeforeV3Mode;


            bool recordingIsEnabled = recorder.IsRecordingEnabled();

            try
            {
                recorder.DisableRecording();

                if (!File.Exists(recInfo.Path) && File.Exists(recInfo.ProjectPath))
                {
                    // Failure is preset inside this branch, so a null editor reports failure and
                    // shows the error dialog.
                    result = CommandResult.Failure;

                    bool isNewEditor;
                    var editor = GetCurrentOrNewEditor(recInfo, out isNewEditor);

                    if (editor != null)
                    {
                        hasWatermark = editor.HasWatermark();

                        string outFilePath = recInfo.Path;
                        // A new output path is derived from the save folder and the old path.
                        // UpdateSourceVideo may replace it through ref, and on success
                        // UpdateRecordingsOutFilePath receives both the old path and the final
                        // one.
                        outFilePath = VideoEditor.GetNewOutFilePath(app.settings.SavePath, outFilePath);
                        result = editor.UpdateSourceVideo(ref outFilePath, app.settings.VideoMSMFEncoder, app.settings.VideoNvEncAdapterId, app.settings.Quality);
                        
                        // Only an editor opened here is closed and disposed; editors owned by the
                        // player or the video editor stay open.
                        if (isNewEditor)
                        {
                            editor.CloseVideo();
                            editor.Dispose();
                        }

                        if (result == CommandResult.Success)
                        {
                            UpdateRecordingsOutFilePath(recInfo.Path, outFilePath);

                        }
                    }

                    if (result == CommandResult.Failure)
                    {
                        BBDialog.Show(Properties.Resources.Failed_exporting_video, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the returned result is whatever was set before it,
                // so an exception before the rebuild branch still returns Success.
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                if (recordingIsEnabled)
                {
                    recorder.EnableRecording();
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", result);

            return result;
        }

        /// <summary>
        /// Stops playback in whichever view is active and disables recording, then asks for a
        /// target .mp4 that starts in the export folder and is named from the title. Cancel returns
        /// Cancel with path null. With a project but no video, the video is rendered through
        /// ExportMP4. With an existing video, it is copied after a free-space check. If neither
        /// file exists, Failure is returned with no message.
        /// </summary>
        CommandResult PromptAndExportMP4(BBRecordingInfo recInfo, out string path)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            path = null;

            CommandResult result = CommandResult.Cancel;

            bool recordingIsEnabled = recorder.IsRecordingEnabled();

            try
            {
                if (videoEditor.IsEditing)
                {
                    videoEditor.VideoPlayer.Stop();
                }
                else
                {
                    videoPlayer.Stop();
                }

                recorder.DisableRecording();

                SaveFileDialog sd = new SaveFileDialog();
                sd.Title = Properties.Resources.Save_As;
                sd.Filter = Properties.Resources.Dialog_mp4_filter;
                sd.InitialDirectory = app.settings.ExportPath;
                sd.FileName = BBUtils.GetSafeFileName(recInfo.Title, false);
                sd.OverwritePrompt = true;

                if (sd.ShowDialog() == true)
                {
                    path = sd.FileName;
                    // Once a path is chosen, Failure is preset so any branch that does not reach
                    // success reports failure; path is kept even then.
                    result = CommandResult.Failure;

                    if (!File.Exists(recInfo.Path) && File.Exists(recInfo.ProjectPath))
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Original MP4 video doesn't exists, but there's a project, open it");

                        bool hasWatermark;

                        result = ExportMP4(recInfo, path, null, out hasWatermark);

                        // Usage stats are added only after a successful editor export, with the
                        // extra logo stat when the editor reported a watermark.
                        if (result == CommandResult.Success)
                        {
                            app.fbxWeb.AddUsageStat(UsageStatAction.ExportMP4Editor);
                            if (hasWatermark)
                            {
                                app.fbxWeb.AddUsageStat(UsageStatAction.ExportMP4WithLogo);
                            }
                        }

                        if (result == CommandResult.Failure)
                        {
                            BBDialog.Show(Properties.Resources.Failed_exporting_video, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        }
                    }
                    else if (File.Exists(recInfo.Path))
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Original MP4 video exists, copy it");

                        // The dialog shows endless progress with cancel disabled, since a plain
                        // copy reports no percentage.
                        var dlg = BBProgressDialog.Create(new BBProgressDialogOptions()
                        {
                            Text = Properties.Resources.Processing_d,
                            Caption = Properties.Resources.Exporting_to_MP4,
                            Maximum = 100,
                            InfiniteProgress = true,
                            DisableCancel = true
                        });

                        if (!BBUtils.CheckPathCopySpace(recInfo.Path, sd.FileName))
                        {
                            result = CommandResult.Failure;
                            BBDialog.Show(Properties.Resources.Not_enough_space_on_disk, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        }
                        else if (dlg.ShowWithAsyncTask(() =>
                        {
                            try
                            {
                                // Overwrite is true because the save dialog has already asked the
                                // user about replacing an existing file.
                                File.Copy(recInfo.Path, sd.FileName, true);
                            }
                            catch (Exception ex)
                            {
                                BBLog.Error(MethodInfo.GetCurrentMethod(), "File.Copy in catch block");
                                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
                                return false;
                            }

                            return true;
                        }))
                        {
                            result = CommandResult.Success;
                        }
                        else
                        {
                            result = CommandResult.Failure;
                            BBDialog.Show(Properties.Resources.Failed_copy_file, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                if (recordingIsEnabled)
                {
                    recorder.EnableRecording();
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", result);

            return result;
        }




        /// <summary>
        /// A null editor gives Failure with hasWatermark false. An editor opened just for this
        /// export is closed and disposed after it.
        /// </summary>
        CommandResult ExportMP4(BBRecordingInfo recInfo, string path, VideoEditorExportMP4Options options, out bool hasWatermark)
        {
            hasWatermark = false;
            CommandResult result = CommandResult.Failure;

            bool isNewEditor;
            var editor = GetCurrentOrNewEditor(recInfo, out isNewEditor);

            if (editor != null)
            {
                result = ExportMP4(editor, path, options, out hasWatermark);

                if (isNewEditor)
                {
                    editor.CloseVideo();
                    editor.Dispose();
                }
            }

            return result;
        }




        /// <summary>
        /// Without options, the export keeps the source width, height and frame rate and takes
        /// quality from settings. The range is always the whole video, from 0 to VideoDuration. The
        /// crash state is set to ExportMP4 just around the export call and reset right after it.
        /// </summary>
        CommandResult ExportMP4(VideoEditorCore editor, string path, VideoEditorExportMP4Options options, out bool hasWatermark)
        {
            hasWatermark = false;

            hasWatermark = editor.HasWatermark();


            if (options == null)
            {
                options = new VideoEditorExportMP4Options();

                options.Width = editor.VideoWidth;
                options.Height = editor.VideoHeight;
                options.FPS = editor.VideoFPS;
                options.Quality = app.settings.Quality;
            }

            double trimFromTime = 0.0;
            double trimToTime = editor.VideoDuration;


            UpdateCrashInfo(BBGamesRecorderState.ExportMP4);
            var result = editor.ExportMP4(trimFromTime, trimToTime, path, options, app.settings.VideoMSMFEncoder, app.settings.VideoNvEncAdapterId);
            UpdateCrashInfo();

            return result;
        }


        /// <summary>
        /// Stores the checkbox state in settings and calls OnSettingChanged so the change is
        /// applied.
        /// </summary>
        private void cbChromeHookAllowed_Click(object sender, RoutedEventArgs e)
        {
            app.settings.bChromeHookAllowed2 = cbChromeHookAllowed.IsChecked.Value;

            OnSettingChanged();
        }

        /// <summary>
        /// Same pattern as the Chrome checkbox, for the Gameroom setting.
        /// </summary>
        private void cbFacebookGameroomHookAllowed_Click(object sender, RoutedEventArgs e)
        {
            app.settings.bFacebookGameroomHookAllowed = cbFacebookGameroomHookAllowed.IsChecked.Value;

            OnSettingChanged();
        }

        private void udChromeTopMargin_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Value is nullable; a cleared field leaves the setting as it is.
            if (udChromeTopMargin.Value.HasValue)
            {
                // Only the Top side of ChromeHookMargin is changed; the other sides keep their
                // values.
                app.settings.ChromeHookMargin.Top = udChromeTopMargin.Value.Value;

                OnSettingChanged();
            }
        }


        /// <summary>
        /// Returns true only when the provider's client reports a successful upload; a missing file
        /// returns false before any client is created. The client is created from the provider
        /// name, given the token from auth and disposed in finally whatever the outcome.
        /// </summary>
        bool UploadVideoInternal(UploadVideoProvider provider, BBRecordingInfo recInfo, string path, FBX_AuthTokenResult auth, string title, string desc, VideoPrivacy privacy)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, file not found");

                return false;
            }

            var providerName = GetProviderName(provider);

            PrideVex.Social.SocialClient client = PrideVex.Social.SocialClient.GetClient(providerName);

            try
            {
                client.SetAccessToken(auth.ClientId, auth.UserId, auth.AccessToken);

                bool result = false;
                string resultUrl = "";

                // The size is shown in MiB, whole above 10 and with one decimal below. For
                // example, 25.7 is truncated to "25", while 3.456 is rounded to "3.5". The dialog
                // maximum is the byte length, and the initial texts show zero progress.
                double fileSize = fileInfo.Length / 1024.0 / 1024.0;
                string fileSizeStr;

                if (fileSize >= 10.0)
                {
                    fileSizeStr = ((int)fileSize).ToString();
                }
                else
                {
                    fileSizeStr = String.Format("{0:0.0}", fileSize);
                }

                BBProgressDialogOptions dlgOpts = new BBProgressDialogOptions()
                {
                    Text = String.Format(Properties.Resources.Video_upload_progress, 0, fileSizeStr, 0),
                    TextRight = String.Format(Properties.Resources.Video_upload_progress_right, 0),
                    TextUnderProgress = true,
                    Caption = Properties.Resources.Uploading,
                    Maximum = fileInfo.Length,
                    Owner = this
                };

                bool doRetry;

                // Each attempt creates a new dialog and thread. The thread writes result,
                // resultUrl and connectionError, and these are read only after ShowDialog returns
                // because the thread closes the dialog when it finishes.
                do
                {
                    doRetry = false;

                    var progressDlg = BBProgressDialog.Create(dlgOpts);
                    bool connectionError = false;

                    Thread t = new Thread(delegate ()
                    {
                        try
                        {
                            result = client.UploadVideo(path, title, desc, privacy, out resultUrl);
                        }
                        catch (System.Net.WebException wex)
                        {
                            // Only a ConnectFailure status counts as a connection error and offers
                            // a retry. Other web errors, like any other exception, end the loop
                            // with the generic failure message.
                            connectionError = wex.Status == System.Net.WebExceptionStatus.ConnectFailure;
                        }
                        catch (Exception ex)
                        {
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "UploadVideo in catch block");
                            BBLog.ExceptionD(MethodInfo.GetCurrentMethod(), ex);
                        }

                        if (!progressDlg.IsClosed)
                        {
                            progressDlg.CompleteAndClose();
                        }
                    });
                    // A background thread does not keep the process alive if the application exits
                    // during an upload.
                    t.IsBackground = true;
                    t.Start();

                    progressDlg.ShowDialog();

                    // After a successful upload, YouTube and Facebook report a movie stat by
                    // StatId, Twitch reports none, and the completion dialog shows the returned
                    // URL.
                    if (result)
                    {
                        // upload videos stat
                        switch (provider)
                        {
                            case UploadVideoProvider.YouTube:
                                app.fbxWeb.UpdateMovieStat(new FBX_UpdateMovieStatYouTubeUpload(recInfo.StatId));
                                break;
                            case UploadVideoProvider.Facebook:
                                app.fbxWeb.UpdateMovieStat(new FBX_UpdateMovieStatFBUpload(recInfo.StatId));
                                break;
                            case UploadVideoProvider.Twitch:
                                break;
                        }

                        UploadComplete.ShowDialog(provider, resultUrl);
                    }
                    else if (!progressDlg.CancelToken.Token.IsCancellationRequested)
                    {
                        if (connectionError)
                        {
                            doRetry = BBDialog.Show(Properties.Resources.Failed_connecting_server, Properties.Resources.Upload, BBMessageBoxButtons.RetryCancel, BBMessageBoxIcon.Error) == BBDialogResult.Retry;
                        }
                        else
                        {
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, failed uploading video");
                            BBDialog.Show(Properties.Resources.Failed_uploading_video, Properties.Resources.Upload, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        }
                    }
                }
                while (doRetry);

                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", result);

                return result;
            }
            catch (Exception ex)
            {
                // Exceptions outside the upload thread, such as from SetAccessToken, are logged
                // and the method falls through to return false.
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

            BBLog.Warning(MethodInfo.GetCurrentMethod(), "Exit with false");

            return false;
        }

        /// <summary>
        /// YouTube maps to the client name "Google"; any provider not listed gives null.
        /// </summary>
        private string GetProviderName(UploadVideoProvider provider)
        {
            switch (provider)
            {
                case UploadVideoProvider.YouTube:
                    return "Google";
                case UploadVideoProvider.Facebook:
                    return "Facebook";
                case UploadVideoProvider.Twitch:
                    return "Twitch";
            }

            return null;
        }
    }
}
