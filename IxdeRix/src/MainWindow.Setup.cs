/*
 * Loads stored settings into the main window's controls and rebuilds the video encoder, webcam and
 * account displays from the current state. SetupUI first runs SetupVideo, SetupAudio and
 * SetupWebcam, then fills the remaining controls, clamps and restores the window geometry, and
 * finishes with UpdateForm and AlignHUDInUI. holdUpdatingSettings is raised while all this runs.
 * UpdateUserState works out AccountState from fbxWeb.UserDetails, and OnAccountChanged then reads
 * that AccountState to choose which panels to show, so the two are meant to run in that order. The
 * two volume handlers keep the player and the editor on one shared master volume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using Syncfusion.Windows.Shared;

namespace IxdeRix {
	public partial class MainWindow: ChromelessWindow, IGUIInteraction, IFBXWebComm {
		/// <summary>
		/// Passing skipLocationSet as true leaves the saved position and size unapplied, but
		/// WindowState and the three window event handlers below still run.
		/// </summary>
		private void SetupUI(bool skipLocationSet = false) {
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			// The flag stays raised until just before the exit log, so everything assigned in
			// between runs while it is true.
			holdUpdatingSettings = true;
			SetupVideo();
			SetupAudio();
			SetupWebcam();
			string s = Properties.Resources.Recordings_folder_size_not_limited;
			// When a limit is set, LimitDiskSpaceSize is formatted into the "limited" resource
			// text; otherwise the "not limited" text stays.
			if(app.settings.LimitDiskSpace) {
				s = string.Format(Properties.Resources.Recordings_folder_size_limited, app.settings.LimitDiskSpaceSize);
			}
			tbLimitDiskSpace.Text = s;
			SetQualityFromSettings(app.settings.Quality);
			SetResolution();
			SetFrameRateMode();
			edtSaveTo.Text = app.settings.SavePath;
			OnSavePathChanged();
			edtScreenshotsDir.Text = app.settings.ScreenshotPath;
			edtExportsDir.Text = app.settings.ExportPath;
			// Each hotkey follows the same pattern: parse the stored string into a gesture, then
			// call its ValueChanged handler by hand with null event args, so the handlers must
			// accept a null e.
			hkRecord.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)]);
			hkRecord_ValueChanged(hkRecord, null);
			hkPause.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.PAUSE)]);
			hkPause_ValueChanged(hkPause, null);
			hkScreenshot.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.CAPTUREFRAME)]);
			hkScreenshot_ValueChanged(hkScreenshot, null);
			hkClips.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.SAVENLASTSECONDS)]);
			hkClips_ValueChanged(hkClips, null);
			hkMarker.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Add_Marker)]);
			// hkMarker2 gets the same gesture as hkMarker, so both controls show one marker
			// shortcut.
			hkMarker2.Value = hkMarker.Value;
			hkMarker_ValueChanged(hkMarker, null);
			hkMuteMicrophone.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Mute_Microphone)]);
			hkMuteMicrophone_ValueChanged(hkMuteMicrophone, null);
			hkRadialMenu.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Radial_Menu)]);
			hkRadialMenu_ValueChanged(hkRadialMenu, null);
			// The enum value is used directly as the list index, so the combo items must stay in
			// the same order as the LogLevel enum.
			cbxLogLevel.SelectedIndex = (int)app.settings.LogLevel;
			cbHUDShowFPS.IsChecked = app.settings.HUDShowFPS;
			cbHUDShowRecordingDuration.IsChecked = app.settings.HUDShowRecordingDuration;
			cbHUDShowShortcutReminder.IsChecked = app.settings.HUDShowShortcutReminder;
			cbHUDShowInfo.IsChecked = app.settings.HUDShowInfo;
			cbHUDHide.IsChecked = !app.settings.HUDShow;
			udSeconds.Value = app.settings.SaveLastSeconds;
			edtHUDInset.Value = app.settings.HUDInset;
			// This cast relies on HUDPosition sharing numeric values with BBEdgeSelectorEdge.
			esHUDPosition.Edge = (BBEdgeSelectorEdge)app.settings.HUDPosition;
			// CapturedApp maps to index 0 and Desktop to index 1; any other mode falls to index 2.
			if(app.settings.rcmRecordCursorMode == TRecordCursorModesCore.CapturedApp) {
				cbxCursorRecording.SelectedIndex = 0;
			} else if(app.settings.rcmRecordCursorMode == TRecordCursorModesCore.Desktop) {
				cbxCursorRecording.SelectedIndex = 1;
			} else {
				cbxCursorRecording.SelectedIndex = 2;
			}
			cbxGameSwitching.SelectedIndex = app.settings.GameSwitching;
			cbHUDVisibleInRecording.IsChecked = app.settings.HUDVisibleInRecording;
			tbVersion.Text = string.Format(Properties.Resources.Version_num_c, ProductVersion);
			// The saved rectangle is clamped in place, so the corrected values stay in
			// commonSettings. Example: a 1920-wide virtual screen at left 0 with a saved width of
			// 2500 and X of 300 gives width 1920, then X = min(300, 0) = 0, then max(0, 0) = 0.
			if(!skipLocationSet && app.commonSettings.MainWindowRect.Width > 0 && app.commonSettings.MainWindowRect.Height > 0) {
				app.commonSettings.MainWindowRect.Width = Math.Min(app.commonSettings.MainWindowRect.Width, SystemParameters.VirtualScreenWidth);
				app.commonSettings.MainWindowRect.Height = Math.Min(app.commonSettings.MainWindowRect.Height, SystemParameters.VirtualScreenHeight);
				app.commonSettings.MainWindowRect.X = Math.Min(app.commonSettings.MainWindowRect.X, SystemParameters.VirtualScreenWidth - app.commonSettings.MainWindowRect.Width);
				app.commonSettings.MainWindowRect.Y = Math.Min(app.commonSettings.MainWindowRect.Y, SystemParameters.VirtualScreenHeight - app.commonSettings.MainWindowRect.Height);
				app.commonSettings.MainWindowRect.X = Math.Max(app.commonSettings.MainWindowRect.X, SystemParameters.VirtualScreenLeft);
				app.commonSettings.MainWindowRect.Y = Math.Max(app.commonSettings.MainWindowRect.Y, SystemParameters.VirtualScreenTop);
				WindowStartupLocation = WindowStartupLocation.Manual;
				Left = app.commonSettings.MainWindowRect.Left;
				Top = app.commonSettings.MainWindowRect.Top;
				Width = app.commonSettings.MainWindowRect.Width;
				Height = app.commonSettings.MainWindowRect.Height;
				// These record the position just applied.
				lastWindowLeft = Left;
				lastWindowTop = Top;
			}
			WindowState = app.commonSettings.MainWindowState;
			// The handlers are called with null sender and args to bring state-, size- and
			// location-dependent UI in line with the restored window.
			ChromelessWindow_StateChanged(null, null);
			ChromelessWindow_SizeChanged(null, null);
			ChromelessWindow_LocationChanged(null, null);
			cbChromeHookAllowed.IsChecked = app.settings.bChromeHookAllowed2;
			udChromeTopMargin.Value = app.settings.ChromeHookMargin.Top;
			cbFacebookGameroomHookAllowed.IsChecked = app.settings.bFacebookGameroomHookAllowed;
			// The GOP item is found by comparing each item's string content with
			// GOPLength.ToString(); if nothing matches, the first item is used.
			ComboBoxItem cbiGOPLength = cbGOPLength.Items.Cast<ComboBoxItem>().FirstOrDefault(x => x.Content as string == app.settings.GOPLength.ToString());
			cbGOPLength.SelectedItem = cbiGOPLength == null ? cbGOPLength.Items[0] : cbiGOPLength;
			cbStretchVideo.IsChecked = app.settings.bDisablePaddingForFinalImage;
			app.settings.bMSMFEncoderDisableAsynchronousEvents = true; //always disable
			// Both toggles come from one capture mode, so at most one is checked, and neither is
			// checked for any other mode.
			btnGameMode.IsChecked = app.settings.gcmGlobalCaptureMode == TGlobalCaptureModesCore.D3D9;
			btnFullscreenMode.IsChecked = app.settings.gcmGlobalCaptureMode == TGlobalCaptureModesCore.Fullscreen;
			// The region flag is reset to false on every setup, whatever was stored.
			app.settings.bFullscreenCaptureRegion = false;
			cbNvEncSupportPsychoAQ.IsChecked = app.settings.VideoNvEncPsychoAQ;
			cbNvEncSupportLookAhead.IsChecked = app.settings.VideoNvEncLookAhead;
			cbUseSharedSurfaces.IsChecked = app.settings.bVideoUseSharedSurfaces;
			cbWebcamOptimiseFormat.IsChecked = app.settings.WebcamOptimiseFormat;
			UpdateWebcamFormatVisibility();
			edtStreamCustomServer.Text = app.settings.StreamingCustomServerUrl;
			edtStreamCustomKey.Text = app.secureSettings.StreamingCustomKey;
			UpdateStreamBitrateControls();
			// Item 3 is the default, and the loop keeps the last item whose number is at or below
			// the stored bitrate. For items 1000, 2500, 4000 and 6000, a bitrate of 3000 picks
			// 2500. A bitrate below every item leaves item 3. The list must hold at least four
			// items, each a numeric string that uint.Parse accepts.
			object oCustomValue = cbxStreamBitrateCustom.Items[3];
			foreach(var item in cbxStreamBitrateCustom.Items) {
				if(uint.Parse(((ComboBoxItem)item).Content as string) <= app.settings.ui32RTMPBitrate) {
					oCustomValue = item;
				}
			}
			cbxStreamBitrateCustom.SelectedItem = oCustomValue;
			// Milliseconds become whole seconds with Math.Round's default to-even rounding, so
			// 2500 ms shows as 2 and 3500 ms as 4.
			udRTMPStreamDelay.Value = Math.Round((double)app.settings.ui64RTMPPrebufferStreamMs / 1000);
			udRTMPOutputBitrateLimitKbps.Value = app.settings.ui32RTMPOutputBitrateLimitKbps;
			cbStreamSaveRecording.IsChecked = app.settings.bRTMPSaveToFile;
			cbUseChromaKey.IsChecked = app.settings.bUseChromaKeying;
			// The stored sensitivity is scaled by 100 for the slider, so 0.35 shows as 35.
			slChromaKeySensitivity.Value = app.settings.fChromaKeyingSensitivity * 100;
			// Only red and blue are matched exactly; any other stored colour checks the green
			// button.
			if(app.settings.ChromakeyColor == Colors.Red) {
				btnChromakeyRed.IsChecked = true;
			} else if(app.settings.ChromakeyColor == Colors.Blue) {
				btnChromakeyBlue.IsChecked = true;
			} else {
				btnChromakeyGreen.IsChecked = true;
			}
			// The image option is checked only when it is enabled and a background image is
			// actually returned, and the no-background option is always its opposite.
			rbChromakeyImageBackground.IsChecked = app.settings.UseChromakeyBackground && app.settings.GetChromakeyBackground() != null;
			rbChromakeyNoBackground.IsChecked = !rbChromakeyImageBackground.IsChecked;
			/* Editor - General */
			edtVideoProjectsDir.Text = app.editorSettings.ProjectsFolder;
			videoPlayer.VolumeLevel = app.editorSettings.MasterVolume;
			/* General */
			PanelOpacity = app.commonSettings.PanelOpacity;
			// Opacity is shown as a rounded percentage, so 0.456 displays as 46.
			udPanelOpacity.Value = Math.Round(PanelOpacity * 100);
			UpdateCustomBackground();
			cbxXCloseOption.SelectedIndex = app.commonSettings.XCloseOption;
			cbUseCustomHomeUrl.IsChecked = app.commonSettings.UseCustomHomeUrl;
			edtCustomHomeUrl.Text = app.commonSettings.CustomHomeUrl;
			/* Editor - General */
			cbxEditAutoSave.IsChecked = app.editorSettings.EditAutoSave;
			// The stored value is divided by 1024 twice, so 2147483648 shows as 2048.
			udKeepSpaceOnDisk.Value = app.settings.KeepSpaceOnDisk/1024/1024;
			// These run once every control holds its loaded value, before the hold flag is
			// cleared.
			UpdateForm();
			AlignHUDInUI();
			holdUpdatingSettings = false;

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		/// <summary>
		/// Each volume handler stores the control's level as an int, which truncates (57.8 becomes
		/// 57), and pushes it to the other control so player and editor stay equal.
		/// </summary>
		private void videoPlayer_VolumeLevelChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			app.editorSettings.MasterVolume = (int)videoPlayer.VolumeLevel;
			videoEditor.VolumeLevel = app.editorSettings.MasterVolume;
		}

		private void videoEditor_VolumeLevelChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
			app.editorSettings.MasterVolume = (int)videoEditor.VolumeLevel;
			videoPlayer.VolumeLevel = app.editorSettings.MasterVolume;
		}

		/// <summary>
		/// AccountState starts as Free and stays Free when there are no user details, or when an
		/// active licence is neither Lifetime nor Subscription. The guest and free-tier branches
		/// are reached only for licences that are not Active.
		/// </summary>
		private void UpdateUserState() {
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			AccountState = FBXAccountState.Free;
			if(app.fbxWeb.UserDetails != null) {
				if(app.fbxWeb.UserDetails.LicenceState == BBLicenceStates.Active) {
					if(app.fbxWeb.UserDetails.LicenceType == BBLicenceType.Lifetime) {
						AccountState = FBXAccountState.ProLifetime;
					} else if(app.fbxWeb.UserDetails.LicenceType == BBLicenceType.Subscription) {
						AccountState = FBXAccountState.ProSubscriber;
						// The past-due moment is converted to local time and shown in the short
						// date pattern "d".
						AccountLicencePastdueLabel = app.fbxWeb.UserDetails.LicencePastdue.ToLocalTime().ToString("d");
						AccountLicenceRecurringEnabled = app.fbxWeb.UserDetails.LicenceRecurringEnabled;
						// A notice is needed when auto-renewal is off and the licence lapses
						// within two months. A lapse 45 days away gives true, because now plus two
						// months is later; a lapse 90 days away gives false.
						AccountSubscriptionNoticeNeeded = !AccountLicenceRecurringEnabled
							&& DateTime.UtcNow.AddMonths(2) >= app.fbxWeb.UserDetails.LicencePastdue;
					}
				} else if(app.fbxWeb.UserDetails.Guest) {
					AccountState = FBXAccountState.Guest;
				} else if(app.fbxWeb.UserDetails.LicenceState == BBLicenceStates.FreeTier
					|| app.fbxWeb.UserDetails.LicenceState == BBLicenceStates.Pastdue) {
					if(app.fbxWeb.UserDetails.BeforeV3User) {
						AccountState = FBXAccountState.FreeBeforeV3;
					} else {
						AccountState = FBXAccountState.Free;
					}
				}
			}
			// This is worked out separately from AccountState: it needs a subscription already
			// past due and a non-empty payment link.
			HasRenewSubscriptionLink = app.fbxWeb.UserDetails != null
				&& app.fbxWeb.UserDetails.LicenceType == BBLicenceType.Subscription
				&& app.fbxWeb.UserDetails.LicencePastdue < DateTime.UtcNow
				&& !string.IsNullOrEmpty(app.fbxWeb.UserDetails.LicenceLastOrderPaymentLink);
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		private void OnAccountChanged() {
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			// Missing details count as a guest, which hides the user name.
			bool bGuest = app.fbxWeb.UserDetails == null || app.fbxWeb.UserDetails.Guest;
			if(lblFBXUserName != null) {
				lblFBXUserName.Text = app.fbxWeb.UserDetails?.UserName;
				lblFBXUserName.Visibility = (bGuest) ? Visibility.Collapsed : Visibility.Visible;
			}
			// Despite its name, true means the placeholder vbFBXUserPicture is shown; it becomes
			// false only after a picture has loaded.
			bool bShowImgFBXUserPicture = true;
			if(app.fbxWeb.UserDetails != null && !string.IsNullOrEmpty(app.fbxWeb.UserDetails.PictureUrl)) {
				try {
					BitmapImage bi = new BitmapImage();
					bi.BeginInit();
					// For a data URL, everything after the first comma is base64-decoded into a
					// memory stream; any other string is loaded as a Uri. A bad payload or Uri
					// throws, is logged, and leaves the placeholder showing.
					if(app.fbxWeb.UserDetails.PictureUrl.StartsWith("data:")) {
						string s = app.fbxWeb.UserDetails.PictureUrl.Substring(app.fbxWeb.UserDetails.PictureUrl.IndexOf(',') + 1);
						var data = Convert.FromBase64String(s);
						bi.StreamSource = new MemoryStream(data);
					} else {
						bi.UriSource = new Uri(app.fbxWeb.UserDetails.PictureUrl);
					}
					bi.EndInit();
					if(imgFBXUserPicture != null) {
						imgFBXUserPicture.Source = bi;
					}
					bShowImgFBXUserPicture = false;
				} catch(Exception ex) {
					BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
					BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
					// Data URLs are kept out of the error log; only real URLs are written.
					if(!app.fbxWeb.UserDetails.PictureUrl.StartsWith("data:")) {
						BBLog.Error(MethodInfo.GetCurrentMethod(), "Picture url: {0}", app.fbxWeb.UserDetails.PictureUrl);
					}
				}
			}
			if(imgFBXUserPicture != null && vbFBXUserPicture != null) {
				imgFBXUserPicture.Visibility = bShowImgFBXUserPicture ? Visibility.Collapsed : Visibility.Visible;
				vbFBXUserPicture.Visibility = bShowImgFBXUserPicture ? Visibility.Visible : Visibility.Collapsed;
			}
			// Guest, Free and FreeBeforeV3 show the upgrade panel, while the two Pro states show
			// pnlPro, so UpdateUserState should already have run.
			if(pnlGoPro != null) {
				pnlGoPro.Visibility = AccountState == FBXAccountState.Guest
					|| AccountState == FBXAccountState.Free
					|| AccountState == FBXAccountState.FreeBeforeV3
					? Visibility.Visible : Visibility.Collapsed;
			}
			if(pnlPro != null) {
				pnlPro.Visibility = AccountState == FBXAccountState.ProLifetime
					|| AccountState == FBXAccountState.ProSubscriber
					? Visibility.Visible : Visibility.Collapsed;
			}
			// Because && binds tighter than ||, this hides the option when there are no details,
			// or when the licence is not Active and the user is not BeforeV3. Nothing here makes
			// it visible again.
			if(app.fbxWeb.UserDetails == null || app.fbxWeb.UserDetails.LicenceState != BBLicenceStates.Active && !app.fbxWeb.UserDetails.BeforeV3User) {
				cbHUDHide.Visibility = Visibility.Collapsed;
			}
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		/// <summary>
		/// The stored SymbolicLink picks the source, and if several sources match, the last one
		/// wins. With no match, the first source is chosen.
		/// </summary>
		private void SetupWebcam() {
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			cbWebcamWide.IsChecked = app.settings.WebcamWide;
			cbxWebcamSource.Items.Clear();
			TMFCameraSourceCore[] sources = webcam.EnumerateSources();
			foreach(TMFCameraSourceCore source in sources) {
				cbxWebcamSource.Items.Add(source);
				if(source.SymbolicLink == app.settings.WebcamSource) {
					cbxWebcamSource.SelectedIndex = cbxWebcamSource.Items.Count - 1;
				}
			}
			if(cbxWebcamSource.SelectedIndex == -1 && cbxWebcamSource.Items.Count > 0) {
				cbxWebcamSource.SelectedIndex = 0;
			}
			// Webcam recording stays on only if a device exists; otherwise the stored flag is
			// cleared as well.
			btnRecordWebcam.IsChecked = cbxWebcamSource.Items.Count > 0 && app.settings.RecordWebcam;
			if(btnRecordWebcam.IsChecked == false && app.settings.RecordWebcam) {
				app.settings.RecordWebcam = false; // if was checked, but there's no device
			}
			// A zero-sized rectangle gets a relative default in the bottom-left corner. On a
			// 1920x1080 primary screen with a 1280x720 format, the height is 0.2*1920*720/1280 =
			// 216 pixels, which is 0.2 of 1080, so the rectangle is (0, 0.8, 0.2, 0.2).
			if(app.settings.WebcamRect.Width == 0 || app.settings.WebcamRect.Height == 0) {
				if(sources.Length > 0) {
					TMFCameraFormatCore webcamFormat = webcam.GetFormat();
					if(webcamFormat != null && webcamFormat.width != 0 && webcamFormat.height != 0) {
						double fWidth = 0.2f;
						// webcam width is 20% of the primary screen width
						double fHeight = 0.2f * SystemParameters.PrimaryScreenWidth * webcamFormat.height / webcamFormat.width;
						// the height might not fit in the screen, convert it to relative coordinates
						fHeight /= SystemParameters.PrimaryScreenHeight;
						double fTop = 1 - fHeight;
						app.settings.WebcamRect = new Rect(0, fTop, // leave it as 0 on the left
							fWidth, fHeight);
						BBLog.Info(MethodInfo.GetCurrentMethod(), "Set default WebcamRect: {0}, for primary screen {1}x{2}", app.settings.WebcamRect,
							SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
					}
				}
			}
			// Opacity is reset to 1 on every setup.
			app.settings.WebcamOpacity = 1;
			cbWebcamRotate180.IsChecked = app.settings.WebcamRotate180;
			// The rotation setting goes to both the checkbox and the webcam object.
			webcam.Rotate180 = app.settings.WebcamRotate180;
			cbShowWebcamWhileRecording.IsChecked = !app.settings.WebcamHideRecording;
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		/// <summary>
		/// Setup Video Quality UI
		/// </summary>
		private void SetupVideo() {
			// UseNewVideoEncoders picks which builder fills cbxVideo; only one of them runs.
			if(UseNewVideoEncoders) {
				SetupVideoNew();
				return;
			}
			SetupVideoOld();
		}

		/// <summary>
		/// The length check throws unless the array has exactly one entry per enum value; i itself
		/// is bounded only by the array.
		/// </summary>
		private BBVideoEncoder GetOrderedValueOfVideoEncoderEnumOld(int i) {
			BBVideoEncoder[] encoderValues = {    // hardware after non-hardware for the right vector
				BBVideoEncoder.NVIDIA,
				BBVideoEncoder.AMD,
				BBVideoEncoder.Intel,
				BBVideoEncoder.dXVA264Encoder,
				BBVideoEncoder.Software,
				BBVideoEncoder.H264EncoderMFT,
				BBVideoEncoder.x264Encoder,
				BBVideoEncoder.FBv5
			};
			if(encoderValues.Length != Enum.GetValues(typeof(BBVideoEncoder)).Length) {
				throw new Exception("Ordered video encoders array length is not equal to video encoders enum length.");
			}
			return encoderValues[i];
		}

		/// <summary>
		/// A non-negative entry is an FBv6 encoder type number compared with each enumerated
		/// encoder's Type. A negative entry is a negated BBVideoEncoder value, which is handled
		/// only in the software pass.
		/// </summary>
		private int[] GetOrderedValueOfVideoEncoderEnum() {
			int[] encoderValues = {    // hardware after non-hardware for the right vector
				3,
				4,
				(int)TFBv6VideoEncoderTypeCore.x264Encoder,
				-1*(int)BBVideoEncoder.dXVA264Encoder,
				2,
				(int)TFBv6VideoEncoderTypeCore.H264EncoderMFT,
			};
			return encoderValues;
		}

		/// <summary>
		/// The first item keeps its label, and later ones get a suffix appended to ValueAlt. With
		/// three items the second and third get "(Alternative 1)" and "(Alternative 2)"; with
		/// exactly two, the second gets "(Alternative)".
		/// </summary>
		private void CodecRenameFunc(BBVideoCodec[] altValues) {
			for(int i = 1; i < altValues.Length; i++) {
				if(altValues.Length > 2) {
					altValues[i].ValueAlt += string.Format(" (Alternative {0})", i);
				} else {
					altValues[i].ValueAlt += " (Alternative)";
				}
			}
		}

		/// <summary>
		/// The outer loop runs once per header, with index 0 as the hardware pass and index 1 as
		/// the software pass. A header is added only before the first entry in its category, so an
		/// empty category shows no header.
		/// </summary>
		private void SetupVideoNew() {
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			cbxVideo.Items.Clear();
			var bbCodecList = new List<BBVideoCodec>();
			bbCodecList.Add(new BBVideoCodec { Value = Properties.Resources.hardware_accelerated, Header = true });
			bbCodecList.Add(new BBVideoCodec { Value = Properties.Resources.software, Header = true });


			bool hardwareExists = false, bx264Exists = IsX264ExeExists();
			var encodersFBV5 = BBVideo.EnumerateFBv6Encoders(true);
			var order = GetOrderedValueOfVideoEncoderEnum();
			for(int headerIdx = 0; headerIdx < bbCodecList.Count; ++headerIdx) {
				BBVideoCodec headerVidCodec = bbCodecList[headerIdx];
				bool bCategoryTitleAdded = false, bHardwareEncoder = headerIdx == 0;
				for(int i = 0; i < order.Length; i++) {
					if(order[i] >= 0) {
						// The x264 type is left out when its executable is not found.
						if(order[i] == (int)TFBv6VideoEncoderTypeCore.x264Encoder && !bx264Exists) {
							continue;
						}
						// Only encoders of this order entry's type, and of the current pass's
						// hardware kind, are listed, so the order array sets the display order.
						foreach(var fbv5encoder in encodersFBV5.Where(x => x.Type == (TFBv6VideoEncoderTypeCore)order[i])) {
							if(fbv5encoder.IsHardware == bHardwareEncoder) {
								if(!bCategoryTitleAdded) {
									cbxVideo.Items.Add(headerVidCodec);
									bCategoryTitleAdded = true;
								}
								var vidCodec = new BBVideoCodec {
									Hardware = fbv5encoder.IsHardware,
									Encoder = BBVideoEncoder.FBv5,
									EncoderType = fbv5encoder.Type,
									Header = false,
									Value = fbv5encoder.Name
								};
								// Hardware encoders get a vendor tag based on a case-insensitive
								// search of their names.
								if(vidCodec.Hardware) {
									if(fbv5encoder.Name.ToLower().Contains("nvidia")) {
										vidCodec.ValueAlt = nVidiaValueAlt;
									} else if(fbv5encoder.Name.ToLower().Contains("intel")) {
										vidCodec.ValueAlt = intelValueAlt;
									} else if(fbv5encoder.Name.ToLower().Contains("amd")) {
										vidCodec.ValueAlt = amdValueAlt;
									}
								} else if(fbv5encoder.Type == TFBv6VideoEncoderTypeCore.H264EncoderMFT && fbv5encoder.Name.ToLower()=="h264 encoder mft") {  // check here to not mislabel altValue for the dXva
									vidCodec.ValueAlt = Properties.Resources.Better_quality_higher_CPU_usage;
								} else if(fbv5encoder.Type == TFBv6VideoEncoderTypeCore.x264Encoder) {
									vidCodec.ValueAlt = Properties.Resources.x264_best_CPU_and_quality;
								}
								cbxVideo.Items.Add(vidCodec);
								// The stored choice is restored only when the encoder, the FBv6
								// type and the name all match; the last match wins.
								if(app.settings.VideoEncoder == BBVideoEncoder.FBv5 && app.settings.i32FBv6EncoderType == (int)vidCodec.EncoderType && app.settings.sFBv6EncoderName == vidCodec.Value) {
									cbxVideo.SelectedIndex = cbxVideo.Items.Count - 1;
								}
								hardwareExists |= vidCodec.Hardware;
							}
						}
					} else if(!bHardwareEncoder) {
						// Negating the entry gives back the BBVideoEncoder value.
						BBVideoEncoder encoder = (BBVideoEncoder)(-1 * order[i]);
						if(!bCategoryTitleAdded) {
							cbxVideo.Items.Add(headerVidCodec);
							bCategoryTitleAdded = true;
						}
						BBVideoCodec bbvc = new BBVideoCodec();
						bbvc.Hardware = bHardwareEncoder;
						if(encoder == BBVideoEncoder.dXVA264Encoder) {
							bbvc.Value = Properties.Resources.Lower_quality_lower_CPU_usage;
						} else {
							bbvc.Value = encoder.GetEnumDescription();
						}
						bbvc.Encoder = encoder;
						bbvc.Header = false;
						cbxVideo.Items.Add(bbvc);
						if(app.settings.VideoEncoder == encoder) {
							cbxVideo.SelectedIndex = cbxVideo.Items.Count - 1;
						}
						hardwareExists |= bbvc.Hardware;
					}
				}
			}
			// Renaming happens in three groups (all hardware items, items named OpenH264, and
			// items named Software), so duplicates within a group become distinguishable.
			CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.Hardware).ToArray());
			CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.Value == "OpenH264").ToArray());
			CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.Value == "Software").ToArray());

			// If nothing matched, FBv5 falls back to the first NVIDIA-type item and dXVA to the
			// OpenH264 item. When no such item exists, FirstOrDefault gives null and the index
			// stays -1.
			if(cbxVideo.SelectedIndex == -1) {
				if(app.settings.VideoEncoder == BBVideoEncoder.FBv5) {
					cbxVideo.SelectedItem = cbxVideo.Items.Cast<BBVideoCodec>().FirstOrDefault(x => x.EncoderType == TFBv6VideoEncoderTypeCore.NVIDIA);
				} else if(app.settings.VideoEncoder == BBVideoEncoder.dXVA264Encoder) {
					cbxVideo.SelectedItem = cbxVideo.Items.Cast<BBVideoCodec>().FirstOrDefault(x => x.Value == "OpenH264");
				}
			}
			// Index 1 is used because a header always comes before the first entry.
			if(cbxVideo.SelectedIndex == -1 && cbxVideo.Items.Count > 0) {
				cbxVideo.SelectedIndex = 1; // we start with headers
			}
			// The x264 notice shows when x264 is missing and there is either no hardware encoder
			// or DevMode is on.
			pnlNoX264.Visibility = !bx264Exists && (!hardwareExists || DevMode) ? Visibility.Visible : Visibility.Collapsed;
			// The setting holds the x264 path, or an empty string when the executable is absent.
			app.settings.sFBv6Encoderx264ExePath = bx264Exists ? GetX264ExePath() : "";

			UpdateFPS();
			OnSettingChanged();
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}
	}
}
