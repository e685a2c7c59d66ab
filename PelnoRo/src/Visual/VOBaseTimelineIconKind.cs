/*
 * Three icon values numbered 0 to 2: Text, Skull, Sound.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Visual
{
  public enum VOBaseTimelineIconKind
  {
    Text,
    Skull,
    Sound
  }
}
