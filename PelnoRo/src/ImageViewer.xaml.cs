/*
 * Shows one screenshot file with its title, capture date, file size and pixel resolution, and lets
 * the user rename it in place; rename and open-folder requests leave the control as a bubbling
 * CaptureAction routed event. Opening first closes the current image and cancels any rename in
 * progress, and loading reads the whole file into memory at once. Renaming swaps a TextBlock for a
 * sibling TextBox, and the name held when the box gets focus is kept so Escape can restore it and
 * a Rename event is raised only when the text really changed.
 */
namespace PelnoRo
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.IO;
    using System.Globalization;
    using System.Windows.Documents;
    using System.Reflection;

    using PrideVex;
    using BBLogLibraryCore;

    /// <summary>
    /// Interaction logic for ImageViewer.xaml
    /// </summary>
    public partial class ImageViewer : UserControl
    {
        /// <summary>
        /// Identifies the ImageViewer routed event.
        /// </summary>
        public static readonly RoutedEvent CaptureActionEvent = EventManager.RegisterRoutedEvent(
            "CaptureAction", RoutingStrategy.Bubble, typeof(CaptureEventHandler), typeof(ImageViewer));

        // Provide CLR accessors for the event.
        public event CaptureEventHandler CaptureAction
        {
            add { AddHandler(CaptureActionEvent, value); }
            remove { RemoveHandler(CaptureActionEvent, value); }
        }

        /// <summary>
        /// Handlers run synchronously inside RaiseEvent, so the Result read afterwards reflects
        /// whatever any handler set on the args; both callers in this control ignore it.
        /// </summary>
        private bool RaiseCaptureActionEvent(BBRecording item, CaptureEventKind kind, object data = null)
        {
            CaptureEventArgs newEventArgs = new CaptureEventArgs(ImageViewer.CaptureActionEvent, item, kind, data);
            RaiseEvent(newEventArgs);
            return newEventArgs.Result;
        }

        /// <summary>
        /// Define a delegate that represents the handler method for the routed event. 
        /// A routed event handler can be any delegate type, so you can define the 
        /// signature of the handler method however you want. However, using 
        /// RoutedEventHandler is recommended. 
        /// </summary>
        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

        public string ImagePath { get; private set; }
        /// <summary>
        /// Derived from ImagePath, so it turns false as soon as CloseImage clears the path.
        /// </summary>
        public bool IsOpened => !string.IsNullOrEmpty(ImagePath);

        /// <summary>
        /// Pixel size of the loaded bitmap, used only to build the resolution label.
        /// </summary>
        private double imageWidth;
        private double imageHeight;
        private DateTime creationTime;
        /// <summary>
        /// Name text captured when the rename box gains focus and updated after each reported
        /// rename; it is what Escape restores and the baseline for detecting a change.
        /// </summary>
        private string videoNameValue;

        public ImageViewer()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            InitializeComponent();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        public bool OpenImage(string path, string title, DateTime creationTime)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Clearing first means a failed load leaves the image area empty rather than still
            // showing the previous picture.
            CloseImage();

            // An open rename box is cancelled, not saved, so an unfinished edit of the old name is
            // not applied to the new image.
            if (textBoxVideoName.Visibility == Visibility.Visible)
                StopEditVideoName(textBoxVideoName, false);

            textBlockVideoName.Text = title;

            bool success = true;
            try
            {
                this.ImagePath = path;
                this.creationTime = creationTime;

                BitmapImage src = new BitmapImage();
                src.BeginInit();
                // OnLoad decodes the whole file during EndInit, so the file is not held open
                // afterwards and a load error is thrown here inside the try.
                src.CacheOption = BitmapCacheOption.OnLoad;
                src.UriSource = new Uri(path);
                src.EndInit();

                imgScreenshot.Source = src;
                this.imageWidth = src.PixelWidth;
                this.imageHeight = src.PixelHeight;

                // OnImageOpen reads the file length from disk, so a file that cannot be read there
                // also lands in the catch and the method returns false.
                OnImageOpen();
            }
            catch (Exception ex)
            {
                success = false;
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", success);
            return success;
        }

        public void CloseImage()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            OnImageClose();

            imgScreenshot.Source = null;
            this.ImagePath = null;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        public void ReopenImage()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            if (!string.IsNullOrEmpty(this.ImagePath))
            {
                // The path must be copied before CloseImage sets ImagePath to null; title and
                // creation time are reused, so the bitmap and labels are rebuilt with the same
                // text.
                string path = this.ImagePath;
                CloseImage();
                OpenImage(path, textBlockVideoName.Text, this.creationTime);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Builds the properties line as date, then divider plus size, then divider plus
        /// resolution, all upper-cased; a creation time on the fifth of March that falls on a
        /// Tuesday gives MAR 05  TUESDAY with two spaces, and the invariant culture keeps month and
        /// day names in English whatever the user's locale.
        /// </summary>
        private void OnImageOpen()
        {
            // date
            string date = this.creationTime.ToString("MMM dd  dddd", CultureInfo.InvariantCulture);

            // size
            FileInfo fileInfo = new FileInfo(this.ImagePath);
            long size = fileInfo.Length;

            string videoSize = Properties.Resources.label_divider + BradeVanUtils.GetFileSizeString(size);
            string videoRes = Properties.Resources.label_divider + string.Format(Properties.Resources.label_resolution, this.imageWidth, this.imageHeight);

            lblVideoProps.Inlines.Clear();
            // The date goes in as a plain string, so it keeps the TextBlock's own font weight
            // while the two Runs after it are forced to Regular.
            lblVideoProps.Inlines.Add(date.ToUpper());

            lblVideoProps.Inlines.Add(new Run(videoSize.ToUpper()) { FontWeight = FontWeights.Regular });
            lblVideoProps.Inlines.Add(new Run(videoRes.ToUpper()) { FontWeight = FontWeights.Regular });
        }

        private void OnImageClose()
        {
        }

        // Return the sibling textblock if called for textbox
        //          textbox     if called for textblock
        private FrameworkElement FindVideoNameSibling(FrameworkElement element)
        {
            // Only the two named elements have a sibling, looked up by name under the same parent;
            // null or any other element yields null.
            if (element != null)
            {
                if (element.Name == "textBlockVideoName")
                    return BBUtils.FindChild<TextBox>(element.Parent, "textBoxVideoName") as FrameworkElement;
                else if (element.Name == "textBoxVideoName")
                    return BBUtils.FindChild<TextBlock>(element.Parent, "textBlockVideoName") as FrameworkElement;
            }

            return null;
        }

        private void TextBoxVideoName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Records the text before editing so Escape can put it back and StopEditVideoName can
            // tell whether anything changed.
            this.videoNameValue = (sender as TextBox).Text;
        }

        private void TextBoxVideoName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stopping an edit collapses the box; this check keeps a focus loss arriving after the
            // edit has already ended from running the stop logic again.
            if ((sender as TextBox).Visibility == Visibility.Visible)
                StopEditVideoName(sender as TextBox);
        }

        private void TextBoxVideoName_KeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the edit and Escape discards it; other keys reach the box as usual.
            switch (e.Key)
            {
                case Key.Return:
                    StopEditVideoName(sender as TextBox);
                    break;

                case Key.Escape:
                    StopEditVideoName(sender as TextBox, false);
                    break;
            }
        }

        private void StartEditVideoName(TextBlock videoName)
        {
            TextBox edtVideoName = FindVideoNameSibling(videoName) as TextBox;
            if (edtVideoName != null)
            {
                edtVideoName.Text = videoName.Text;

                videoName.Visibility = Visibility.Collapsed;
                edtVideoName.Visibility = Visibility.Visible;

                // Focus and selection are posted to the dispatcher because the box has only just
                // been made visible; deferring lets that change take effect before focus is
                // requested.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    edtVideoName.Focus();
                    edtVideoName.SelectAll();
                }));
            }
        }

        private void StopEditVideoName(TextBox edtVideoName, bool save = true)
        {
            // When discarding, the box text goes back to the remembered name, so the comparison
            // below finds no change and no Rename event is raised.
            if (!save) edtVideoName.Text = this.videoNameValue;

            if (this.videoNameValue != edtVideoName.Text)
            {
                this.videoNameValue = edtVideoName.Text;
                // The new name travels as the event data with no recording item; the remembered
                // value is updated first, so stopping again with the same text raises nothing.
                RaiseCaptureActionEvent(null, CaptureEventKind.Rename, this.videoNameValue);
            }

            TextBlock videoName = FindVideoNameSibling(edtVideoName) as TextBlock;
            if (videoName != null)
            {
                videoName.Text = edtVideoName.Text;

                videoName.Visibility = Visibility.Visible;
                edtVideoName.Visibility = Visibility.Collapsed;
            }
        }

        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles: it starts editing while the label is shown and commits the edit
            // while the box is shown.
            if (textBlockVideoName.Visibility == Visibility.Visible)
                StartEditVideoName(textBlockVideoName);
            else
                StopEditVideoName(textBoxVideoName);
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            RaiseCaptureActionEvent(null, CaptureEventKind.OpenFolder);
        }

        private void panelVideoName_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves room for the rename button and its margins plus 4 more units, clamped at
            // zero; a 300-wide panel with a 24-wide button and margins of 4 and 4 gives 300 - 24 -
            // 8 - 4 = 264.
            borderVideoName.MaxWidth = Math.Max(0,
                        panelVideoName.ActualWidth
                        - btnRename.ActualWidth - btnRename.Margin.Left - btnRename.Margin.Right
                        - 4);
        }
    }
}
