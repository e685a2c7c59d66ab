/*
 * Undefined is -1, so default(VOType) is VOTextBox (0), not Undefined.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo.Visual
{
  public enum VOType
  {
    Undefined = -1,
    VOTextBox = 0,
    VOSticker = 1,
  }
}
