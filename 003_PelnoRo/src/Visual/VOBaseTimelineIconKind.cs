using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo.Visual
{
  /// <summary>
  /// Implicit values 0 to 2; the default value is Text.
  /// </summary>
  public enum VOBaseTimelineIconKind
  {
    Text,
    Skull,
    Sound
  }
}
