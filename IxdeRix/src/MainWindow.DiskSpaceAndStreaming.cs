/*
 * Handles part of the main window's settings screen. Most handlers copy one control's value into
 * app.settings and then call OnSettingChanged, logging entry and exit. While recording,
 * CheckSpaceOnDisk stops a fullscreen recording when free space on the save drive drops below the
 * configured reserve. It sets a flag so that DisplaySpaceOnDiskWarning shows the dialog now if the
 * window is active, or on a later call. Other helpers find an x264 executable in the custom data
 * folder and enable the adaptive streaming bitrate only when the encoder choice allows it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BBAudioCore;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo;
using BBStyle;
using FBXPlayerCore;
using Syncfusion.Windows.Shared;

namespace IxdeRix{
  public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm {
    #region Private methods

    private void OnInstallHookSuccess(BBGamesRecorderStateDetails stateDetails) {
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      // The pending warning is cleared only when the hook succeeds for the same game that failed
      // earlier, as compared through GetInstallHookGameInfo. A success for any other game leaves
      // the warning pending.
      if (stateDetails != null && InstallHookErrorWarningNeededOnActivate && GetInstallHookGameInfo(stateDetails) == InstallHookErrorGameInfo) {
        InstallHookErrorWarningNeededOnActivate = false;
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }
    private void hkPushToTalk_ValueChanged(object sender, RoutedEventArgs e) {
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      CheckHotkeyValue(sender as BBHotKey);
      app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.PushToTalk)] = BBKeyGesture.KeyGestureToString(hkPushToTalk.Value);
      OnSettingChanged();
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }

    private void cbPushToTalk_Click(object sender, RoutedEventArgs e){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      // Checked selects ptm, and unchecked selects Permanent. The mute-microphone label and hotkey
      // are disabled whenever push-to-talk is on.
      app.settings.mbMicrophoneBehaviour = cbPushToTalk.IsChecked.Value ? BBGamesRecorderCore.TMicrophoneBehaviourCore.ptm : BBGamesRecorderCore.TMicrophoneBehaviourCore.Permanent;
      lblMuteMicrophone.IsEnabled = !cbPushToTalk.IsChecked.Value;
      hkMuteMicrophone.IsEnabled = !cbPushToTalk.IsChecked.Value;
      OnSettingChanged();
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }

    private void runFullscreenDualGPUWarning_MouseLeftButtonUp(object sender, MouseButtonEventArgs e){
      BBUtils.NavigateWeb(BBConst.FBXPrimeWebUrl + "/support/recording/dualgpufix/");
    }
    private void cbUseSharedSurfaces_Click(object sender, RoutedEventArgs e){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      app.settings.bVideoUseSharedSurfaces = cbUseSharedSurfaces.IsChecked.Value;
      OnSettingChanged();
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }
    private void udKeepSpaceOnDisk_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      if (udKeepSpaceOnDisk.Value.HasValue) {
        // The up-down holds megabytes, and the setting holds bytes. For example, 500 becomes 500 *
        // 1024 * 1024 = 524,288,000. The cast to Int64 comes first, so the multiplication runs in
        // 64 bits. An empty value leaves the setting untouched and raises no change.
        app.settings.KeepSpaceOnDisk = (Int64)udKeepSpaceOnDisk.Value.Value * 1024 * 1024;
        OnSettingChanged();
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }

    private void cbStreamSaveRecording_Click(object sender, RoutedEventArgs e){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      app.settings.bRTMPSaveToFile = cbStreamSaveRecording.IsChecked.Value;
      OnSettingChanged();
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }
    // lblRenewSubscription
    private void lblRenewSubscription_MouseLeftButtonUp(object sender, MouseButtonEventArgs e){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter HasRenewSubscriptionLink = {0}", HasRenewSubscriptionLink);
      if(HasRenewSubscriptionLink){
        BBUtils.NavigateWeb(app.fbxWeb.UserDetails.LicenceLastOrderPaymentLink);
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }

    private void CheckSpaceOnDisk(){
      // A reserve of zero or less turns the check off. For example, with a 500 MB reserve, 400 MB
      // of free space stops the recording.
      if(currentState == BBGamesRecorderState.Recording && app.settings.KeepSpaceOnDisk > 0){
        try{
          DriveInfo driveInfo = new DriveInfo(GetSavePathDriveLetter());
          if(driveInfo.TotalFreeSpace < app.settings.KeepSpaceOnDisk){
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Not enough space on disk, stop recording (free space: {0}, keep space: {1})", driveInfo.TotalFreeSpace, app.settings.KeepSpaceOnDisk);
            StopFullscreenRecording();
            // The flag is set before DisplaySpaceOnDiskWarning is called because that method
            // returns at once when the flag is false. If the window is inactive, the flag stays
            // set so a later call can still show the warning.
            SpaceOnDiskWarningNeededOnActivate = true;
            if(IsActive){
              DisplaySpaceOnDiskWarning();
            }
          }
        } catch(System.Exception exception){
          BBLog.ExceptionD(MethodInfo.GetCurrentMethod(), exception);
        }
      }
    }
    private void DisplaySpaceOnDiskWarning(){
      if(!SpaceOnDiskWarningNeededOnActivate){
        return;
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      // Clearing the flag before the dialog opens means each stop produces at most one warning.
      SpaceOnDiskWarningNeededOnActivate = false;

      BBDialog.Show(Properties.Resources.FBX_stopped_recording_insufficient_free_disk_space, Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Warning);
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }
    private bool IsX264ExeExists(){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      bool result = GetX264ExePath() != null;
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", result);
      return result;
    }
    private string GetX264ExePath(){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      string result = null;
      string folderPath = Path.Combine(BBSettings.GetCustomDataPath(), BBConst.VideolanX264Folder);
      if(Directory.Exists(folderPath)){
        DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
        // Returns the first .exe that GetFiles yields. The result is null when the folder is
        // missing or holds no .exe.
        result = directoryInfo.GetFiles("*.exe").Select(x => x.FullName).FirstOrDefault();
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", result);
      return result;
    }

    /// <summary>
    /// Adaptive bitrate is refused only for the FBv5 encoder combined with the x264 encoder type.
    /// Any other combination allows it.
    /// </summary>
    private bool IsStreamBitrateAdaptiveAllowed => app.settings.VideoEncoder != BBVideoEncoder.FBv5 || app.settings.i32FBv6EncoderType != (int)TFBv6VideoEncoderTypeCore.x264Encoder;
    private void UpdateStreamBitrateControls(){
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
      rbStreamBitrateAdaptive.IsEnabled = IsStreamBitrateAdaptiveAllowed;
      lblx264EncoderFixedBitrateWarning.Visibility = IsStreamBitrateAdaptiveAllowed ? Visibility.Hidden : Visibility.Visible;
      // When adaptive is not allowed, Custom is selected even if the saved mode is Adaptive. Only
      // the radio buttons change here, not the settings.
      if(IsStreamBitrateAdaptiveAllowed && app.settings.bmRTMPBitrateMode == TRTMPBitrateModeCore.Adaptive){
        rbStreamBitrateAdaptive.IsChecked = true;
      } else{
        rbStreamBitrateCustom.IsChecked = true;
      }
      BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
    }

    private bool UseNewVideoEncoders => BBUtils.IsWindows81OrHigher();

    #endregion Private methods

  }
}
