using BBGamesRecorderCore;
using Syncfusion.Windows.Shared;
using System.Windows;

namespace IxdeRix
{
    /// <summary>
    /// Asks what the X button of the main window does: minimize to the tray (option 0) or exit
    /// (option 1).
    /// </summary>
    public partial class XCloseDialog : ChromelessWindow
    {
        public XCloseDialog()
        {
            InitializeComponent();
            AllowsTransparency = true;
            Title = BBConst.AppNameLong;
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// False when the dialog is cancelled; then neither value changes.
        /// </summary>
        public static bool Show(ref int xCloseOption, ref bool noWarning)
        {
            XCloseDialog dlg = new XCloseDialog();
            dlg.rbMinimizeToTray.IsChecked = xCloseOption == 0;
            dlg.rbExit.IsChecked = xCloseOption != 0;
            dlg.cbNoWarning.IsChecked = noWarning;
            if (dlg.ShowDialog() != true)
                return false;
            xCloseOption = dlg.rbMinimizeToTray.IsChecked == true ? 0 : 1;
            noWarning = dlg.cbNoWarning.IsChecked == true;
            return true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
