using BBGamesRecorderCore;
using BBLogLibraryCore;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace IxdeRix
{
    /// <summary>
    /// Frame the user moves and sizes to place the webcam picture in recordings. The place is a
    /// rectangle in fractions of the primary screen, its height following the webcam's aspect
    /// ratio.
    /// </summary>
    public partial class WebCamWindow : Window
    {
        private readonly TMFCameraCore webcam;

        public WebCamWindow(TMFCameraCore webcam)
        {
            InitializeComponent();
            this.webcam = webcam;
        }

        /// <summary>
        /// Sets rect's height for a webcam picture of width x height on the primary screen.
        /// </summary>
        public static void RecalcRect(double width, double height, ref Rect rect)
        {
            if (width > 0 && height > 0)
                rect.Height = rect.Width * SystemParameters.PrimaryScreenWidth * height / width / SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Places the frame; false when the webcam gives no format.
        /// </summary>
        public bool SetWebcamRect(Rect rect)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}", rect);
            TMFCameraFormatCore format = webcam.GetFormat();
            if (format == null)
                return false;
            RecalcRect(format.width, format.height, ref rect);
            Left = rect.Left * SystemParameters.PrimaryScreenWidth;
            Top = rect.Top * SystemParameters.PrimaryScreenHeight;
            Width = rect.Width * SystemParameters.PrimaryScreenWidth;
            Height = rect.Height * SystemParameters.PrimaryScreenHeight;
            return true;
        }

        public Rect GetWebcamRect()
        {
            Rect rect = new Rect(Left / SystemParameters.PrimaryScreenWidth, Top / SystemParameters.PrimaryScreenHeight,
                Width / SystemParameters.PrimaryScreenWidth, Height / SystemParameters.PrimaryScreenHeight);
            TMFCameraFormatCore format = webcam.GetFormat();
            if (format != null)
                RecalcRect(format.width, format.height, ref rect);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", rect);
            return rect;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
