using BBGamesRecorderCore;
using FBXPlayerCore;
using Syncfusion.Windows.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxdeRix
{
    /// <summary>
    /// One video chosen for merging: its file, its edit project and the transition into it.
    /// </summary>
    public class MergeVideoItem
    {
        public string OutPath { get; set; }
        public string EditPath { get; set; }
        public TMergeMoviesTransitionTypeCore Fade { get; set; }
    }

    /// <summary>
    /// Lets the user pick recordings to merge; they are joined in the order they were selected.
    /// The transition combo lists TMergeMoviesTransitionTypeCore in declaration order.
    /// </summary>
    public partial class MergeVideoDialog : ChromelessWindow
    {
        public MergeVideoDialog()
        {
            InitializeComponent();
            AllowsTransparency = true;
            Owner = Application.Current.MainWindow;
        }

        public static bool ShowDialog(List<BBRecordingInfo> recordings, out List<MergeVideoItem> outVideos)
        {
            outVideos = new List<MergeVideoItem>();
            MergeVideoDialog dlg = new MergeVideoDialog();
            foreach (BBRecordingInfo rec in recordings)
                dlg.lbVideos.Items.Add(new ListBoxItem { Content = rec.CreationTime.ToString("g") + "  " + rec.Title, Tag = rec });
            if (dlg.ShowDialog() != true)
                return false;
            TMergeMoviesTransitionTypeCore fade = (TMergeMoviesTransitionTypeCore)dlg.cbxTransition.SelectedIndex;
            // SelectedItems keeps the order in which the items were selected.
            outVideos = dlg.lbVideos.SelectedItems.Cast<ListBoxItem>().Select(x => (BBRecordingInfo)x.Tag)
                .Select(x => new MergeVideoItem { OutPath = x.Path, EditPath = x.ProjectPath, Fade = fade }).ToList();
            return true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
