/*
 * Enums of capture settings in which several later members are aliases of earlier values, giving
 * extra names without adding new values.
 */
namespace BBGamesRecorderCore
{
  public enum TGlobalCaptureModesCore
  {
    gcmGameCaptureMode,
    gcmFullscreen,
    gcmOn,
    /// <summary>
    /// Aliases: D3D9 is 0, and Fullscreen and gcmCaptureDesktop are both 1, so only 0 to 2 are
    /// distinct.
    /// </summary>
    D3D9 = gcmGameCaptureMode,
    Fullscreen = gcmFullscreen,
    gcmCaptureDesktop = gcmFullscreen
  }

  public enum TRecordCursorModesCore
  {
    rcm_Yes,
    rcm_No,
    rcm_WhenMoving,
    /// <summary>
    /// CapturedApp is 0 and Desktop is 1; rcm_WhenMoving at 2 has no alias.
    /// </summary>
    CapturedApp = rcm_Yes,
    Desktop = rcm_No
  }

  public enum TRTMPBitrateModeCore
  {
    BITRATE_CONTROL_MODE_ADAPTIVE,
    BITRATE_CONTROL_MODE_CUSTOM,
    Adaptive = BITRATE_CONTROL_MODE_ADAPTIVE
  }

  public enum TMicrophoneBehaviourCore
  {
    Permanent,
    ptm,
    PushToTalk = ptm
  }

  public enum TBBStreamerProtocolCore
  {
    spcRTMPStreamer
  }

  /// <summary>
  /// Each value is its position in the settings combo box.
  /// </summary>
  public enum TNoiseReductionModelCore
  {
    No_Noise,
    Outside_House,
    Hum,
    Keyboard,
    Fan,
    Keyboard_Fan_Mix
  }

  public enum TFrameRateTypesCore
  {
    Normal
  }
}
