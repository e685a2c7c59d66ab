/*
 * Single-member enum; SoundBase is its only value, zero.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Sound
{
  public enum SoundType
  {
    SoundBase
  }
}
