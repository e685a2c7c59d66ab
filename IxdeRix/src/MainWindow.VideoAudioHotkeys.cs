/*
 * Fills the recording-settings controls of the main window from app.settings and writes user
 * changes back. It covers the video encoder list, frame rate, quality, microphone and PC audio
 * sources, hotkeys, the save folder and noise reduction. The setup methods read settings into
 * combo boxes and check boxes. The change handlers store the new value, then call
 * OnSettingChanged, often along with UpdateForm or SetUIToWebBrowser. The flags
 * bFPSUpdateFromCode, holdUpdateSound and preventUpdateMarker are raised around changes made by
 * code, so the matching handlers can tell them apart from user input. The frame-rate list depends
 * on the selected video codec, so SetFPS has to run after cbxVideo has its selection.
 */
using BBAudioCore;
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using PelnoRo;
using IxdeRix.Properties;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Serialization;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        /// <summary>
        /// Rebuilds cbxVideo as two groups, each led by a header item. The outer loop's index 0 is
        /// the hardware pass and index 1 is the software pass. The inner loop walks every encoder
        /// enum value in the order from GetOrderedValueOfVideoEncoderEnumOld and adds the entries
        /// whose hardware flag matches the current pass. The saved encoder is selected as items are
        /// added. Afterwards the list fingerprint, the fallback selection, the x264 panel and the
        /// FPS list are settled.
        /// </summary>
        private void SetupVideoOld()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            cbxVideo.Items.Clear();
            List<BBVideoCodec> codecs = new List<BBVideoCodec>();
            // The two header entries only label the groups; their position in this list decides
            // which pass is treated as hardware, through indCodec == 0 below.
            codecs.Add(new BBVideoCodec() { Value = Properties.Resources.hardware_accelerated, Header = true });
            codecs.Add(new BBVideoCodec() { Value = Properties.Resources.software, Header = true });
            bool bHWCodecsExists = false;
            bool bx264Exists = false;
            // Media Foundation encoders are enumerated at most once, on first need, and the same
            // list is reused in the second pass.
            List<BBVideoH264Encoder> lMFencoders = null;
            for (int indCodec = 0; indCodec < codecs.Count; indCodec++)
            {
                BBVideoCodec codec = codecs[indCodec];
                bool bFirstGroupElem = true;
                bool bIsHardware = indCodec == 0;
                for (int indEncoder = 0; indEncoder < Enum.GetValues(typeof(BBVideoEncoder)).Length; indEncoder++)
                {
                    BBVideoEncoder encoder = GetOrderedValueOfVideoEncoderEnumOld(indEncoder);
                    // Software and FBv5 are skipped here, so this method never lists them, even
                    // though the selection handler can store FBv5 details.
                    if (encoder == BBVideoEncoder.Software || encoder == BBVideoEncoder.FBv5)
                        continue;

                    if (encoder == BBVideoEncoder.H264EncoderMFT)
                    {
                        if (lMFencoders == null)
                            lMFencoders = BBVideo.EnumerateMFEncoders();

                        for (int indMF = 0; indMF < lMFencoders.Count; indMF++)
                        {
                            // Each MF encoder is added only in the pass matching its IsHardware
                            // flag, so it shows up once across both passes.
                            if (lMFencoders[indMF].IsHardware == bIsHardware) // hw or sw
                            {
                                BBVideoCodec mfCodec = new BBVideoCodec();

                                mfCodec.Hardware = lMFencoders[indMF].IsHardware;
                                mfCodec.Header = false;
                                mfCodec.Encoder = encoder;
                                mfCodec.VideoMSMFEncoder = lMFencoders[indMF].Name;
                                mfCodec.Value = lMFencoders[indMF].Name;

                                // Software MF encoders get the quality/CPU hint. Hardware ones get
                                // a vendor hint chosen by a case-insensitive substring of the
                                // name. A name with none of the three substrings keeps ValueAlt
                                // unset and is not passed to CodecRenameFunc later.
                                if (!bIsHardware)
                                    mfCodec.ValueAlt = Properties.Resources.Better_quality_higher_CPU_usage;
                                else if (mfCodec.Hardware)
                                {
                                    if (mfCodec.Value.ToLower().Contains("nvidia"))
                                        mfCodec.ValueAlt = nVidiaValueAlt;
                                    else if (mfCodec.Value.ToLower().Contains("intel"))
                                        mfCodec.ValueAlt = intelValueAlt;
                                    else if (mfCodec.Value.ToLower().Contains("amd"))
                                        mfCodec.ValueAlt = amdValueAlt;
                                }

                                // The header is added just before a group's first real item, so a
                                // group that ends up empty shows no header.
                                if (bFirstGroupElem)
                                {
                                    cbxVideo.Items.Add(codec);
                                    bFirstGroupElem = false;
                                }

                                cbxVideo.Items.Add(mfCodec);

                                // MF entries are matched on both encoder kind and encoder name, so
                                // the saved choice picks one of several MF encoders. If several
                                // match, the last one added wins.
                                if (app.settings.VideoEncoder == encoder && app.settings.VideoMSMFEncoder == mfCodec.VideoMSMFEncoder) cbxVideo.SelectedIndex = cbxVideo.Items.Count - 1;

                                bHWCodecsExists |= mfCodec.Hardware;
                            }
                        }
                        // MF encoders are fully handled above, so they skip the generic per-enum
                        // entry below.
                        continue;
                    }
                    
                    // Intel, x264 and AMD entries are dropped when the library reports that they
                    // can't be used. Whether x264 is present is remembered for the warning panel.
                    if (encoder == BBVideoEncoder.Intel && !BBVideo.CanUseIntelH264HWEnc())
                        continue;
                    else if (encoder == BBVideoEncoder.x264Encoder)
                    {
                        if (!BBVideo.CanUsex264vfwEnc())
                            continue;
                        bx264Exists = true;
                    }

                    else if (encoder == BBVideoEncoder.NVIDIA)
                    {
                        // NVENC adapters are enumerated in both passes but added only in the
                        // hardware pass, one entry per adapter. The saved choice is matched on
                        // DeviceId.
                        List<BBVideoNvEncAdapter> lNVencAdapters = BBVideo.EnumerateNvEncAdapters();
                        for (int indAdapter = 0; indAdapter < lNVencAdapters.Count; indAdapter++)
                        {
                            if (bIsHardware)
                            {
                                BBVideoCodec nvidiaCodec = new BBVideoCodec();

                                nvidiaCodec.Hardware = true;
                                nvidiaCodec.Header = false;
                                nvidiaCodec.Encoder = encoder;
                                nvidiaCodec.VideoNvEncAdapterId = lNVencAdapters[indAdapter].DeviceId;
                                nvidiaCodec.Value = lNVencAdapters[indAdapter].Descr;
                                nvidiaCodec.ValueAlt = nVidiaValueAlt;
                                nvidiaCodec.SupportsPsychoAQ = lNVencAdapters[indAdapter].bSupportsPsychoAQ;
                                nvidiaCodec.SupportsLookAhead = lNVencAdapters[indAdapter].bSupportsLookAhead;

                                // A description containing "rtx" marks the adapter as RTX.
                                // Together with the two capability flags, this decides whether the
                                // PsychoAQ and LookAhead check boxes appear on selection.
                                nvidiaCodec.RTXVideo = lNVencAdapters[indAdapter].Descr.ToLower().Contains("rtx");

                                if (bFirstGroupElem)
                                {
                                    cbxVideo.Items.Add(codec);
                                    bFirstGroupElem = false;
                                }

                                cbxVideo.Items.Add(nvidiaCodec);

                                if (app.settings.VideoEncoder == encoder && app.settings.VideoNvEncAdapterId == nvidiaCodec.VideoNvEncAdapterId)
                                    cbxVideo.SelectedIndex = cbxVideo.Items.Count - 1;

                                bHWCodecsExists = true;
                            }
                        }

                        continue;
                    }

                    else if (encoder == BBVideoEncoder.AMD && !BBVideo.CanUseAMDVCEEnc()) continue;

                    // Every remaining encoder goes into whichever pass matches
                    // FBXUtils.GetEnumHardware, as one entry named from its enum description.
                    bool isHardware = FBXUtils.GetEnumHardware(encoder);
                    if (isHardware == bIsHardware)
                    {
                        if (bFirstGroupElem)
                        {
                            cbxVideo.Items.Add(codec);
                            bFirstGroupElem = false;
                        }

                        BBVideoCodec item = new BBVideoCodec();

                        item.Value =  PrideVex.BBUtils.GetEnumDescription(encoder);
                        item.Hardware = isHardware;
                        // The first chain sets the CPU/quality hints for the x264 variants, and
                        // the second sets the vendor hints. Each encoder matches at most one
                        // branch across both chains.
                        if (encoder == BBVideoEncoder.x264Encoder) // the best x264 codecs
                            item.ValueAlt = Properties.Resources.x264_best_CPU_and_quality;
                        else if (encoder == BBVideoEncoder.dXVA264Encoder) // the worst x264 coded
                            item.ValueAlt = Properties.Resources.Lower_quality_lower_CPU_usage;
                        if (encoder == BBVideoEncoder.NVIDIA)
                            item.ValueAlt = nVidiaValueAlt;
                        else if (encoder == BBVideoEncoder.Intel)
                            item.ValueAlt = intelValueAlt;
                        else if (encoder == BBVideoEncoder.AMD)
                            item.ValueAlt = amdValueAlt;
                        item.Encoder = encoder;
                        item.Header = false;

                        cbxVideo.Items.Add(item);

                        // Only the encoder kind is compared here, since these entries carry no
                        // device or encoder name.
                        if (app.settings.VideoEncoder == encoder)
                            cbxVideo.SelectedIndex = cbxVideo.Items.Count - 1;

                        bHWCodecsExists |= item.Hardware;
                    }
                }
            }

            // Entries sharing the same vendor hint are handed to CodecRenameFunc together, with
            // one call per vendor.
            CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.ValueAlt == nVidiaValueAlt).ToArray());
            CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.ValueAlt == intelValueAlt).ToArray());
            CodecRenameFunc(cbxVideo.Items.Cast<BBVideoCodec>().Where(x => x.ValueAlt == amdValueAlt).ToArray());

            {
                // Concatenates every item's text and hashes it as a fingerprint of the codec list.
                // When the fingerprint differs from the stored VideoCodecsHash and item 1 is a
                // hardware codec, the new hash is saved and item 1 is selected. This overrides the
                // saved choice whenever the set of encoders changes.
                string sKeysString = "";
                for (int ind = 0; ind < cbxVideo.Items.Count; ind++)
                    sKeysString += cbxVideo.Items[ind]?.ToString();

                int currentKeysSettingsHash = sKeysString.GetHashCode();
                if (currentKeysSettingsHash != app.settings.VideoCodecsHash && cbxVideo.Items.Count > 1 && ((BBVideoCodec)cbxVideo.Items[1]).Hardware)
                {
                    app.settings.VideoCodecsHash = currentKeysSettingsHash;
                    cbxVideo.SelectedIndex = 1;
                }
            }

            // Index 1 always exists here, because a header is only added together with at least
            // one codec. It is the first codec of whichever group came first, hardware when any
            // exists.
            if (cbxVideo.SelectedIndex == -1 && cbxVideo.Items.Count > 0)
                cbxVideo.SelectedIndex = 1; // select first hardware codec (not header)

            // The x264 panel shows when no x264 encoder was found and either there is no hardware
            // codec or DevMode is on. The download warning label is made visible in every case.
            pnlNoX264.Visibility = (!bx264Exists && (!bHWCodecsExists || DevMode)) ? Visibility.Visible : Visibility.Collapsed;
            lblDownloadX264Warning.Visibility = Visibility.Visible;

            // Called after the selection is final, because the FPS list offered depends on the
            // selected codec.
            UpdateFPS();

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Loads the microphone, noise-reduction, PC-audio and push-to-talk controls from settings.
        /// Audio sources that can't be matched fall back to the first entry, and a source with no
        /// entries at all gets disabled in settings.
        /// </summary>
        protected void SetupAudio()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            cbSoundSrcMic.IsChecked = app.settings.AudioMicEnabled;
        
            cbSoundSrcMicNoiseReduction.IsChecked = app.settings.AudioMicNoiseReduction;
            slSoundSrcMicNoiseReductionRate.Value = app.settings.AudioMicNoiseReductionRate;
            // holdUpdateSound is true only while the list is cleared, which marks that clear as
            // code-driven for anything that reads the flag.
            holdUpdateSound = true;
            cbxSoundSrcMicNoiseReductionModel.Items.Clear();
            holdUpdateSound = false;
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.No_Noise);
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.Outside_House);
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.Hum);
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.Keyboard);
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.Fan);
            cbxSoundSrcMicNoiseReductionModel.Items.Add(TNoiseReductionModelCore.Keyboard_Fan_Mix);
       
            // The saved model is used as an index into the six entries just added; a value of 6 or
            // more falls back to index 0.
            if ((int)app.settings.AudioMicNoiseReductionModel < cbxSoundSrcMicNoiseReductionModel.Items.Count)
                cbxSoundSrcMicNoiseReductionModel.SelectedIndex = (int)app.settings.AudioMicNoiseReductionModel;
            else
                cbxSoundSrcMicNoiseReductionModel.SelectedIndex = 0;

            holdUpdateSound = true;
            cbxSoundSrcMic.Items.Clear();
            holdUpdateSound = false;
            // Capture endpoints (argument true) feed the microphone list. A "Default" entry goes
            // first only when at least one endpoint exists. The saved choice is matched on
            // SourceId.
            List<BBAudioEndpoint> audioEndpoints = BBAudio.EnumerateAudioEndpoints(true);
            if (audioEndpoints.Count != 0)
            {
                cbxSoundSrcMic.Items.Add(Properties.Resources.Default);
                foreach (BBAudioEndpoint aEndpoint in audioEndpoints)
                {
                    cbxSoundSrcMic.Items.Add(aEndpoint);
                    if (app.settings.AudioMicEndpoint == aEndpoint.SourceId) cbxSoundSrcMic.SelectedIndex = cbxSoundSrcMic.Items.Count - 1;
                }
            }

            // ASIO devices are appended after the endpoints whether or not any endpoint exists,
            // and are matched on the same SourceId setting.
            var asioDevs = BBAudio.EnumerateAsioDevices();
            foreach (BBAsioDevice asioDev in asioDevs)
            {
                cbxSoundSrcMic.Items.Add(asioDev);
                if (app.settings.AudioMicEndpoint == asioDev.SourceId) cbxSoundSrcMic.SelectedIndex = cbxSoundSrcMic.Items.Count - 1;
            }

            // With no match, index 0 is chosen. That is the "Default" entry when endpoints exist,
            // otherwise the first ASIO device.
            if (cbxSoundSrcMic.Items.Count > 0 && cbxSoundSrcMic.SelectedIndex == -1)
                cbxSoundSrcMic.SelectedIndex = 0;

            // The selection is still -1 only when the list is empty: no endpoints and no ASIO
            // devices. In that case the microphone is switched off in settings.
            if (cbxSoundSrcMic.SelectedIndex == -1)
            {
                app.settings.AudioMicEnabled = false;
                SetSrcAsioChannelsVisible();
            }

            cbSoundSrcPC.IsChecked = app.settings.AudioPCEnabled;
            holdUpdateSound = true;
            cbxSoundSrcPC.Items.Clear();
            holdUpdateSound = false;
            // Render endpoints (argument false) feed the PC-audio list. Unlike the microphone
            // list, no ASIO devices are added, and the fallback to "Default" happens inside the
            // block.
            audioEndpoints = BBAudio.EnumerateAudioEndpoints(false);
            if (audioEndpoints.Count != 0)
            {
                cbxSoundSrcPC.Items.Add(Properties.Resources.Default);
                foreach (BBAudioEndpoint aEndpoint in audioEndpoints)
                {
                    cbxSoundSrcPC.Items.Add(aEndpoint);
                    if (app.settings.AudioPCEndpoint == aEndpoint.SourceId) cbxSoundSrcPC.SelectedIndex = cbxSoundSrcPC.Items.Count - 1;
                }

                if (cbxSoundSrcPC.SelectedIndex == -1)
                    cbxSoundSrcPC.SelectedIndex = 0;
            }

            // An empty PC list leaves the selection at -1 and disables PC audio in settings.
            if (cbxSoundSrcPC.SelectedIndex == -1)
                app.settings.AudioPCEnabled = false;

            rbSoundSrcPCGame.IsChecked = app.settings.bCaptureAudioDirectlyFromTheGame;
            rbSoundSrcPCSystem.IsChecked = !app.settings.bCaptureAudioDirectlyFromTheGame;

            slSoundSrcGame.Value = app.settings.ui32GameAudioVolumePercents;

            // The check box shows the inverse of AudioMixSounds: checked means separate tracks,
            // that is, sounds not mixed.
            cbSoundsSeparateTracks.IsChecked = !app.settings.AudioMixSounds;

            cbPushToTalk.IsChecked = app.settings.mbMicrophoneBehaviour == TMicrophoneBehaviourCore.PushToTalk;
            // The saved push-to-talk gesture string is turned back into a gesture. Its handler is
            // then called directly, so its handling runs for the loaded value too.
            hkPushToTalk.Value = BBKeyGesture.StringToKeyGesture(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.PushToTalk)]);
            hkPushToTalk_ValueChanged(hkPushToTalk, null);
            // The mute-microphone hotkey is greyed out while push-to-talk is on.
            lblMuteMicrophone.IsEnabled = !cbPushToTalk.IsChecked.Value;
            hkMuteMicrophone.IsEnabled = !cbPushToTalk.IsChecked.Value;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Copies the chosen codec into settings. Only the fields belonging to that encoder kind
        /// are overwritten: the MF name, the NVENC adapter id, or the FBv5 name and type. The
        /// others keep their earlier values.
        /// </summary>
        private void cbxVideo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cbxVideo.SelectedItem != null)
            {
                BBVideoCodec item = (BBVideoCodec)cbxVideo.SelectedItem;

                app.settings.VideoEncoder = item.Encoder;
                if (item.Encoder == BBVideoEncoder.H264EncoderMFT)
                    app.settings.VideoMSMFEncoder = item.VideoMSMFEncoder;
                if (item.Encoder == BBVideoEncoder.NVIDIA)
                    app.settings.VideoNvEncAdapterId = item.VideoNvEncAdapterId;
                if (item.Encoder == BBVideoEncoder.FBv5)
                {
                    app.settings.sFBv6EncoderName = item.Value;
                    app.settings.i32FBv6EncoderType = (int)item.EncoderType;
                }

                // The NVENC options show only for RTX adapters that report the matching
                // capability; otherwise both are collapsed.
                cbNvEncSupportPsychoAQ.Visibility = (item.RTXVideo && item.SupportsPsychoAQ) ? Visibility.Visible : Visibility.Collapsed;
                cbNvEncSupportLookAhead.Visibility = (item.RTXVideo && item.SupportsLookAhead) ? Visibility.Visible : Visibility.Collapsed;

                // UpdateFPS runs before UpdateForm, so the FPS list and settings.FPS already match
                // the new codec when the form refreshes.
                UpdateFPS();
                UpdateForm();

                UpdateStreamBitrateControls();

                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// With DefaultFPS set, a hardware codec gets 30 and any other codec gets 20; otherwise the
        /// saved FPS is used. In every case SetFPS snaps the value to an entry in the list.
        /// </summary>
        private void UpdateFPS()
        {
            bool bItemHW = false;
            if (cbxVideo.SelectedItem != null)
                bItemHW = ((BBVideoCodec)cbxVideo.SelectedItem).Hardware;

            if (app.settings.DefaultFPS)
            {
                if (bItemHW)
                    SetFPS(30);
                else
                    SetFPS(20);
            }
            else
                SetFPS(app.settings.FPS);
        }

        /// <summary>
        /// Picks the high or normal FPS list for the selected codec, selects an entry for fps, and
        /// writes that entry back to settings.FPS. The stored value therefore always matches a list
        /// entry.
        /// </summary>
        private void SetFPS(int fps)
        {
            // Marks the following selection changes as code-driven, so cbxFPS_SelectionChanged
            // ignores them and doesn't clear DefaultFPS.
            bFPSUpdateFromCode = true;

            bool bIsNGXSupportsValue = false;
            if (cbxVideo.SelectedItem != null)
            {
                BBVideoCodec vid = ((BBVideoCodec)cbxVideo.SelectedItem);
                // The high FPS list is offered for NVIDIA and AMD encoders, for hardware MF
                // encoders whose name contains "amd", and for hardware FBv5 codecs whose name
                // contains "amd" or "nvidia".
                if((vid.Encoder == BBVideoEncoder.H264EncoderMFT && vid.Hardware && vid.VideoMSMFEncoder.ToLower().Contains("amd")) ||
                   vid.Encoder == BBVideoEncoder.NVIDIA ||
                   vid.Encoder == BBVideoEncoder.AMD ||
                   (vid.Encoder == BBVideoEncoder.FBv5 && vid.Hardware && (vid.Value.ToLower().Contains("amd") || vid.Value.ToLower().Contains("nvidia"))))
                    bIsNGXSupportsValue = true;
            }

            // ItemsSource is reassigned only when it really changes, which avoids resetting the
            // list for no reason.
            if (bIsNGXSupportsValue && cbxFPS.ItemsSource != highFpsItems)
                cbxFPS.ItemsSource = highFpsItems;
            else if (!bIsNGXSupportsValue && cbxFPS.ItemsSource != normalFpsItems)
                cbxFPS.ItemsSource = normalFpsItems;

            // Selects the first entry, in list order, that is not below fps. For example, with
            // entries 20, 30, 60 a requested 25 selects 30.
            for (int ind = 0; ind < cbxFPS.Items.Count; ind++)
            {
                int cbFps = (int)cbxFPS.Items[ind];
                if (fps <= cbFps)
                {
                    cbxFPS.SelectedIndex = ind;
                    break;
                }
            }

            // When fps is above every entry, the last entry is taken. For example, 144 with
            // entries 20, 30, 60 gives 60.
            if (cbxFPS.SelectedIndex == -1)
                cbxFPS.SelectedIndex = cbxFPS.Items.Count - 1; // select FPS item

            app.settings.FPS = (int)cbxFPS.SelectedItem;
            bFPSUpdateFromCode = false;
        }

        private void cbxFPS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bFPSUpdateFromCode) return;

            // A manual pick turns off DefaultFPS, so later codec changes keep this rate (snapped
            // to the new list) instead of 30 or 20.
            app.settings.DefaultFPS = false;

            app.settings.FPS = (int)cbxFPS.SelectedItem;

            OnSettingChanged();
            UpdateForm();
        }

        /// <summary>
        /// Maps the stored quality to a combo index: 0→0, 1 and 2→1, 3→2, and 4 or anything
        /// higher→3.
        /// </summary>
        private void SetQualityFromSettings(int quality)
        {
            if (quality == 0)
                cbxQuality.SelectedIndex = 0;
            else if (quality == 1 || quality == 2)
                cbxQuality.SelectedIndex = 1;
            else if (quality == 3)
                cbxQuality.SelectedIndex = 2;
            else if (quality == 4)
                cbxQuality.SelectedIndex = 3;
            else cbxQuality.SelectedIndex = 3; // for 4K
        }

        /// <summary>
        /// The reverse mapping writes 0, 1, 3 or 4. A stored 2 therefore shows as index 1 and
        /// becomes 1 once the user picks that entry.
        /// </summary>
        private void cbxQuality_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            switch (cbxQuality.SelectedIndex)
            {
                case 0:
                    app.settings.Quality = 0;
                    break;
                case 1:
                    app.settings.Quality = 1;
                    break;
                case 2:
                    app.settings.Quality = 3;
                    break;
                case 3:
                    app.settings.Quality = 4;
                    break;
                default:
                    app.settings.Quality = 0;
                    break;
            }

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Clears the given hotkey to VKey 0 with no modifiers when another of the eight listed
        /// hotkeys already has the same key and modifiers. hkMarker2 is not in the list.
        /// </summary>
        void CheckHotkeyValue(BBHotKey hotkey)
        {
            BBHotKey[] allHotkeys = new BBHotKey[]
            {
                hkRecord,
                hkPause,
                hkScreenshot,
                hkClips,
                hkMarker,
                hkMuteMicrophone,
                hkPushToTalk,
                hkRadialMenu
            };

            // Unassigned hotkeys (VKey 0) are never checked, so any number of them may be empty at
            // once.
            if (hotkey.Value.VKey == 0) return;

            foreach(var item in allHotkeys)
            {
                // Mute-microphone and push-to-talk are allowed to share one gesture.
                if (hotkey == hkMuteMicrophone && item == hkPushToTalk) continue;
                if (hotkey == hkPushToTalk && item == hkMuteMicrophone) continue;

                if (item != hotkey)
                {
                    if(item.Value.VKey == hotkey.Value.VKey &&
                      item.Value.Modifiers == hotkey.Value.Modifiers)
                    {
                        hotkey.Value = new BBKeyGesture(0, ModifierKeys.None, false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each hotkey handler checks for a clash first, so the settings store the cleared gesture
        /// when there is a duplicate. The gesture is saved as a string under the hotkey's name. The
        /// record hotkey also refreshes the HUD shortcut reminder and the recording warning.
        /// </summary>
        private void hkRecord_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.RECORD)] = BBKeyGesture.KeyGestureToString(hkRecord.Value);
            SetUIToWebBrowser();

            SetHUDInUIShortcutReminder();
            UpdateRecordingWarning();

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void hkPause_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.PAUSE)] = BBKeyGesture.KeyGestureToString(hkPause.Value);
            SetUIToWebBrowser();
            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void hkScreenshot_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.CAPTUREFRAME)] = BBKeyGesture.KeyGestureToString(hkScreenshot.Value);
            SetUIToWebBrowser();
            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void hkClips_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.SAVENLASTSECONDS)] = BBKeyGesture.KeyGestureToString(hkClips.Value);
            SetUIToWebBrowser();

            // The clip label is rebuilt from the display form of the stored clip hotkey, so it
            // follows the new key or shows the cleared one.
            string sHK = HotkeyToDisplayHotkey(app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.SAVENLASTSECONDS)]);
            lblClipText.Text = String.Format(Properties.Resources.seconds_of_gameplay, sHK);

            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// hkMarker and hkMarker2 mirror one gesture. preventUpdateMarker stops the handler from
        /// re-entering when it sets the other control's Value. The sender may be either control,
        /// and the value is saved after both are in sync.
        /// </summary>
        private void hkMarker_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (preventUpdateMarker)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, prevent update");
                return;
            }

            CheckHotkeyValue(sender as BBHotKey);

            preventUpdateMarker = true;
            hkMarker.Value = (sender as BBHotKey).Value;
            hkMarker2.Value = (sender as BBHotKey).Value;
            preventUpdateMarker = false;

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Add_Marker)] = BBKeyGesture.KeyGestureToString(hkMarker.Value);
            SetUIToWebBrowser();
            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void hkMuteMicrophone_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Mute_Microphone)] = BBKeyGesture.KeyGestureToString(hkMuteMicrophone.Value);
            SetUIToWebBrowser();
            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void hkRadialMenu_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            CheckHotkeyValue(sender as BBHotKey);

            app.settings.HotKeys[THotKeysCore.Name(THotKeysCore.Radial_Menu)] = BBKeyGesture.KeyGestureToString(hkRadialMenu.Value);
            SetUIToWebBrowser();
            OnSettingChanged();

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns the chosen folder, or the given path unchanged when the dialog is cancelled or
        /// returns a blank path.
        /// </summary>
        private string SelectFolder(string path)
        {
            var selectFileFolderDlg = new System.Windows.Forms.FolderBrowserDialog();
            selectFileFolderDlg.SelectedPath = path;

            if (selectFileFolderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(selectFileFolderDlg.SelectedPath))
                path = selectFileFolderDlg.SelectedPath;

            return path;
        }

        private void btnSaveTo_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The text box, and then SavePath, always get a value; after a cancel it is the
            // previous text.
            edtSaveTo.Text = SelectFolder(edtSaveTo.Text);
            app.settings.SavePath = edtSaveTo.Text;

            OnSettingChanged();

            OnSavePathChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns the root of SavePath without its trailing backslash. For example, "D:\Videos"
        /// resolves to the root "D:\" and is returned as "D:". A relative SavePath is first
        /// resolved by DirectoryInfo.
        /// </summary>
        string GetSavePathDriveLetter()
        {
            string letter = Path.GetPathRoot(new DirectoryInfo(app.settings.SavePath).FullName);
            if (letter.EndsWith(@"\"))
                letter = letter.Remove(letter.Length - 1); // remove trailing slash
            return letter;
        }

        void OnSavePathChanged()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            lblKeepSpaceOnDisk.Text = String.Format(Properties.Resources.Mb_free_space_remains_on_the_drive, GetSavePathDriveLetter());

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Stores the check state, then refreshes the form and microphone controls and pushes the
        /// state to the web view before notifying that settings changed.
        /// </summary>
        private void cbSoundSrcMic_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.AudioMicEnabled = cbSoundSrcMic.IsChecked.Value;
            UpdateForm();

            UpdateSoundSrcMic();
            SetUIToWebBrowser();
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbSoundSrcMicNoiseReduction_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.AudioMicNoiseReduction = cbSoundSrcMicNoiseReduction.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void slSoundSrcMicNoiseReductionRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.AudioMicNoiseReductionRate = (float)slSoundSrcMicNoiseReductionRate.Value;
            // The rate is stored on every change. While currentSlider_IsDragging is true,
            // OnSettingChanged is held back, so a drag doesn't raise a notification for each step.
            if (!currentSlider_IsDragging)
                OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
