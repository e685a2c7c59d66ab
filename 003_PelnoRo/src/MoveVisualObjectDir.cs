using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// Implicit values 0 to 3, going clockwise from Left.
  /// </summary>
  public enum MoveVisualObjectDir
  {
    Left,
    Up,
    Right,
    Down
  }
}
