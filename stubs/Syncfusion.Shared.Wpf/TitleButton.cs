// Stand-in for Syncfusion.Windows.Shared.TitleButton (commercial Syncfusion.Shared.Wpf): a plain Button for title bars.
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// Button placed in a window's title bar.
    /// </summary>
    public class TitleButton : Button
    {
    }
}
