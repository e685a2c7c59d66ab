/*
 * Shows a modal dialog for choosing a screenshot format and quality; ExecDialog opens it and, only
 * when Save set DialogResult to true, reads the radio button and slider into a
 * VideoEditorExportScreenshotOptions, otherwise returning null.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using Syncfusion.Windows.Shared;

using BBLogLibraryCore;

namespace PelnoRo
{
    /// <summary>
    /// Interaction logic for DialogExportScreenshot.xaml
    /// </summary>
    public partial class DialogExportScreenshot : ChromelessWindow
    {
        #region Constructor
        public DialogExportScreenshot()
        {
            InitializeComponent();

            AllowsTransparency = true;
            Owner = Application.Current.MainWindow;
        }
        #endregion

        #region EventHandlers
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, and ShowDialog
            // returns this value.
            DialogResult = true;
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var slider = sender as System.Windows.Controls.Slider;
            var position = e.GetPosition(slider).X;

            //Parameter
            double _marginLeft = 5.0;
            double _marginRight = 5.0;

            // Maps the click X to a slider value across the width minus the 5-pixel margins, e.g.
            // width 110, click at 55, Maximum 100 gives (50/100)*100 = 50.
            double _result = Math.Round(((position - _marginLeft) / (slider.ActualWidth - (_marginLeft + _marginRight))) * slider.Maximum);
            // Clamps clicks inside the margins to the range 0 to Maximum.
            slider.Value = Math.Max(0, Math.Min(_result, slider.Maximum));
        }
        #endregion

        #region Methods
        public static VideoEditorExportScreenshotOptions ExecDialog()
        {
            DialogExportScreenshot _dialogBoxSaveScreenshot = new DialogExportScreenshot();

            bool? _result = _dialogBoxSaveScreenshot.ShowDialog();
            if (_result == true)
            {
                return _dialogBoxSaveScreenshot.GetOptions();
            }
            else
            {
                return null;
            }
        }
        private VideoEditorExportScreenshotOptions GetOptions()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            VideoEditorExportScreenshotOptions _result = new VideoEditorExportScreenshotOptions();

            // A PNG button that is unchecked or null yields JPEG.
            _result.Format = rbPNG.IsChecked == true ? VideoEditorExportScreenshotFormat.PNG : VideoEditorExportScreenshotFormat.JPEG;
            // Scales the slider value to a fraction, e.g. 80 becomes 0.8.
            _result.Quality = slQuality.Value / 100.0;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

            return _result;
        }
        #endregion
    }
}
