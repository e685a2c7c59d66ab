// Stand-in for the encoder enumeration of BBGamesRecorderBase.dll (native, not available).
// It reports no hardware encoders and only the software H.264 encoder that Windows ships.
using System.Collections.Generic;

namespace BBGamesRecorderCore
{
  public class BBVideo
  {
    private const string SoftwareEncoderName = "H264 Encoder MFT";

    public static bool CanUseAMDVCEEnc()
    {
      return false;
    }

    public static bool CanUseIntelH264HWEnc()
    {
      return false;
    }

    public static bool CanUsex264vfwEnc()
    {
      return false;
    }

    public static List<BBVideoH264Encoder> EnumerateMFEncoders()
    {
      return new List<BBVideoH264Encoder> { new BBVideoH264Encoder { Name = SoftwareEncoderName, IsHardware = false } };
    }

    public static List<BBVideoNvEncAdapter> EnumerateNvEncAdapters()
    {
      return new List<BBVideoNvEncAdapter>();
    }

    public static IEnumerable<BBVideoFBv6Encoder> EnumerateFBv6Encoders(bool includeSoftware)
    {
      var encoders = new List<BBVideoFBv6Encoder>();
      if (includeSoftware)
      {
        encoders.Add(new BBVideoFBv6Encoder { Type = TFBv6VideoEncoderTypeCore.H264EncoderMFT, IsHardware = false, Name = SoftwareEncoderName });
      }
      return encoders;
    }
  }

  /// <summary>
  /// An encoder of the new encoder family.
  /// </summary>
  public class BBVideoFBv6Encoder
  {
    public TFBv6VideoEncoderTypeCore Type { get; set; }
    public bool IsHardware { get; set; }
    public string Name { get; set; }
  }
}
