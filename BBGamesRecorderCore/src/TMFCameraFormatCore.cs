using System;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// A capture format of a webcam. The Get*Order methods rank the variants of one resolution:
  /// lower is preferred.
  /// </summary>
  public class TMFCameraFormatCore
  {
    private static readonly string[] amFormatOrder = { "FORMAT_VideoInfo2", "FORMAT_VideoInfo" };
    private static readonly string[] subtypeOrder = { "MFVideoFormat_NV12", "MFVideoFormat_YUY2", "MFVideoFormat_MJPG", "MFVideoFormat_RGB32", "MFVideoFormat_RGB24" };

    public uint index;
    public uint width;
    public uint height;
    public double MF_MT_FRAME_RATE;
    public string pMF_MT_AM_FORMAT_TYPEName;
    public string pMF_MT_SUBTYPEName;

    public int GetAMFormatOrder()
    {
      return Order(amFormatOrder, pMF_MT_AM_FORMAT_TYPEName);
    }

    public int GetSubtypeOrder()
    {
      return Order(subtypeOrder, pMF_MT_SUBTYPEName);
    }

    /// <summary>
    /// Higher frame rates first.
    /// </summary>
    public int GetFPSOrder()
    {
      return -(int)Math.Round(MF_MT_FRAME_RATE);
    }

    public override string ToString()
    {
      return string.Format("{0}x{1}", width, height);
    }

    private static int Order(string[] order, string name)
    {
      int i = Array.IndexOf(order, name);
      return i < 0 ? order.Length : i;
    }
  }

  /// <summary>
  /// A webcam; SymbolicLink identifies it in the settings.
  /// </summary>
  public class TMFCameraSourceCore
  {
    public string Name;
    public string SymbolicLink;

    public override string ToString()
    {
      return Name;
    }
  }
}
