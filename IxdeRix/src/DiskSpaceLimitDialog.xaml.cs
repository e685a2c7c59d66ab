/*
 * Code-behind for a dialog that edits a disk space limit and whether it applies. On OK it asks the
 * main window how many files the limit would delete. If none, it closes with a true result at
 * once; otherwise it closes only after the user confirms that count.
 */
using System.Windows;
using System.Windows.Controls;
using BBCustomControls;

namespace IxdeRix
{
    public partial class DiskSpaceLimitDialog
    {
        public DiskSpaceLimitDialog()
        {
            InitializeComponent();

            AllowsTransparency = true;
        }

        public int Limit
        {
            get
            {
                return (int)udLimitDiskSpace.Value;
            }
            set
            {
                udLimitDiskSpace.Value = value;
            }
        }

        public bool IsLimited
        {
            get
            {
                return (bool)cbLimitDiskSize.IsChecked;
            }
            set
            {
                cbLimitDiskSize.IsChecked = value;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the application's main window is a MainWindow. The returned count decides
            // whether a confirmation is shown.
            int deleteCount = ((MainWindow)Application.Current.MainWindow).RemoveFilesOnDisk(Limit, true);
            if (deleteCount == 0)
            {
                DialogResult = true;
            }
            else
            {
                // Answering No leaves DialogResult unset, so the dialog stays open for another
                // value.
                if (BBDialog.Show(string.Format(Properties.Resources.DiskSpaceLimitWarning, deleteCount), Title, BBMessageBoxButtons.YesNo, BBMessageBoxIcon.Warning) == BBDialogResult.Yes)
                {
                    DialogResult = true;
                }
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return false.
            DialogResult = false;
        }
    }
}
