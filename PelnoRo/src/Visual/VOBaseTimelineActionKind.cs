/*
 * Four action values numbered 0 to 3: Play, Stop, Clone, Remove.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Visual
{
  public enum VOBaseTimelineActionKind
  {
    Play,
    Stop,
    Clone,
    Remove
  }
}
