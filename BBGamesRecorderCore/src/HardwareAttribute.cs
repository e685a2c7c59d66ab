using System;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Marks a BBVideoEncoder member as a hardware encoder.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class HardwareAttribute : Attribute
  {
    public bool IsHardware { get; private set; }

    public HardwareAttribute(bool isHardware)
    {
      IsHardware = isHardware;
    }
  }
}
