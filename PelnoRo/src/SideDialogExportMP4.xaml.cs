/*
 * Collects MP4 export settings: the host passes the source movie's size and frame rate to
 * SetMovieProps, which fills the size editors and frame-rate choices, and later reads the user's
 * picks back through GetOptions. Combo box items carry their meaning in Tag values, which
 * GetValueFromTag turns into integers, with 0 meaning original and -1 meaning custom. The Save
 * button follows IsSelectionExists and the whole-movie choice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BBLogLibraryCore;
using System.Reflection;
using System.Windows.Input;

namespace PelnoRo
{
    public partial class SideDialogExportMP4 : SideDialogWithButtons
    {
        /// <summary>
        /// Setting this re-evaluates the Save button, so it must be assigned whenever the movie
        /// selection changes.
        /// </summary>
        public bool IsSelectionExists
        {
            get { return _IsSelectionExists; }
            set
            {
                _IsSelectionExists = value;
                UpdateSaveButton();
            }
        }
        private bool _IsSelectionExists;
        uint VideoWidth;
        uint VideoHeight;
        int VideoFPS;

        public SideDialogExportMP4()
            : base(SideDialogButtons.OkCancel, new string[] { Properties.Resources.SAVE_U, Properties.Resources.CANCEL }, false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            slQuality_ValueChanged(null, null);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void SetMovieProps(uint width, uint height, int fps)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            VideoWidth = width;
            VideoHeight = height;
            VideoFPS = fps;

            edtWidth.Value = VideoWidth;
            edtHeight.Value = VideoHeight;
            // Each frame-rate item shows and stores the integer-divided rate floored at 1: 25 fps
            // gives 25, 12 and 6, and 3 fps gives 3, 1 and 1.
            cbxFPSOriginal.Content = string.Format(Properties.Resources.Original_fps, Math.Max(1, VideoFPS));
            cbxFPSOriginal.Tag = Math.Max(1, VideoFPS);
            cbxFPSHalf.Content = string.Format(Properties.Resources.Half_fps, Math.Max(1, VideoFPS / 2));
            cbxFPSHalf.Tag = Math.Max(1, VideoFPS / 2);
            cbxFPSQuarter.Content = string.Format(Properties.Resources.Quarter_fps, Math.Max(1, VideoFPS / 4));
            cbxFPSQuarter.Tag = Math.Max(1, VideoFPS / 4);
            edtCustomFPS.MaxValue = VideoFPS;
            edtCustomFPS.Value = VideoFPS;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private int GetValueFromTag(FrameworkElement em)
        {
            // Stays 0 when the tag is text that does not parse or is not a boxed int, which the
            // size switch in GetOptions reads as the original size.
            int val = 0;
            if (em.Tag is string)
            {
                int.TryParse(em.Tag as string, out val);
            }
            else
            {
                try
                {
                    val = (int)em.Tag;
                }
                catch { }
            }
            return val;
        }

        public VideoEditorExportMP4Options GetOptions()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            var opt = new VideoEditorExportMP4Options();
            var val = GetValueFromTag(cbxDimensions.SelectedItem as ComboBoxItem);
            switch (val)
            {
                case 0: //original
                    opt.Width = VideoWidth;
                    opt.Height = VideoHeight;
                    break;
                case -1: //custom
                    opt.Width = (uint)edtWidth.Value;
                    opt.Height = (uint)edtHeight.Value;
                    break;
                default:
                    // Any other tag is a target height, and the width keeps the source aspect: 720
                    // with a 1920x1080 source gives 720*1920/1080 = 1280.
                    opt.Width = (uint)(val * VideoWidth / VideoHeight);
                    opt.Height = (uint)val;
                    break;
            }
            val = GetValueFromTag(cbxFPS.SelectedItem as ComboBoxItem);
            opt.FPS = (val == -1) ? (int)edtCustomFPS.Value : val;
            // The slider runs opposite to the exported value: with Maximum 9, slider value 9
            // exports 0 and slider value 0 exports 9.
            opt.Quality = (int)(slQuality.Maximum - slQuality.Value);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return opt;
        }

        private void UpdateSaveButton()
        {
            Button1Enabled = IsSelectionExists || cbxSaveWholeMovie.IsSelected;
        }

        private void slQuality_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The check covers calls made before the label exists, such as during
            // InitializeComponent. The text maps slider value 4 to (4+1)*10 = 50%.
            if (lblQuality != null)
                lblQuality.Text = $"{((int)slQuality.Value + 1) * 10}%";
        }

        private void edtWidth_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Keeps the source aspect ratio: width 1280 on a 1920x1080 source sets height to
            // 1280*1080/1920 = 720. The height handler does the reverse.
            edtHeight.Value = edtWidth.Value * VideoHeight / VideoWidth;
        }

        private void edtHeight_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            edtWidth.Value = edtHeight.Value * VideoWidth / VideoHeight;
        }

        private void cbxSave_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogExportEventKind.SizeOptionSwitch, null);
        }

        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var slider = (sender as Slider);
            // Moves the thumb straight to the click, treating 5 pixels at each end as margin. On a
            // 110-pixel slider with Maximum 9, a click at X=55 gives 50/100*9 = 4.5, which
            // Math.Round takes to 4. Clicks in the margins clamp to 0 or Maximum.
            double val = Math.Round((e.GetPosition(slider).X - 5) / (slider.ActualWidth - 10) * slider.Maximum);
            slider.Value = Math.Max(0, Math.Min(val, slider.Maximum));
        }
    }
}
