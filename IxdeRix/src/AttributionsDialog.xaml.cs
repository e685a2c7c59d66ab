using Syncfusion.Windows.Shared;
using System.Windows;

namespace IxdeRix
{
    /// <summary>
    /// Shows the attributions and licences of the components the program uses.
    /// </summary>
    public partial class AttributionsDialog : ChromelessWindow
    {
        public AttributionsDialog()
        {
            InitializeComponent();
            AllowsTransparency = true;
            Owner = Application.Current.MainWindow;
        }
    }
}
