/*
 * Manages the list of recordings and the main window's remaining settings and status controls. The
 * recording-list methods find the newest group of recordings that share a source, rank the other
 * on-disk files for deletion, trim them to a disk limit through the recycle bin, drop entries
 * whose file and project are both gone, and give untitled entries per-day default titles.
 * UpdateRecordsList ties these together, saves the list and pushes it to videoList. The remaining
 * handlers copy combo box and up-down values into app.settings, drive the recording overlay that
 * replaces the tab control while recording or saving clips, and open help, community and report
 * pages.
 */
using PrideVex;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Syncfusion.Windows.Shared;
using IxdeRix.Properties;
using System.Runtime.InteropServices;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

namespace IxdeRix
{
    public partial class MainWindow : IGUIInteraction
    {

        #region Changing Settings
        /// <summary>
        /// Walks the list by index and steps i back after each removal, so the entry shifted into
        /// slot i is still checked. An entry is kept while either its media file or its project
        /// file exists.
        /// </summary>
        public void ClearRecordingListAndCheckNewRecording()
        {
            //such as removing unexisting movies due to user has moved them or has cut them off
            for (int i = 0; i < recordsList.files.Count; i++)
            {
                //remove if file or project doesn't exist
                if (!File.Exists(recordsList.files[i].Path) && !File.Exists(recordsList.files[i].ProjectPath))
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "File and project don't exist");
                    BBLog.Info(MethodBase.GetCurrentMethod(), "File {0}", recordsList.files[i].Path);
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Project {0}", recordsList.files[i].ProjectPath);
                    recordsList.Remove(recordsList.files[i].Path);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns the newest group of entries. Scanning from the end, it takes the last entry that
        /// has no project file on disk and a non-empty SourcePath, then collects it and the
        /// contiguous entries before it that share the same SourcePath, newest first. Example with
        /// SourcePaths [X, Y, Y] and no projects: the result is entries 2 and 1. Returns an empty
        /// list when no entry qualifies.
        /// </summary>
        public List<BBRecordingInfo> GetListOfTheLatestRecording()
        {
            var resList = new List<BBRecordingInfo>();
            int i = recordsList.files.Count-1;           
            //find last except children but with children
            for (; i >= 0; i--)
            {
                if (!File.Exists(recordsList.files[i].ProjectPath) && !string.IsNullOrEmpty(recordsList.files[i].SourcePath))
                {
                    break;
                }
            }

            //searching for all children
            if (i >= 0)
            {               
                string sourcePath = recordsList.files[i].SourcePath;                
                for(; i >= 0; i--)
                {
                    // The group stops at the first earlier entry with a different SourcePath;
                    // project existence is not rechecked in this loop.
                    if(!sourcePath.Equals(recordsList.files[i].SourcePath))
                    {
                        break;
                    }
                    resList.Add(recordsList.files[i]);
                }
            }  
            return resList;
        }

        /// <summary>
        /// Candidates for trimming are entries outside the latest group whose media file exists and
        /// whose project file does not, so the newest recording and anything with a project are
        /// never returned.
        /// </summary>
        public List<BBRecordingInfo> GetListOfFilesOnDiskWithoutLast()
        {
            var resList = new List<BBRecordingInfo>();
            var latestRecording = GetListOfTheLatestRecording();
            foreach(var item in recordsList.files)
            {
                if(!latestRecording.Contains(item) && !File.Exists(item.ProjectPath) && File.Exists(item.Path))
                {
                    resList.Add(item);
                }
            }

            // Unstarred entries sort before starred ones, and each set runs from oldest to newest
            // CreationTime, so RemoveFilesOnDisk deletes old unstarred files first and starred
            // files last.
            resList.Sort((x, y) =>
            {
                if (!x.Starred && y.Starred)
                    return -1;
                else if (x.Starred && !y.Starred)
                    return 1;
                else
                    return x.CreationTime.CompareTo(y.CreationTime);
            });

            return resList;
        }

        /// <summary>
        /// Sums the on-disk sizes of the latest group in bytes, skipping entries whose media file
        /// is missing.
        /// </summary>
        public long GetSizeOfLast()
        {
            var latestRecording = GetListOfTheLatestRecording();
            long size = 0;
            for (int i = 0; i < latestRecording.Count; i++)
            {
                if (File.Exists(latestRecording[i].Path))
                {
                    size += new FileInfo(latestRecording[i].Path).Length;
                }
            }
            return size;
        }

        /// <summary>
        /// Counts, and unless fake is set deletes, files from the front of the ranked candidate
        /// list until the latest group plus the remaining candidates fit in LimitGB gibibytes.
        /// Example: a limit of 1 GiB (1,073,741,824 bytes), a latest group of 400 MiB and
        /// candidates of 300 MiB then 500 MiB give 1200 MiB; removing the first leaves 900 MiB, so
        /// the result is 1. With fake set nothing is deleted or removed from recordsList, which
        /// gives a dry-run count. Any exception is logged and the count reached so far is returned.
        /// </summary>
        public int RemoveFilesOnDisk(long LimitGB, bool fake)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            int count = 0;
            try
            {
                var filesOnDiskWithoutLast = GetListOfFilesOnDiskWithoutLast();
                long LimitBytes = (long)LimitGB * 1024 * 1024 * 1024;
                long sizeFinal = GetSizeOfLast();

                for (int i = 0; i < filesOnDiskWithoutLast.Count; i++)
                {
                    sizeFinal += new FileInfo(filesOnDiskWithoutLast[i].Path).Length;
                }

                // The latest group counts toward the total but is never deleted, so the loop can
                // end with the total still over the limit once the candidates run out.
                while (sizeFinal > LimitBytes && filesOnDiskWithoutLast.Count > 0)
                {
                    sizeFinal -= new FileInfo(filesOnDiskWithoutLast[0].Path).Length;

                    if (!fake)
                    {
                        // Files go to the recycle bin rather than being erased, and only error
                        // dialogs are shown.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(filesOnDiskWithoutLast[0].Path, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                        BBLog.Info(MethodBase.GetCurrentMethod(), "Remove file to trash bin {0}", filesOnDiskWithoutLast[0].Path);
                        recordsList.Remove(filesOnDiskWithoutLast[0].Path);
                    }
                    filesOnDiskWithoutLast.RemoveAt(0);
                    count++;
                }                                
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", count);
                return count;
            }
            catch(Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
            }
            return count;
        }

        /// <summary>
        /// With checkDiskLimit, first trims files to the configured disk limit when that option is
        /// on, then drops entries whose file and project are both gone; in every case it then saves
        /// the list and refreshes videoList.
        /// </summary>
        private void UpdateRecordsList(bool checkDiskLimit = false)
        {
            if (checkDiskLimit) //checkDiskLimit
            {
                if (app.settings.LimitDiskSpace)
                {
                    int res = RemoveFilesOnDisk(app.settings.LimitDiskSpaceSize, false);
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Removed " + res + " files due to Limit");
                }

                this.ClearRecordingListAndCheckNewRecording();
            }
            
            recordsList.Save(false);            

            // The ShowFeedback flag is cleared and saved as soon as the list holds at least one
            // recording, so this runs only once.
            if (app.commonSettings.ShowFeedback && recordsList.files.Count > 0)
            {
                app.commonSettings.ShowFeedback = false;
                app.commonSettings.Save(true);
            }
            videoList.UpdateRecordsList(recordsList);            
        }

        /// <summary>
        /// Gives every untitled entry a numbered default title, counting movies and screenshots
        /// separately and restarting both counters at 1 on each new calendar day. Example: one day
        /// holding two movies and one screenshot yields movie titles numbered 1 and 2 and
        /// screenshot title 1, formatted from the resource strings.
        /// </summary>
        private void SetRecordListDefaultTitles()
        {            
            var files = new List<BBRecordingInfo>();
            foreach (var file in recordsList.files)
            {
                if (string.IsNullOrEmpty(file.Title))
                {
                    files.Add(file);
                }
            }

            // Sorting compares only the date part, so entries from the same day stay grouped
            // together for the counter reset below.
            files.Sort((x, y) =>
            {
                return DateTime.Compare(x.CreationTime.Date, y.CreationTime.Date);
            });

            var prevDay = DateTime.MinValue;
            int movieCounter = 1;
            int screenshotCounter = 1;
            foreach (var file in files)
            {
                var currentDay = file.CreationTime.Date;
                if (prevDay != currentDay)
                {
                    movieCounter = 1;
                    screenshotCounter = 1;
                    prevDay = currentDay;
                }
                // A negative Duration marks a screenshot; zero or more is treated as a movie.
                if (file.Duration < 0)
                {
                    file.Title = string.Format(Properties.Resources.Default_Screenshot_Title, screenshotCounter);
                    screenshotCounter++;
                }
                else
                {
                    file.Title = string.Format(Properties.Resources.Default_Movie_Title, movieCounter);
                    movieCounter++;
                }
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// Combo indexes 0, 1 and 2 map to yes, no and when-moving; any other index leaves the mode
        /// unchanged but still signals a change.
        /// </summary>
        private void cbxCursorRecording_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbxCursorRecording.SelectedIndex == 0) app.settings.rcmRecordCursorMode = TRecordCursorModesCore.rcm_Yes;
            if (cbxCursorRecording.SelectedIndex == 1) app.settings.rcmRecordCursorMode = TRecordCursorModesCore.rcm_No;
            if (cbxCursorRecording.SelectedIndex == 2) app.settings.rcmRecordCursorMode = TRecordCursorModesCore.rcm_WhenMoving;

            OnSettingChanged();
        }

        private void cbxGameSwitching_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            app.settings.GameSwitching = cbxGameSwitching.SelectedIndex;
            OnSettingChanged();
        }

        private void cbxLogLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The combo index is cast straight to BBLogLevel, so the item order must match the
            // enum order; the new level is applied at once, and OnSettingChanged is not called.
            app.settings.LogLevel = (BBLogLevel)cbxLogLevel.SelectedIndex;
            BBLog.SetLevel(app.settings.LogLevel);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #region Clips processing        
        /// <summary>
        /// Clip saving counts as active while fewer clips are done than the total.
        /// </summary>
        private bool IsClipsProcessingActive()
        {
            return ClipsCurrent < ClipsTotal;
        }

        private void RecordingUITimer_Tick(object sender, EventArgs e)
        {
            UpdateRecordingWarningTime();
            CheckSpaceOnDisk();
        }

        private void UpdateRecordingWarningTime()
        {
            //update counter         
            var dif = DateTime.Now - recordStartTime;
            // Text is rewritten only when the seconds component of the elapsed time changes, so
            // ticks within the same second leave it alone.
            if (dif.Seconds != lastRecordingTime.Seconds)
            {
                // Custom TimeSpan formats require the colons to be escaped.
                tbRecordingWarningTime.Text = dif.ToString("hh\\:mm\\:ss");
                tbRecordingWarningShortcut.Text = string.Format(Properties.Resources.OR_PRESS_TO_STOP_U, HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)]));

                lastRecordingTime = dif;
            }
        }

        /// <summary>
        /// Shows exactly one of three banners: clip-saving progress while clips are processing, the
        /// stopping banner in FinishingState, and otherwise the elapsed-time banner. Example
        /// progress: 3 of 8 clips gives 37 percent after the int cast.
        /// </summary>
        private void UpdateRecordingWarning()
        {
            if (IsClipsProcessingActive())
            {
                brdRecordingProcessingWarningText.Text = string.Format(Properties.Resources.SAVING_CLIPS_U, (int)(ClipsCurrent * 100 / ClipsTotal));
                brdRecordingWarning.Visibility = Visibility.Hidden;
                brdStoppingRecordingWarning.Visibility = Visibility.Hidden;
                brdRecordingProcessingWarning.Visibility = Visibility.Visible;
            }
            else
            {
                if (currentState != BBGamesRecorderState.FinishingState)
                {
                    UpdateRecordingWarningTime();
                    brdRecordingWarning.Visibility = Visibility.Visible;
                    brdStoppingRecordingWarning.Visibility = Visibility.Hidden;
                    brdRecordingProcessingWarning.Visibility = Visibility.Hidden;
                }
                else
                {
                    brdRecordingWarning.Visibility = Visibility.Hidden;
                    brdStoppingRecordingWarning.Visibility = Visibility.Visible;
                    brdRecordingProcessingWarning.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion Clips processing

        private void btnStopRecording_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            StopFullscreenRecording();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        
        private void ShowRecordingWarning(bool show)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter show {0}", show);
            UpdateRecordingWarning();

            // Clip processing forces the overlay on regardless of the requested value; the overlay
            // and MainTabControl are always set to opposite visibility.
            if (IsClipsProcessingActive())
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Set show to true");
                show = true;
            }
            gridRecordingWarning.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            MainTabControl.Visibility = show ? Visibility.Hidden : Visibility.Visible;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        
        #endregion Other

        private void udSeconds_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (udSeconds.Value.HasValue)
            {
                // The nullable up-down value is truncated to an int; an empty box leaves the
                // setting unchanged.
                app.settings.SaveLastSeconds = (int)udSeconds.Value.Value;
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #region Bottom Panel
        private void lblViewTheHelp_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            BBUtils.NavigateWeb(BBConst.FBXPrimeWebUrl + "/support/");
        }

        private void pnlGoForums_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The forum link passes the stored user id and token as query parameters.
            BBUtils.NavigateWeb(app.fbxWeb.ServerUrl + "/forumlogin?id=" + app.commonSettings.FBXUserId + "&at=" + app.commonSettings.FBXToken);
        }
        private void pnlGoDiscord_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBUtils.NavigateWeb("https://discord.com/invite/example");
        }
        private void pnlGoTwitter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBUtils.NavigateWeb("https://twitter.com/example_app");
        }
        private void pnlGoFacebook_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBUtils.NavigateWeb("https://www.facebook.com/ExampleApp/");
        }
        private void lblSendReport_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Settings are saved before the report is requested; a failure to grant foreground
            // permission to the log server is only logged and does not stop the report.
            SaveSettings(false);
            if (!BBUtils.win32AllowSetForegroundWindow(BBLog.GetServer()))
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed win32AllowSetForegroundWindow");
            }            
            // Email is filled in only when user details exist and are not marked as a fake email;
            // the footer uses null-conditional access, so missing details leave its fields empty.
            string logParams = Newtonsoft.Json.JsonConvert.SerializeObject(new BBSendLogParams()
            {
                Email = app.fbxWeb.UserDetails != null && !app.fbxWeb.UserDetails.FakeEmail ? app.fbxWeb.UserDetails.Email : null,
                TextBottom = string.Format("Sent from:\r\nEmail: {0}\r\nUserId: {1}\r\nIsGuest: {2}",
                    app.fbxWeb.UserDetails?.Email,
                    app.fbxWeb.UserDetails?.UserId,
                    app.fbxWeb.UserDetails?.Guest)
            });
            BBLog.Notify(BBLogNotify.ShowSendReport, logParams);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion Bottom Panel

        /// <summary>
        /// Unlike the other HUD checkboxes, this one does not re-run AlignHUDInUI.
        /// </summary>
        private void cbHUDShowInfo_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.HUDShowInfo = cbHUDShowInfo.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
