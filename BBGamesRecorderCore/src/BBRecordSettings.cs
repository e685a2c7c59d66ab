/*
 * Holds every recording option with its first-start value and stores them as RecordSettings.xml
 * through the BBSettings helpers. XmlSerializer builds the object with these initializers and then
 * sets only the members found in the file, so an option missing from an older file keeps its
 * default here. Public fields such as OutputFrameWidth and WebcamRect are serialized like the
 * properties. Enum-typed members are written by name, while i32FBv6EncoderType holds its enum as a
 * number.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Recording settings: audio, video, capture, storage, HUD, webcam and streaming. The
  /// defaults are what a first start shows on the settings pages.
  /// </summary>
  public class BBRecordSettings : BBSettings
  {
    /// <summary>
    /// Name of the file in the settings folder. Load and Save both use it, so changing it leaves an
    /// existing file unread.
    /// </summary>
    private const string FileName = "RecordSettings.xml";

    /* Audio */
    public bool AudioMicEnabled { get; set; } = false;
    public string AudioMicEndpoint { get; set; } = "";
    public bool AudioMicIsAsio { get; set; } = false;
    public int AudioMicAsioL { get; set; } = 0;
    public int AudioMicAsioR { get; set; } = 1;
    public bool AudioMicNoiseReduction { get; set; } = false;
    public TNoiseReductionModelCore AudioMicNoiseReductionModel { get; set; } = TNoiseReductionModelCore.No_Noise;
    public float AudioMicNoiseReductionRate { get; set; } = 50;
    public bool AudioMixSounds { get; set; } = true;
    public bool AudioPCEnabled { get; set; } = true;
    public string AudioPCEndpoint { get; set; } = "";
    public bool bCaptureAudioDirectlyFromTheGame { get; set; } = false;
    /// <summary>
    /// The volume percentages are unsigned and start at 100; the microphone gain percentage beside
    /// them starts at 0.
    /// </summary>
    public uint ui32AsioAudioVolumePercents { get; set; } = 100;
    public uint ui32GameAudioVolumePercents { get; set; } = 100;
    public uint ui32MicAudioVolumeGainPercents { get; set; } = 0;
    public uint ui32PCAudioVolumePercents { get; set; } = 100;
    public TMicrophoneBehaviourCore mbMicrophoneBehaviour { get; set; } = TMicrophoneBehaviourCore.Permanent;

    /// <summary>
    /// Hotkeys by THotKeysCore.Name; each of them has a default.
    /// </summary>
    public BBHotKeysList HotKeys { get; set; } = new BBHotKeysList
    {
      { THotKeysCore.Name(THotKeysCore.RECORD), "Ctrl+F9" },
      { THotKeysCore.Name(THotKeysCore.PAUSE), "Ctrl+F10" },
      { THotKeysCore.Name(THotKeysCore.CAPTUREFRAME), "Ctrl+F8" },
      { THotKeysCore.Name(THotKeysCore.SAVENLASTSECONDS), "Ctrl+F7" },
      { THotKeysCore.Name(THotKeysCore.Add_Marker), "Ctrl+F6" },
      { THotKeysCore.Name(THotKeysCore.Mute_Microphone), "Ctrl+F5" },
      { THotKeysCore.Name(THotKeysCore.Radial_Menu), "Ctrl+F4" },
      { THotKeysCore.Name(THotKeysCore.PushToTalk), "Ctrl+F3" }
    };

    /* Video */
    public BBVideoEncoder VideoEncoder { get; set; } = BBVideoEncoder.FBv5;
    public string VideoMSMFEncoder { get; set; } = "";
    public uint VideoNvEncAdapterId { get; set; } = 0;
    public bool VideoNvEncPsychoAQ { get; set; } = false;
    public bool VideoNvEncLookAhead { get; set; } = false;
    public int VideoCodecsHash { get; set; } = 0;
    /// <summary>
    /// Kept as an int cast from TFBv6VideoEncoderTypeCore, so it is saved as a number, and a value
    /// with no enum member still loads.
    /// </summary>
    public int i32FBv6EncoderType { get; set; } = (int)TFBv6VideoEncoderTypeCore.NVIDIA;
    public string sFBv6EncoderName { get; set; } = "";
    public string sFBv6Encoderx264ExePath { get; set; } = "";
    public int Quality { get; set; } = 1;
    public int FPS { get; set; } = 30;
    public bool DefaultFPS { get; set; } = true;
    public TFrameRateTypesCore FrameRateType { get; set; } = TFrameRateTypesCore.Normal;
    public int GOPLength { get; set; } = 60;
    /// <summary>
    /// A public field rather than a property; XmlSerializer still reads and writes it, as it does
    /// ChromeHookMargin and WebcamRect.
    /// </summary>
    public int OutputFrameWidth = 0;
    public int OutputFrameHeight = 0;
    public bool bDisablePaddingForFinalImage { get; set; } = false;
    public bool bMSMFEncoderDisableAsynchronousEvents { get; set; } = true;
    public bool bVideoUseSharedSurfaces { get; set; } = false;

    /* Capture */
    public TGlobalCaptureModesCore gcmGlobalCaptureMode { get; set; } = TGlobalCaptureModesCore.gcmGameCaptureMode;
    public TRecordCursorModesCore rcmRecordCursorMode { get; set; } = TRecordCursorModesCore.rcm_Yes;
    public int GameSwitching { get; set; } = 0;
    public bool bChromeHookAllowed2 { get; set; } = false;
    /// <summary>
    /// A struct field with no initializer, so a new object has all four sides at zero.
    /// </summary>
    public Thickness ChromeHookMargin;
    public bool bFacebookGameroomHookAllowed { get; set; } = false;
    public bool bFullscreenCaptureRegion { get; set; } = false;
    /// <summary>
    /// new Int32Rect() has zero position and size; it stays in the file even while
    /// bFullscreenCaptureRegion is false.
    /// </summary>
    public Int32Rect rFullscreenCaptureRegion { get; set; } = new Int32Rect();
    public string sFullscreenCaptureDisplay { get; set; } = "";
    public int SaveLastSeconds { get; set; } = 30;

    /* Storage */
    public string SavePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), BBConst.AppNameLong);
    /// <summary>
    /// The default is the Exports subfolder of the default SavePath, not of a SavePath the user
    /// changed, since both are built when the object is constructed.
    /// </summary>
    public string ExportPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), BBConst.AppNameLong, "Exports");
    public string ScreenshotPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), BBConst.AppNameLong);
    public bool LimitDiskSpace { get; set; } = false;
    public int LimitDiskSpaceSize { get; set; } = 50;
    public long KeepSpaceOnDisk { get; set; } = 0;

    /* HUD */
    public bool HUDShow { get; set; } = true;
    public bool HUDShowFPS { get; set; } = true;
    public bool HUDShowInfo { get; set; } = true;
    public bool HUDShowRecordingDuration { get; set; } = true;
    public bool HUDShowShortcutReminder { get; set; } = true;
    public bool HUDVisibleInRecording { get; set; } = true;
    public int HUDInset { get; set; } = 10;
    public int HUDPosition { get; set; } = 0;

    /* Webcam */
    public bool RecordWebcam { get; set; } = false;
    /// <summary>
    /// XmlSerializer writes no element for a null string, so an unset source stays null after a
    /// save and load.
    /// </summary>
    public string WebcamSource { get; set; } = null;
    public int WebcamFormat { get; set; } = -1;
    /// <summary>
    /// A struct field with no initializer, so it starts at zero position and size, not at
    /// Rect.Empty.
    /// </summary>
    public Rect WebcamRect;
    public bool WebcamRotate180 { get; set; } = false;
    public bool WebcamWide { get; set; } = false;
    public bool WebcamOptimiseFormat { get; set; } = true;
    public bool WebcamHideRecording { get; set; } = false;
    public double WebcamOpacity { get; set; } = 1;
    public bool bUseChromaKeying { get; set; } = false;
    public Color ChromakeyColor { get; set; } = Colors.Green;
    public float fChromaKeyingSensitivity { get; set; } = 0.35f;
    public float fChromaKeyingSmoothing { get; set; } = 0.1f;
    public bool UseChromakeyBackground { get; set; } = false;
    /// <summary>
    /// Null and an empty string both mean no background to GetChromakeyBackground.
    /// </summary>
    public string ChromakeyBackground { get; set; } = null;

    /* Streaming */
    public bool StreamingEnabled { get; set; } = false;
    public string StreamingProvider { get; set; } = "Custom";
    public string StreamingCustomServerUrl { get; set; } = "";
    public TRTMPBitrateModeCore bmRTMPBitrateMode { get; set; } = TRTMPBitrateModeCore.BITRATE_CONTROL_MODE_ADAPTIVE;
    public uint ui32RTMPBitrate { get; set; } = 6000;
    public uint ui32RTMPOutputBitrateLimitKbps { get; set; } = 0;
    public ulong ui64RTMPPrebufferStreamMs { get; set; } = 0;
    public bool bRTMPSaveToFile { get; set; } = false;
    public TBBStreamerProtocolCore spRTMPStreamerProtocol { get; set; } = TBBStreamerProtocolCore.spcRTMPStreamer;

    /* Other */
    public BBLogLevel LogLevel { get; set; } = BBLogLevel.Debug;

    /// <summary>
    /// Path of the chosen chroma-key background image, or null while none has been chosen.
    /// </summary>
    public string GetChromakeyBackground()
    {
      // Treats null and empty alike, so a path cleared to "" reads back as null.
      return string.IsNullOrEmpty(ChromakeyBackground) ? null : ChromakeyBackground;
    }

    public void SetChromakeyBackground(string path)
    {
      // Stored as given; an empty or null path is accepted and later read as no background.
      ChromakeyBackground = path;
    }

    public static BBRecordSettings Load()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // The cast holds because the base Load returns an object of the type passed: the file, its
      // .bak copy, or a new object with these defaults.
      BBRecordSettings settings = (BBRecordSettings)Load(FileName, typeof(BBRecordSettings));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return settings;
    }

    public void Save(bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // Passing null as the folder keeps the file in the settings folder. With checkLoad, the old
      // file stays unless the new one deserializes.
      Save(FileName, this, null, checkLoad);
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }
  }
}
