namespace BBGamesRecorderCore
{
  /// <summary>
  /// An entry of the video encoder list on the settings page: a group header or an encoder.
  /// </summary>
  public class BBVideoCodec
  {
    public string Value { get; set; }
    public string ValueAlt { get; set; }
    public bool Header { get; set; }
    public bool Hardware { get; set; }
    public bool SupportsPsychoAQ { get; set; }
    public bool SupportsLookAhead { get; set; }
    public bool RTXVideo { get; set; }
    public BBVideoEncoder Encoder { get; set; }
    public TFBv6VideoEncoderTypeCore EncoderType { get; set; }
    public string VideoMSMFEncoder { get; set; }
    public uint VideoNvEncAdapterId { get; set; }

    public override string ToString()
    {
      return string.IsNullOrEmpty(ValueAlt) ? Value : Value + " - " + ValueAlt;
    }
  }

  /// <summary>
  /// A Media Foundation H.264 encoder found on this machine.
  /// </summary>
  public class BBVideoH264Encoder
  {
    public string Name { get; set; }
    public bool IsHardware { get; set; }
  }

  /// <summary>
  /// A graphics adapter that offers the NVIDIA hardware encoder.
  /// </summary>
  public class BBVideoNvEncAdapter
  {
    public string Descr { get; set; }
    public uint DeviceId { get; set; }
    public bool bSupportsPsychoAQ { get; set; }
    public bool bSupportsLookAhead { get; set; }
  }
}
