/*
 * Two values telling a position change apart from a selection change.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum TimelineTimeKind
  {
    PosChanged,
    SelectionChanged
  }
}
