/*
 * Connects the main window's events and its controls' events to this class's handler methods:
 * window lifecycle, tray menu, tabs, video, audio, streaming, webcam, hotkey, HUD, folder,
 * appearance, help-link and recordings-library controls. ConnectLayoutEvents is the only method,
 * and it only subscribes handlers; no handler runs until its control raises the event. Several
 * controls share one handler, so those handlers must tell the source apart from their arguments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using BBGamesRecorderCore;
using BBGamesRecorderCore.WPFBugFixes;
using PelnoRo;
using BBAudioCore;
using System.Windows.Media.Animation;
using Syncfusion.Windows.Shared;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using System.Web;
using Microsoft.Web.WebView2.Wpf;
using System.Deployment.Application;
using System.Windows.Media.Effects;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Newtonsoft.Json;
using System.Security.Principal;
using System.Windows.Documents;
using System.Windows.Markup;
using FBXPlayerCore;
using System.Media;
using IxdeRix.Properties;

namespace IxdeRix
{
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        /// <summary>
        /// Attaches every window, tray, settings and recordings handler. Each line uses +=, so a
        /// second call would attach every handler twice and each click would run twice. Call it
        /// once, after InitializeComponent and the tray item lookup have assigned the fields; any
        /// field still null here throws NullReferenceException.
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // WPF raises Closing before Closed whatever order these lines subscribe in. Only
            // Closing can still stop the close, through its CancelEventArgs; by the time Closed
            // runs, the window is already going away.
            ContentRendered += ChromelessWindow_ContentRendered;
            Activated += ChromelessWindow_Activated;
            Deactivated += ChromelessWindow_Deactivated;
            Closed += ChromelessWindow_Closed;
            Closing += ChromelessWindow_Closing;
            StateChanged += ChromelessWindow_StateChanged;
            SizeChanged += ChromelessWindow_SizeChanged;
            LocationChanged += ChromelessWindow_LocationChanged;
            KeyDown += ChromelessWindow_KeyDown;

            // Tray items are wired here, next to the window events, so they use the same
            // lookup-then-connect order as the rest of the method.
            trayStopRecording.Click += trayStopRecording_Click;
            trayShowFBX.Click += trayShowFBX_Click;
            trayViewCaptures.Click += trayViewCaptures_Click;
            trayExit.Click += trayExit_Click;

            // In WPF, SelectionChanged is a bubbling routed event. MainTabControl_SelectionChanged
            // may therefore also be called for any ComboBox or ListBox inside a tab page, such as
            // cbxVideo. In that case sender is MainTabControl and e.OriginalSource is the inner
            // control.
            MainTabControl.SelectionChanged += MainTabControl_SelectionChanged;
            lbTabSettings.SelectionChanged += lbTabSettings_SelectionChanged;

            // Checked fires only when a toggle becomes checked. Turning one of these off raises
            // Unchecked, which is not subscribed here.
            btnGameMode.Checked += btnGameMode_Checked;
            btnFullscreenMode.Checked += btnFullscreenMode_Checked;
            runFullscreenDualGPUWarning.MouseLeftButtonUp += runFullscreenDualGPUWarning_MouseLeftButtonUp;

            // From here on, SelectionChanged also fires when code sets SelectedIndex or
            // SelectedItem. Filling these combo boxes from saved settings therefore calls their
            // handlers too.
            cbxVideo.SelectionChanged += cbxVideo_SelectionChanged;
            lblDownloadX264.MouseLeftButtonUp += lblDownloadX264_MouseLeftButtonUp;
            cbxResolution.SelectionChanged += cbxResolution_SelectionChanged;
            cbxFPS.SelectionChanged += cbxFPS_SelectionChanged;
            cbxQuality.SelectionChanged += cbxQuality_SelectionChanged;
            cbxFrameRateMode.SelectionChanged += cbxFrameRateMode_SelectionChanged;
            // Click is raised by user interaction, not by setting IsChecked in code. Loading saved
            // values into these check boxes does not call their Click handlers, but a click does.
            cbFacebookGameroomHookAllowed.Click += cbFacebookGameroomHookAllowed_Click;
            cbVideoDisableAsynchronousEvents.Click += cbVideoDisableAsynchronousEvents_Click;
            cbStretchVideo.Click += cbStretchVideo_Click;
            cbGOPLength.SelectionChanged += cbGOPLength_SelectionChanged;
            cbNvEncSupportPsychoAQ.Click += cbNvEncSupportPsychoAQ_Click;
            cbNvEncSupportLookAhead.Click += cbNvEncSupportLookAhead_Click;
            cbUseSharedSurfaces.Click += cbUseSharedSurfaces_Click;

            cbSoundSrcMic.Click += cbSoundSrcMic_Click;
            cbxSoundSrcMic.SelectionChanged += cbxSoundSrcMic_SelectionChanged;
            // ValueChanged fires for every step, including each step while dragging the thumb. The
            // paired DragCompleted handler gives a single call when the drag ends.
            slSoundSrcMic.ValueChanged += slSoundSrcMic_ValueChanged;
            slSoundSrcMic.DragCompleted += slider_DragCompleted;
            cbSoundSrcMicNoiseReduction.Click += cbSoundSrcMicNoiseReduction_Click;
            cbxSoundSrcMicNoiseReductionModel.SelectionChanged += cbxSoundSrcMicNoiseReductionModel_SelectionChanged;
            slSoundSrcMicNoiseReductionRate.ValueChanged += slSoundSrcMicNoiseReductionRate_ValueChanged;
            // A plain += MouseLeftButtonDown subscription is skipped for presses that an inner
            // element, such as the slider's Thumb, has already marked handled. Thumb drags are
            // caught separately by the two AddHandler calls below.
            slSoundSrcMicNoiseReductionRate.MouseLeftButtonDown += slider_MouseLeftButtonDown;
            // AddHandler with Thumb.DragStartedEvent catches the drag event as it bubbles up from
            // the Thumb inside the slider's template. This works even when the slider type exposes
            // no drag event of its own.
            slSoundSrcMicNoiseReductionRate.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(slider_DragStarted));
            slSoundSrcMicNoiseReductionRate.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(slider_DragCompleted));
            cbPushToTalk.Click += cbPushToTalk_Click;
            // A hotkey editor's ValueChanged signals that a new key combination was entered for
            // push-to-talk.
            hkPushToTalk.ValueChanged += hkPushToTalk_ValueChanged;
            cbxSoundSrcAsioL.SelectionChanged += cbxSoundSrcAsioL_SelectionChanged;
            cbxSoundSrcAsioR.SelectionChanged += cbxSoundSrcAsioR_SelectionChanged;
            cbSoundSrcPC.Click += cbSoundSrcPC_Click;
            // rbSoundSrcPCSystem and rbSoundSrcPCGame have separate Click handlers. A click on one
            // radio button unchecks the other in its group without raising that other button's
            // Click.
            rbSoundSrcPCSystem.Click += rbSoundSrcPCSystem_Click;
            cbxSoundSrcPC.SelectionChanged += cbxSoundSrcPC_SelectionChanged;
            slSoundSrcPC.ValueChanged += slSoundSrcPC_ValueChanged;
            slSoundSrcPC.DragCompleted += slider_DragCompleted;
            rbSoundSrcPCGame.Click += rbSoundSrcPCGame_Click;
            slSoundSrcGame.ValueChanged += slSoundSrcGame_ValueChanged;
            slSoundSrcGame.DragCompleted += slider_DragCompleted;
            cbSoundsSeparateTracks.Click += cbSoundsSeparateTracks_Click;

            btnStreamEnable.Click += btnStreamEnable_Click;
            // The Twitch, YouTube and custom radio buttons all use rbStream_Click, and their three
            // labels all use lblStream_MouseLeftButtonUp. Each handler must check sender to know
            // which service was chosen. For example, a click on lblStreamYouTube arrives with
            // sender set to that label.
            rbStreamTwitch.Click += rbStream_Click;
            lblStreamTwitch.MouseLeftButtonUp += lblStream_MouseLeftButtonUp;
            btnStreamTwitchPermission.Click += btnStreamTwitchPermission_Click;
            rbStreamYouTube.Click += rbStream_Click;
            lblStreamYouTube.MouseLeftButtonUp += lblStream_MouseLeftButtonUp;
            btnStreamYouTubePermission.Click += btnStreamYouTubePermission_Click;
            btnStreamYouTubeSettings.Click += btnStreamYouTubeSettings_Click;
            rbStreamCustom.Click += rbStream_Click;
            lblStreamCustom.MouseLeftButtonUp += lblStream_MouseLeftButtonUp;
            // TextChanged fires on every keystroke and on any text set in code. Typing a
            // 20-character key therefore makes about 20 calls.
            edtStreamCustomServer.TextChanged += edtStreamCustomServer_TextChanged;
            edtStreamCustomKey.TextChanged += edtStreamCustomKey_TextChanged;
            lblStreamToFacebooLink.MouseLeftButtonUp += lblStreamToFacebooLink_MouseLeftButtonUp;
            rbStreamBitrateAdaptive.Click += rbStreamBitrateAdaptive_Click;
            rbStreamBitrateCustom.Click += rbStreamBitrateCustom_Click;
            cbxStreamBitrateCustom.SelectionChanged += cbxStreamBitrateCustom_SelectionChanged;
            cbStreamSaveRecording.Click += cbStreamSaveRecording_Click;
            // The two up-down controls report every value change, whether it comes from typing,
            // the spin buttons or code.
            udRTMPStreamDelay.ValueChanged += udRTMPStreamDelay_ValueChanged;
            udRTMPOutputBitrateLimitKbps.ValueChanged += udRTMPOutputBitrateLimitKbps_ValueChanged;

            // lblRecordWebcamLink2 and btnTestRegionSelection, wired further down, are the only
            // controls here whose handlers do not follow the control-name pattern.
            btnRecordWebcam.Click += btnRecordWebcam_Click;
            lblRecordWebcamLink2.MouseLeftButtonUp += TestWebcamClick;
            cbxWebcamSource.SelectionChanged += cbxWebcamSource_SelectionChanged;
            cbShowWebcamWhileRecording.Click += cbShowWebcamWhileRecording_Click;
            cbWebcamRotate180.Click += cbWebcamRotate180_Click;
            cbWebcamWide.Click += cbWebcamWide_Click;
            slWebcamOpacity.ValueChanged += slWebcamOpacity_ValueChanged;
            slWebcamOpacity.MouseLeftButtonDown += slider_MouseLeftButtonDown;
            // The webcam opacity slider uses the same three-part wiring as the noise-reduction
            // slider: mouse down, Thumb drag start and Thumb drag end.
            slWebcamOpacity.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(slider_DragStarted));
            slWebcamOpacity.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(slider_DragCompleted));
            cbWebcamOptimiseFormat.Click += cbWebcamOptimiseFormat_Click;
            cbxWebcamFormat.SelectionChanged += cbxWebcamFormat_SelectionChanged;
            cbUseChromaKey.Click += cbUseChromaKey_Click;
            // The green, red and blue buttons share btnChromakeyColor_Click, so sender decides
            // which colour applies. A click on btnChromakeyRed passes that button.
            btnChromakeyGreen.Click += btnChromakeyColor_Click;
            btnChromakeyRed.Click += btnChromakeyColor_Click;
            btnChromakeyBlue.Click += btnChromakeyColor_Click;
            slChromaKeySensitivity.ValueChanged += slChromaKeySensitivity_ValueChanged;
            slChromaKeySensitivity.MouseLeftButtonDown += slider_MouseLeftButtonDown;
            // The chroma key sensitivity slider uses the same Thumb routed-event wiring as the
            // other opacity and rate sliders.
            slChromaKeySensitivity.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(slider_DragStarted));
            slChromaKeySensitivity.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(slider_DragCompleted));
            rbChromakeyNoBackground.Click += rbChromakeyNoBackground_Click;
            rbChromakeyImageBackground.Click += rbChromakeyImageBackground_Click;
            btnChromakeyBackground.Click += btnChromakeyBackground_Click;

            // Each shortcut editor has its own handler, except marker: hkMarker2, further down,
            // also uses hkMarker_ValueChanged.
            hkRecord.ValueChanged += hkRecord_ValueChanged;
            hkPause.ValueChanged += hkPause_ValueChanged;
            hkClips.ValueChanged += hkClips_ValueChanged;
            hkScreenshot.ValueChanged += hkScreenshot_ValueChanged;
            hkMarker.ValueChanged += hkMarker_ValueChanged;
            hkMuteMicrophone.ValueChanged += hkMuteMicrophone_ValueChanged;
            hkRadialMenu.ValueChanged += hkRadialMenu_ValueChanged;

            // HUD check boxes react only to user clicks, following the Click rule above.
            cbHUDShowFPS.Click += cbHUDShowFPS_Click;
            cbHUDShowRecordingDuration.Click += cbHUDShowRecordingDuration_Click;
            cbHUDShowShortcutReminder.Click += cbHUDShowShortcutReminder_Click;
            cbHUDHide.Click += cbHUDHide_Click;
            cbHUDVisibleInRecording.Click += cbHUDVisibleInRecording_Click;
            cbHUDShowInfo.Click += cbHUDShowInfo_Click;
            edtHUDInset.ValueChanged += edtHUDInset_ValueChanged;
            esHUDPosition.ValueChanged += esHUDPosition_ValueChanged;

            // General recording and folder settings. The directory buttons each have their own
            // handler.
            cbxCursorRecording.SelectionChanged += cbxCursorRecording_SelectionChanged;
            cbxGameSwitching.SelectionChanged += cbxGameSwitching_SelectionChanged;
            udSeconds.ValueChanged += udSeconds_ValueChanged;
            btnSaveTo.Click += btnSaveTo_Click;
            btnLimitDiskSpace.Click += btnLimitDiskSpace_Click;
            btnScreenshotsDir.Click += btnScreenshotsDir_Click;
            btnExportsDir.Click += btnExportsDir_Click;
            btnVideoProjectsDir.Click += btnVideoProjectsDir_Click;
            cbxXCloseOption.SelectionChanged += cbxXCloseOption_SelectionChanged;
            cbxEditAutoSave.Click += cbxEditAutoSave_Click;
            // udKeepSpaceOnDisk is an up-down control, so its ValueChanged also fires when code
            // sets its value.
            udKeepSpaceOnDisk.ValueChanged += udKeepSpaceOnDisk_ValueChanged;

            // A second marker hotkey editor feeds the same handler as hkMarker. That handler can
            // tell the two apart only by sender.
            hkMarker2.ValueChanged += hkMarker_ValueChanged;

            // Region test and Chrome options. udChromeTopMargin reports every value change.
            btnTestRegionSelection.Click += TestRegionSelectionClick;
            cbChromeHookAllowed.Click += cbChromeHookAllowed_Click;
            udChromeTopMargin.ValueChanged += udChromeTopMargin_ValueChanged;

            // Appearance settings: background reset and choice, and panel opacity.
            btnResetBackground.Click += btnResetBackground_Click;
            btnSelectBackground.Click += btnSelectBackground_Click;
            udPanelOpacity.ValueChanged += udPanelOpacity_ValueChanged;

            // The custom home URL text box fires per keystroke, like the stream server and key
            // boxes.
            cbUseCustomHomeUrl.Click += cbUseCustomHomeUrl_Click;
            edtCustomHomeUrl.TextChanged += edtCustomHomeUrl_TextChanged;

            // Help, community, report and log-level controls. The panels and labels respond to
            // MouseLeftButtonUp, not Click.
            lblViewTheHelp.MouseLeftButtonUp += lblViewTheHelp_MouseLeftButtonUp;
            pnlGoForums.MouseLeftButtonUp += pnlGoForums_MouseLeftButtonUp;
            pnlGoDiscord.MouseLeftButtonUp += pnlGoDiscord_MouseLeftButtonUp;
            pnlGoTwitter.MouseLeftButtonUp += pnlGoTwitter_MouseLeftButtonUp;
            pnlGoFacebook.MouseLeftButtonUp += pnlGoFacebook_MouseLeftButtonUp;
            lblSendReport.MouseLeftButtonUp += lblSendReport_MouseLeftButtonUp;
            cbxLogLevel.SelectionChanged += cbxLogLevel_SelectionChanged;
            lblAttributions.MouseLeftButtonUp += lblAttributions_MouseLeftButtonUp;
            lblChangeLog.MouseLeftButtonUp += lblChangeLog_MouseLeftButtonUp;

            // The recordings list, player, image viewer and editor all raise CaptureAction into
            // the one CaptureAction method. Its sender shows which view started the action.
            videoList.SelectionChanged += videoList_SelectionChanged;
            videoList.CaptureAction += CaptureAction;
            videoPlayer.VolumeLevelChanged += videoPlayer_VolumeLevelChanged;
            videoPlayer.CaptureAction += CaptureAction;
            videoPlayer.VideoState += videoPlayer_VideoState;
            imageViewer.CaptureAction += CaptureAction;
            // The player and the editor have separate VolumeLevelChanged handlers, even though
            // both views share CaptureAction.
            videoEditor.VolumeLevelChanged += videoEditor_VolumeLevelChanged;
            videoEditor.CaptureAction += CaptureAction;
            videoEditor.VideoEditorAction += videoEditor_VideoEditorAction;
            videoEditor.TimelineScaleChanged += videoEditor_TimelineScaleChanged;

            // btnStopRecording_Click is a separate handler from trayStopRecording_Click, so the
            // window button and the tray item each reach stop recording through their own method.
            btnStopRecording.Click += btnStopRecording_Click;
        }
    }
}
