using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// PosChanged is 0 and is the default value.
  /// </summary>
  public enum TimelineTimeKind
  {
    PosChanged,
    SelectionChanged
  }
}
