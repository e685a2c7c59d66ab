/*
 * Export-to-GIF options dialog. SetMovieProps stores the source size and frame rate, fills the
 * size editors and caps the custom frame rate. GetOptions then turns the chosen combo items and
 * editors into a VideoEditorExportGIFOptions. Save and Cancel close the dialog through OnAction,
 * and the save button is enabled only when a selection exists or the whole-movie option is
 * checked.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    /// <summary>
    /// Interaction logic for PlayFxDialogExportGIF.xaml
    /// </summary>
    public partial class PlayFxDialogExportGIF : PlayFxDialog
    {
        private bool _IsSelectionExists;
        public bool IsSelectionExists
        {
            get => _IsSelectionExists;
            set
            {
                _IsSelectionExists = value;
                UpdateSaveButton();
            }
        }

        private uint VideoWidth;
        private uint VideoHeight;
        private int VideoFPS;

        public PlayFxDialogExportGIF()
        {
            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");

            InitializeComponent();
                        
            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");
        }

        private void UpdateSaveButton()
        {
            // IsChecked is nullable, so an indeterminate radio button counts as unchecked.
            btnSave.IsEnabled = IsSelectionExists || rbSaveWholeMovie.IsChecked == true;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            OnAction(PlayFxDialogEventKind.Ok);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnAction(PlayFxDialogEventKind.Cancel);
        }

        /// <summary>
        /// Must run before GetOptions, because the preset sizes there divide by the stored height.
        /// </summary>
        public void SetMovieProps(uint width, uint height, int fps)
        {
            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");

            VideoWidth = width;
            VideoHeight = height;
            VideoFPS = fps;

            edtWidth.Value = VideoWidth;
            edtHeight.Value = VideoHeight;
            edtCustomFPS.MaxValue = VideoFPS;
            edtCustomFPS.Value = VideoFPS;

            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Reads an int from a Tag that is a numeric string or a boxed int; a null, unparsable or
        /// other-typed Tag yields 0.
        /// </summary>
        private int GetValueFromTag(FrameworkElement em)
        {
            int res = 0;

            if (em.Tag is string)
                int.TryParse(em.Tag as string, out res);
            else
                try
                {
                    res = (int)em.Tag;
                }
                catch { }
            
            return res;
        }

        public VideoEditorExportGIFOptions GetOptions()
        {
            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Enter");

            VideoEditorExportGIFOptions res = new VideoEditorExportGIFOptions();

            int bs = GetValueFromTag(cbxDimensions.SelectedItem as ComboBoxItem);

            // A tag of -1 selects the custom width and height editors; any other tag is a target
            // height.
            if (bs == -1)
            {
                res.Width = (uint)edtWidth.Value.Value;
                res.Height = (uint)edtHeight.Value.Value;
            }
            else
            {
                // Width keeps the source aspect ratio with truncating integer division: tag 480 on
                // 1920x1080 gives 480*1920/1080 = 853.
                res.Width = (uint)(bs * VideoWidth / VideoHeight);
                res.Height = (uint)bs;
            }

            int fps = GetValueFromTag(cbxFPS.SelectedItem as ComboBoxItem);

            // -1 selects the custom frame-rate editor, whose maximum is the source rate.
            res.FPS = fps == -1 ? (int)edtCustomFPS.Value.Value : fps;

            res.Loop = cbLoop.IsChecked.Value;

            BBLogLibraryCore.BBLog.Info(System.Reflection.MethodBase.GetCurrentMethod(), "Exit");

            return res;
        }

        /// <summary>
        /// Keeps the custom size at the source ratio: width 640 on 1920x1080 sets the height to
        /// 360.
        /// </summary>
        private void edtWidth_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            edtHeight.Value = edtWidth.Value * VideoHeight / VideoWidth;
        }

        private void edtHeight_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            edtWidth.Value = edtHeight.Value * VideoWidth / VideoHeight;
        }

        private void rbSave_Checked(object sender, RoutedEventArgs e)
        {
            // Reports the size-option switch to listeners as a FormCustom event rather than
            // closing the dialog.
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogExportEventKind.SizeOptionSwitch);
        }
    }
}
