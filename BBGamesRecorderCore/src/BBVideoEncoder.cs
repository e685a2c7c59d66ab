using System.ComponentModel;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// The eight video encoders. dXVA264Encoder must stay above zero,
  /// because the settings page stores it negated.
  /// </summary>
  public enum BBVideoEncoder
  {
    [Hardware(true), Description("NVIDIA")]
    NVIDIA,
    [Hardware(true), Description("AMD")]
    AMD,
    [Hardware(true), Description("Intel")]
    Intel,
    [Description("OpenH264")]
    dXVA264Encoder,
    [Description("Software")]
    Software,
    [Description("H264 Encoder MFT")]
    H264EncoderMFT,
    [Description("x264")]
    x264Encoder,
    [Description("FBv5")]
    FBv5
  }
}
