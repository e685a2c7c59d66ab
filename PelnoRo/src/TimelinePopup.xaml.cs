/*
 * Single-member enum; Marker is its only value, zero.
 */
using System.Windows;
using BBCustomControls;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum TimelinePopupKind
  {
    Marker,
  }
}
