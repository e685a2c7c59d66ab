using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo.Visual
{
  /// <summary>
  /// Shares Clone and Remove with VOBaseControlActionKind, but with different values.
  /// </summary>
  public enum VOBaseTimelineActionKind
  {
    Play,
    Stop,
    Clone,
    Remove
  }
}
