/*
 * Four stacking moves numbered 0 to 3, from SendToBack through BringToFront.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Visual
{
  public enum ChangeDepthMode
  {
    SendToBack,
    SendBackward,
    BringForward,
    BringToFront
  }
}
