/*
 * Three button layouts: Close alone, Ok with Cancel, Ok with Custom.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum SideDialogButtons
  {
    Close,
    OkCancel,
    OkCustom
  }
}
