namespace BBGamesRecorderCore
{
  /// <summary>
  /// Encoder types of the new encoder family. The settings page also lists the unnamed types
  /// 2 and 4 by number; x264Encoder is the stored type 5.
  /// </summary>
  public enum TFBv6VideoEncoderTypeCore
  {
    H264EncoderMFT = 1,
    NVIDIA = 3,
    x264Encoder = 5
  }
}
