/*
 * Six video state values numbered 0 to 5; VS_close equals Closed.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum VideoStateKind
  {
    Opened,
    Closed,
    BeforePlay,
    Play,
    Stop,
    Complete,
    VS_close = Closed
  }
}
