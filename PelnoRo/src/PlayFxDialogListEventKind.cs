using System.Windows;
using System.Windows.Controls;
using BBCustomControls;
using BBLogLibraryCore;

namespace PelnoRo
{
  /// <summary>
  /// Each member's summary names the argument type passed as E. Handlers must cast E to the type
  /// listed for that member.
  /// </summary>
  public enum PlayFxDialogListEventKind
  {
    /// <summary>
    /// E = DragEventArgs
    /// </summary>
    DragItem,

    /// <summary>
    /// E = {MouseEventArgs, EditPreview, IBBPreviewProvider}
    /// </summary>
    ClickItem,

    /// <summary>
    /// E = DragEventArgs
    /// </summary>
    Add,

    /// <summary>
    /// E = IBBPreviewProvider
    /// </summary>
    Remove,

    /// <summary>
    /// E = IBBPreviewProvider
    /// </summary>
    StarSwitch
  }
}
