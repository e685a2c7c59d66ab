/*
 * Shows a modal window, owned by the main window, with an upload's video address in a text box;
 * the copy button puts that box's text on the clipboard.
 */
using BBLogLibraryCore;
using Syncfusion.Windows.Shared;
using System.Reflection;
using System.Windows;

namespace IxdeRix
{
    /// <summary>
    /// Tells that an upload has finished and shows the video's address, which can be copied.
    /// </summary>
    public partial class UploadComplete : ChromelessWindow
    {
        public UploadComplete()
        {
            InitializeComponent();
            AllowsTransparency = true;
            Owner = Application.Current.MainWindow;
        }

        public static bool? ShowDialog(UploadVideoProvider provider, string url)
        {
            // The provider is only logged here; the dialog shows the same address whatever the
            // provider is.
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} {1}", provider, url);
            UploadComplete dlg = new UploadComplete();
            dlg.edtUrl.Text = url;
            return dlg.ShowDialog();
        }

        private void btnCopyUrl_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(edtUrl.Text ?? "");
        }
    }
}
