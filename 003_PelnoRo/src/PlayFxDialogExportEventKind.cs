using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// Has a single member, so its default value is SizeOptionSwitch.
  /// </summary>
  public enum PlayFxDialogExportEventKind
  {
    SizeOptionSwitch
  }
}
