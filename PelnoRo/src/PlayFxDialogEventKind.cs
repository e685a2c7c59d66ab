/*
 * Four dialog event values numbered 0 to 3: Show, Cancel, Ok, FormCustom.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum PlayFxDialogEventKind
  {
    Show,
    Cancel,
    Ok,
    FormCustom
  }
}
