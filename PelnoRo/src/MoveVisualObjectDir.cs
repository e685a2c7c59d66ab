/*
 * Four direction values numbered 0 to 3: left, up, right, down.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum MoveVisualObjectDir
  {
    Left,
    Up,
    Right,
    Down
  }
}
