/*
 * Connects the sound source, webcam and fullscreen-region controls of the main window to the app
 * settings, and keeps the level meters and sliders in step with them. Each handler writes the
 * changed value into app.settings and then calls OnSettingChanged. The holdUpdateSound flag makes
 * the selection handlers ignore changes the code makes itself, and holdUpdatingUI does the same
 * for the mic slider. The mic slider uses a 1.5 scale: for a standard device, volume above 100
 * percent is stored as gain, and for ASIO the whole value is one volume percent. The webcam test
 * window and the region selection window turn recording off while they are open and turn it back
 * on when they close.
 */
using BBAudioCore;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace IxdeRix
{
    public partial class MainWindow : Syncfusion.Windows.Shared.ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        /// <summary>
        /// Writes the chosen noise reduction model into the settings; the selected item is cast
        /// directly, so the combo box must hold only TNoiseReductionModelCore values.
        /// </summary>
        private void cbxSoundSrcMicNoiseReductionModel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdateSound)
            {
                app.settings.AudioMicNoiseReductionModel = (TNoiseReductionModelCore)cbxSoundSrcMicNoiseReductionModel.SelectedItem;
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void cbSoundSrcPC_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The stored flag is copied from the check box on each click, with no check for
            // whether it changed.
            app.settings.AudioPCEnabled = cbSoundSrcPC.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Places the mic slider from a 0 to 100 level, using the stored gain once the level
        /// reaches 100. For example, level 60 gives slider 40 and resets gain to 0. Level 100 with
        /// gain 20 gives 120 / 1.5 = 80.
        /// </summary>
        void SetMicSliderPositionUsingGain(double dMicLevel_0_100)
        {
            if (dMicLevel_0_100 < 100)
            {
                slSoundSrcMic.Value = dMicLevel_0_100 / 1.5;
                app.settings.ui32MicAudioVolumeGainPercents = 0;
                OnSettingChanged();
            }
            else
            {
                // With gain 80 this gives 180 / 1.5 = 120, which is clamped below.
                double dSelectedVolumePercents = 100 + app.settings.ui32MicAudioVolumeGainPercents;
                double dVolumeValue = (dSelectedVolumePercents) / 1.5;
                if (dVolumeValue > 100)
                {
                    dVolumeValue = 100;
                    // Stores the gain that fits the clamped position: 100 * 1.5 - 100 = 50, so the
                    // saved gain never goes past the slider's top.
                    app.settings.ui32MicAudioVolumeGainPercents = (uint)(dVolumeValue * 1.5 - 100);
                    OnSettingChanged();
                }
                slSoundSrcMic.Value = dVolumeValue;
            }
        }
        /// <summary>
        /// Turns the slider position back into a level capped at 100. Slider 40 gives 60, and
        /// slider 80 gives 120, which is capped to 100.
        /// </summary>
        double GetRealMicLevel()
        {
            double dVolumePercents = slSoundSrcMic.Value * 1.5;
            return dVolumePercents < 100 ? dVolumePercents : 100;
        }
        /// <summary>
        /// Gives the part of slider * 1.5 above 100 as a whole-number gain. Slider 80 gives 20, and
        /// any slider at or below 66.67 gives 0; the cast truncates, so 20.9 becomes 20.
        /// </summary>
        uint GetRealMicGain()
        {
            double dVolumePercents = slSoundSrcMic.Value * 1.5;
            return (uint)(dVolumePercents < 100 ? 0 : dVolumePercents - 100);
        }
        /// <summary>
        /// Starts the mic peak meter by hand for an ASIO device, and only when the mic is enabled
        /// and the meter has no device yet. It records the start time so that StopASIOMeter can
        /// tell how long it has run.
        /// </summary>
        void StartASIOMeter()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbSoundSrcMic != null)
            {
                if (cbSoundSrcMic.IsChecked.Value && cbxSoundSrcMic.SelectedItem != null)
                {
                    if (cbxSoundSrcMic.SelectedItem is BBAsioDevice)
                    {
                        if (smSoundSrcMic.Device == null)
                        {
                            this.startASIOMeterTime = DateTime.Now;

                            // We're starting the peak meter without the recorder running, we need to do it manually using a timeout
                            smSoundSrcMic.Device = new BBSoundMeterDevice() { Name = app.settings.AudioMicEndpoint,
                                                                                Type = BBAudioInfoType.AIT_Mic_ASIO, 
                                                                                LeftChannel = app.settings.AudioMicAsioL, 
                                                                                RightChannel = app.settings.AudioMicAsioR };
                            // The meter level is the stored ASIO volume as a fraction, so 90
                            // percent becomes 0.9.
                            smSoundSrcMic.AudioInfo.Level = app.settings.ui32AsioAudioVolumePercents / 100.0;
                        }
                    }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        
        /// <summary>
        /// Clears the meter device under the same conditions as StartASIOMeter, but only when more
        /// than 200 ms have passed since the start time. Earlier calls leave the meter running.
        /// </summary>
        void StopASIOMeter()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbSoundSrcMic != null)
            {
                if (cbSoundSrcMic.IsChecked.Value && cbxSoundSrcMic.SelectedItem != null)
                {
                    if (cbxSoundSrcMic.SelectedItem is BBAsioDevice)
                    {
                        if (smSoundSrcMic.Device != null)
                        {
                            // The peak meter was started without the recorder running, so it is stopped manually after a timeout
                            if ((DateTime.Now - this.startASIOMeterTime).TotalMilliseconds > 200)
                            {
                                smSoundSrcMic.Device = null;
                            }
                        }
                    }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Rebuilds the mic meter for the current selection. The device is cleared first, so
        /// StartASIOMeter always finds it empty and creates a new one. When nothing is selected or
        /// the mic is disabled, the meter is left without a device.
        /// </summary>
        void UpdateSoundSrcMic()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            smSoundSrcMic.Device = null;
            if (cbxSoundSrcMic.SelectedIndex >= 0)
            {
                if (cbSoundSrcMic.IsChecked.Value)
                {
                    if (cbxSoundSrcMic.SelectedItem is BBAsioDevice)
                    {
                        // For ASIO the slider shows the stored ASIO volume, so 90 percent puts the
                        // slider at 60.
                        slSoundSrcMic.Value = (app.settings.ui32AsioAudioVolumePercents) / 1.5;

                        // We're starting the peak meter without the recorder running, we need to do it manually using a timeout
                        StartASIOMeter();
                    }
                    else
                    {
                        smSoundSrcMic.Device = new BBSoundMeterDevice() 
                            { Name = app.settings.AudioMicEndpoint, Type = BBAudioInfoType.AIT_Mic };
                        // The slider is placed from the new meter's current level as a percentage,
                        // and the OnLevel subscription then keeps it in step with later level
                        // changes.
                        SetMicSliderPositionUsingGain(smSoundSrcMic.AudioInfo.Level * 100);
                        smSoundSrcMic.AudioInfo.OnLevel += AudioInfo_OnLevelMic;
                    }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Saves the mic endpoint for the new selection and refreshes the ASIO channel lists, the
        /// meter and their visibility. An ASIO device that reports no channels is rejected: a
        /// message is shown and the previous selection is restored. In that case none of the
        /// follow-up steps run and no setting change is reported.
        /// </summary>
        private void cbxSoundSrcMic_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdateSound)
            {
                bool bValidAsioDevice = true;
                app.settings.AudioMicIsAsio = false;
                // Index 0 or no selection means the default device, which is saved as an empty
                // endpoint.
                if (cbxSoundSrcMic.SelectedIndex <= 0)
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Selected default device");
                    app.settings.AudioMicEndpoint = "";
                }
                else
                {
                    // Prepare/update ASIO source selection
                    if (cbxSoundSrcMic.SelectedItem is BBAsioDevice)
                    {
                        BBLog.Info(MethodBase.GetCurrentMethod(), "Selected ASIO: {0}, Id {1}", 
                            (cbxSoundSrcMic.SelectedItem as BBAsioDevice).DeviceName, (cbxSoundSrcMic.SelectedItem as BBAsioDevice).SourceId);
                        app.settings.AudioMicEndpoint = (cbxSoundSrcMic.SelectedItem as BBAsioDevice).SourceId;
                        app.settings.AudioMicIsAsio = true;

                        // A plain BBAsioDevice has not loaded its channel data yet. It is loaded
                        // here and swapped into the list, so this loading happens only the first
                        // time each entry is chosen.
                        if (!(cbxSoundSrcMic.SelectedItem is BBAsioDeviceEx))
                        {
                            // A result with no channels is treated as a failed load below.
                            BBAsioDeviceEx device = BBAudio.GetAsioDeviceData(cbxSoundSrcMic.SelectedItem as BBAsioDevice, 500000);
                            if (device.Channels.Count == 0)
                            {
                                // Failed to load device
                                if (app.MainWindow is MainWindow)
                                {
                                    BBDialog.Show(IxdeRix.Properties.Resources.Unable_to_load_ASIO_device, this.Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Exclamation);
                                }
                                if (e.RemovedItems.Count > 0)
                                {
                                    // Setting SelectedItem raises this handler again for the
                                    // restored item. AudioMicIsAsio was already set for the
                                    // rejected device, so that second run is what brings the
                                    // settings back to a valid selection.
                                    cbxSoundSrcMic.SelectedItem = e.RemovedItems[0];    // Select the previous ASIO device
                                }
                                else
                                {
                                    cbxSoundSrcMic.SelectedItem = null;
                                }
                                bValidAsioDevice = false;
                            }
                            else
                            {
                                // In-place replace the ASIO source by a loaded one
                                holdUpdateSound = true;
                                int intSelectedSourceIndex = cbxSoundSrcMic.SelectedIndex;
                                cbxSoundSrcMic.Items[cbxSoundSrcMic.SelectedIndex] = device;
                                cbxSoundSrcMic.SelectedIndex = intSelectedSourceIndex;
                                holdUpdateSound = false;
                            }
                        }
                    }
                    else
                    {
                        BBLog.Info(MethodBase.GetCurrentMethod(), "Selected device: {0}, Id {1}", 
                            (cbxSoundSrcMic.SelectedItem as BBAudioEndpoint).DeviceName, (cbxSoundSrcMic.SelectedItem as BBAudioEndpoint).SourceId);
                        app.settings.AudioMicEndpoint = (cbxSoundSrcMic.SelectedItem as BBAudioEndpoint).SourceId;
                    }
                }
                if (bValidAsioDevice)
                {
                    // The order matters: the channel lists must hold the loaded device before the
                    // meter reads the L/R settings, and visibility depends on the final selection.
                    FillSrcAsioChannels();
                    UpdateSoundSrcMic();
                    SetSrcAsioChannelsVisible();
                    OnSettingChanged();
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Fills both channel boxes from the selected loaded ASIO device and selects the saved
        /// channels. The boxes are cleared under holdUpdateSound so that their handlers ignore the
        /// reset, and they stay empty for any other selection.
        /// </summary>
        private void FillSrcAsioChannels()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            holdUpdateSound = true;
            cbxSoundSrcAsioL.ItemsSource = null;
            cbxSoundSrcAsioR.ItemsSource = null;
            holdUpdateSound = false;

            // L Source and R source controls
            if (cbxSoundSrcMic.SelectedIndex > 0 && cbxSoundSrcMic.SelectedItem is BBAsioDeviceEx)
            {
                BBAsioDeviceEx device = cbxSoundSrcMic.SelectedItem as BBAsioDeviceEx;
                cbxSoundSrcAsioL.ItemsSource = device.Channels;
                // When the saved channel index is not found, the first channel is selected
                // instead. The L handler then sees a different index, stores it and refreshes the
                // meter.
                BBAsioChannel channel = device.Channels.FirstOrDefault(x => x.Index == app.settings.AudioMicAsioL);
                if (channel != null)
                {
                    cbxSoundSrcAsioL.SelectedItem = channel;
                }
                else
                {
                    cbxSoundSrcAsioL.SelectedIndex = 0;
                }

                cbxSoundSrcAsioR.ItemsSource = device.Channels;
                channel = device.Channels.FirstOrDefault(x => x.Index == app.settings.AudioMicAsioR);
                if (channel != null)
                {
                    cbxSoundSrcAsioR.SelectedItem = channel;
                }
                else
                {
                    cbxSoundSrcAsioR.SelectedIndex = 0;
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void SetSrcAsioChannelsVisible()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The channel controls are shown only when a non-default entry is selected and that
            // entry is an ASIO device.
            Visibility visibility = (cbxSoundSrcMic.SelectedIndex < 1 || !(cbxSoundSrcMic.SelectedItem is BBAsioDevice)) ? Visibility.Collapsed : Visibility.Visible;
            lblSoundSrcAsioL.Visibility = visibility;
            cbxSoundSrcAsioL.Visibility = visibility;
            lblSoundSrcAsioR.Visibility = visibility;
            cbxSoundSrcAsioR.Visibility = visibility;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Stores the new left ASIO channel and rebuilds the meter, but only when the chosen index
        /// differs from the saved one. Reselecting the saved channel during FillSrcAsioChannels
        /// therefore causes no update.
        /// </summary>
        private void cbxSoundSrcAsioL_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdateSound && cbxSoundSrcAsioL.SelectedItem != null
                && (cbxSoundSrcAsioL.SelectedItem as BBAsioChannel).Index != app.settings.AudioMicAsioL)
            {
                app.settings.AudioMicAsioL = (int)(cbxSoundSrcAsioL.SelectedItem as BBAsioChannel).Index;
                UpdateSoundSrcMic();
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Same rule as the left channel handler: a change is stored and the meter rebuilt only
        /// when the index differs from AudioMicAsioR.
        /// </summary>
        private void cbxSoundSrcAsioR_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdateSound && cbxSoundSrcAsioR.SelectedItem != null
                && (cbxSoundSrcAsioR.SelectedItem as BBAsioChannel).Index != app.settings.AudioMicAsioR)
            {
                app.settings.AudioMicAsioR = (int)(cbxSoundSrcAsioR.SelectedItem as BBAsioChannel).Index;
                UpdateSoundSrcMic();
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Gives the PC sound meter a render device when a device entry is selected and PC sound is
        /// enabled, and clears it otherwise. The PC slider and the meter volume both come straight
        /// from the stored percent, with no scaling.
        /// </summary>
        void UpdateSoundSrcPC()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbxSoundSrcPC.SelectedIndex >= 0)
            {
                if (cbSoundSrcPC.IsChecked.Value)
                {
                    smSoundSrcPC.Device = new BBSoundMeterDevice() 
                        { Name = app.settings.AudioPCEndpoint, Type = BBAudioInfoType.AIT_Render };
                    slSoundSrcPC.Value = app.settings.ui32PCAudioVolumePercents;
                    smSoundSrcPC.AudioVolumeLevelPercents = app.settings.ui32PCAudioVolumePercents;
                }
                else
                {
                    smSoundSrcPC.Device = null;
                }
            }
            else
            {
                smSoundSrcPC.Device = null;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Index 0 or no selection saves an empty endpoint for the default device. Any other entry
        /// is read as a BBAudioEndpoint and its SourceId is stored. The meter is then rebuilt.
        /// </summary>
        private void cbxSoundSrcPC_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdateSound)
            {
                if (cbxSoundSrcPC.SelectedIndex <= 0)
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Selected default device");
                    app.settings.AudioPCEndpoint = "";
                }
                else
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Selected device: {0}, Id {1}", 
                        (cbxSoundSrcPC.SelectedItem as BBAudioEndpoint).DeviceName, (cbxSoundSrcPC.SelectedItem as BBAudioEndpoint).SourceId);
                    app.settings.AudioPCEndpoint = (cbxSoundSrcPC.SelectedItem as BBAudioEndpoint).SourceId;
                }
                UpdateSoundSrcPC();
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Saves the mic slider position as a setting. holdUpdatingUI blocks re-entry and also
        /// skips updates made by AudioInfo_OnLevelMic, so a level reported by the meter is not
        /// written back as a user change.
        /// </summary>
        private void slSoundSrcMic_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!holdUpdatingUI)
            {
                holdUpdatingUI = true;
                if (cbxSoundSrcMic.SelectedItem is BBAsioDevice)
                {
                    // For ASIO the whole scaled value is the volume: slider 60 gives 90 percent.
                    app.settings.ui32AsioAudioVolumePercents = (uint)(slSoundSrcMic.Value * 1.5);
                    if (smSoundSrcMic.Device != null)
                    {
                        smSoundSrcMic.AudioInfo.Level = (app.settings.ui32AsioAudioVolumePercents) / 100.0;
                    }
                }
                else
                {
                    // For other devices only the part above 100 percent is stored, as gain. The
                    // meter receives the capped level, so slider 80 gives gain 20 and level 1.0.
                    app.settings.ui32MicAudioVolumeGainPercents = GetRealMicGain();
                    if (smSoundSrcMic.Device != null)
                    {
                        smSoundSrcMic.AudioInfo.Level = GetRealMicLevel() / 100.0;
                    }
                }
                // While the thumb is being dragged the values are stored, but OnSettingChanged is
                // skipped for those intermediate positions.
                if (!slSoundSrcMic.IsThumbDragging)
                {
                    OnSettingChanged();
                }
                holdUpdatingUI = false;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void slSoundSrcPC_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The comparison uses the truncated value, so a move from 55.2 to 55.8 changes
            // nothing. Only a change in the whole-number percent is stored and sent to the meter.
            if (app.settings.ui32PCAudioVolumePercents != (uint)slSoundSrcPC.Value)
            {
                app.settings.ui32PCAudioVolumePercents = (uint)slSoundSrcPC.Value;
                smSoundSrcPC.AudioVolumeLevelPercents = app.settings.ui32PCAudioVolumePercents;
                if (!slSoundSrcPC.IsThumbDragging)
                {
                    OnSettingChanged();
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void slSoundSrcGame_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The game volume is stored truncated on each change. Only the change notification
            // waits until the thumb is no longer being dragged.
            app.settings.ui32GameAudioVolumePercents = (uint)slSoundSrcGame.Value;
            if (!slSoundSrcGame.IsThumbDragging)
            {
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The level event is passed to the UI thread through the dispatcher. The hold flag around
        /// the slider move keeps slSoundSrcMic_ValueChanged from storing it; for example, level
        /// 0.75 puts the slider at 50. SetMicSliderPositionUsingGain can still reset the gain and
        /// report a setting change.
        /// </summary>
        void AudioInfo_OnLevelMic(object sender, BBAudioLevelEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            Dispatcher.BeginInvoke(new Action(() =>
            {
                holdUpdatingUI = true;
                SetMicSliderPositionUsingGain(e.Level * 100);
                holdUpdatingUI = false;
            }));
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbSoundsSeparateTracks_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The setting is the inverse of the check box: separate tracks checked means sounds
            // are not mixed.
            app.settings.AudioMixSounds = !cbSoundsSeparateTracks.IsChecked.Value;
            UpdateForm();
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Stores the webcam flag, refreshes the browser view and the form, and then runs
        /// CheckWebcamChromakey on the new state.
        /// </summary>
        private void btnRecordWebcam_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.RecordWebcam = btnRecordWebcam.IsChecked.Value;
            SetUIToWebBrowser();
            OnSettingChanged();
            UpdateForm();
            CheckWebcamChromakey();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Saves the rectangle from the test window only if the window is still referenced, then
        /// turns recording back on in every case.
        /// </summary>
        private void WebcamForm_Closed(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (webcamForm != null)
            {
                app.settings.WebcamRect = webcamForm.GetWebcamRect();
                webcamForm = null;
                OnSettingChanged();
            }
            recorder.EnableRecording();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Opens the webcam test window with recording disabled; WebcamForm_Closed turns recording
        /// back on. If the saved rectangle cannot be applied, the window is closed and released and
        /// an error message is shown.
        /// </summary>
        private void TestWebcamClick(object sender, MouseButtonEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            recorder.DisableRecording();
            webcamForm = new WebCamWindow(this.webcam);
            webcamForm.Closed += WebcamForm_Closed;
            if (webcamForm.SetWebcamRect(app.settings.WebcamRect))
            {
                webcamForm.Show();
            }
            else
            {
                webcamForm.Close();
                webcamForm = null;
                BBDialog.Show(IxdeRix.Properties.Resources.Failed_initializing_webcam, this.Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Exclamation);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed SetWebcamRect");
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void btnGameMode_Checked(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Choosing game mode only sets the capture mode. The sound source and the direct game
            // audio flag are left as they are.
            app.settings.gcmGlobalCaptureMode = TGlobalCaptureModesCore.gcmGameCaptureMode;
            SetUIToWebBrowser();
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        private void btnFullscreenMode_Checked(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.gcmGlobalCaptureMode = TGlobalCaptureModesCore.gcmFullscreen;
            // Fullscreen mode forces system PC sound and turns off direct game audio capture.
            rbSoundSrcPCSystem.IsChecked = true;
            app.settings.bCaptureAudioDirectlyFromTheGame = false;
            SetUIToWebBrowser();
            OnSettingChanged();
            // The usage count is sent only when holdUpdatingSettings is false, so changes made
            // while that flag is set are not counted.
            if (!holdUpdatingSettings)
            {
                app.fbxWeb.AddUsageStat(UsageStatAction.action_fullscreenmode_recordings, "", 1);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Saves the region without marking region capture as active, shows the main window again
        /// and releases the form. Recording is turned back on and the closing flag is reset even
        /// when no form was referenced.
        /// </summary>
        private void RegionSelectionForm_Closed(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (regionSelectionForm != null)
            {
                UpdateFullscreenSettings();
                ShowMainWindow();
                regionSelectionForm = null;
            }
            recorder.EnableRecording();
            regionSelectionFormClosing = false;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Marks that the region form is in the middle of closing; RegionSelectionForm_Closed
        /// clears this mark again.
        /// </summary>
        private void RegionSelectionForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            regionSelectionFormClosing = true;
        }
        /// <summary>
        /// Copies the region, display name and snap option from the open region form into the
        /// settings. The region-capture flag is set from the argument even when no form is open.
        /// </summary>
        private void UpdateFullscreenSettings(bool setFullscreenRegion=false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (regionSelectionForm != null)
            {
                Rect rect = regionSelectionForm.GetRect();
                // A region with zero width or height is saved as an empty Int32Rect. Other values
                // are truncated, so X 10.6 and Width 800.9 become 10 and 800.
                if (rect.Width == 0 || rect.Height == 0)
                {
                    app.settings.rFullscreenCaptureRegion = new Int32Rect();
                }
                else
                {
                    app.settings.rFullscreenCaptureRegion = new Int32Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                }
                app.settings.sFullscreenCaptureDisplay = regionSelectionForm.GetScreen().DeviceName;
            }
            app.settings.bFullscreenCaptureRegion = setFullscreenRegion;
            if (regionSelectionForm != null)
            {
                app.commonSettings.FullscreenRecordingSnapToBorders = regionSelectionForm.cbSnapToBorders.IsChecked.Value;
            }
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Opens the region selection form on the saved display and region, or focuses it if it is
        /// already open. Recording is disabled and the main window is minimized while the form is
        /// shown.
        /// </summary>
        private void TestRegionSelectionClick(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (regionSelectionForm == null)
            {
                recorder.DisableRecording();
                regionSelectionForm = new RegionSelection(this);
                regionSelectionForm.Closing += RegionSelectionForm_Closing;
                regionSelectionForm.Closed += RegionSelectionForm_Closed;
                Int32Rect capturerect = app.settings.rFullscreenCaptureRegion;
                Rect? rect = new Rect(capturerect.X, capturerect.Y, capturerect.Width, capturerect.Height);
                var screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(x => x.DeviceName == app.settings.sFullscreenCaptureDisplay);
                // If the saved display is no longer present, the primary screen is used and the
                // saved region is dropped, because its coordinates belonged to the other display.
                if (screen == null)
                {
                    screen = System.Windows.Forms.Screen.PrimaryScreen;
                    rect = null;
                }
                regionSelectionForm.SetScreenAndRect(screen, rect);
                regionSelectionForm.cbSnapToBorders.IsChecked = app.commonSettings.FullscreenRecordingSnapToBorders;
                this.WindowState = WindowState.Minimized;
                regionSelectionForm.Show();
            }
            // This runs on every click, so a second click brings the form that is already open to
            // the front.
            PrideVex.BBUtils.win32SetForegroundWindow(new WindowInteropHelper(regionSelectionForm).Handle);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Hides the main window, turns recording back on and saves the region with region capture
        /// marked as active, all before the recorder starts. The fullscreenRecordingStarted flag
        /// and the tray stop items reflect the running recording.
        /// </summary>
        public void StartFullscreenRecording()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            this.Hide();
            recorder.EnableRecording();
            UpdateFullscreenSettings(true);
            if (regionSelectionForm != null)
            {
                regionSelectionForm.IsRecording = true;
            }
            // The region settings must already be saved at this point, so
            // UpdateFullscreenSettings(true) has to run before this call.
            recorder.StartFullscreenRecording(0);
            this.fullscreenRecordingStarted = true;
            if (trayStopRecording != null)
            {
                trayStopRecording.Visibility = Visibility.Visible;
            }
            if (trayStopRecordingSeparator != null)
            {
                trayStopRecordingSeparator.Visibility = Visibility.Visible;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Stops the recorder, clears the started flag and hides the tray stop items. If a region
        /// form still exists, it leaves recording mode and is shown again, while the main window
        /// stays hidden.
        /// </summary>
        public void StopFullscreenRecording()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            recorder.StopFullscreenRecording(0);
            this.fullscreenRecordingStarted = false;
            if (trayStopRecording != null)
            {
                trayStopRecording.Visibility = Visibility.Collapsed;
            }
            if (trayStopRecordingSeparator != null)
            {
                trayStopRecordingSeparator.Visibility = Visibility.Collapsed;
            }
            if (regionSelectionForm != null)
            {
                regionSelectionForm.IsRecording = false;
                regionSelectionForm.Show();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
