/*
 * One value, SizeOptionSwitch, with SelectionSwitch as an alias of zero.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum PlayFxDialogExportEventKind
  {
    SizeOptionSwitch,
    SelectionSwitch = SizeOptionSwitch
  }
}
