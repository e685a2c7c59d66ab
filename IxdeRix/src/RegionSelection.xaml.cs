/*
 * A chromeless WPF window lets the user pick a screen region to record and then frames that region
 * while recording runs. The user moves and resizes it with drag handles, and its edges can snap to
 * horizontal and vertical lines found in a screenshot of its assigned screen. Geometry is
 * converted between WPF units and physical pixels using values cached by SetScreen, so
 * SetScreenAndRect must run before any method that reads the screen fields. Changing IsRecording
 * calls UpdateForm, which saves the window bounds and switches to the recording frame, or restores
 * the saved bounds. GetRect and SetScreenAndRect exchange the region as screen-relative pixels
 * scaled by screenExtraScale.
 */
using PrideVex;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Reflection;
using System.Windows.Forms;
using BBLogLibraryCore;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for RegionSelection.xaml
    /// </summary>
    public partial class RegionSelection : Syncfusion.Windows.Shared.ChromelessWindow
    {

        #region Properties and Fields
        /// <summary>
        /// IsRecoring dependency property. When this property is changed the form is updated to the record state.
        /// </summary>
        public static readonly DependencyProperty IsRecordingProperty = DependencyProperty.Register("IsRecording", 
            typeof(bool), typeof(RegionSelection), new PropertyMetadata(false, OnIsRecordingChanged));

        /// <summary>
        /// Gets or sets the IsRecordEnabled dependency property value, which enables or disables the Record button.
        /// </summary>
        public static readonly DependencyProperty IsRecordEnabledProperty = DependencyProperty.Register("IsRecordEnabled", 
            typeof(bool), typeof(RegionSelection), new PropertyMetadata(true));

        /// <summary>
        /// Setting this to a different value runs OnIsRecordingChanged, which calls UpdateForm to
        /// switch the layout and window bounds.
        /// </summary>
        public bool IsRecording
        {
            get { return (bool)GetValue(IsRecordingProperty); }
            set { SetValue(IsRecordingProperty, value); }
        }
        /// <summary>
        /// Enable/Disable for Record button
        /// </summary>
        public bool IsRecordEnabled
        {
            get { return (bool)GetValue(IsRecordEnabledProperty); }
            set { SetValue(IsRecordEnabledProperty, value); }
        }

        private const int LinesSpanSize = 7; // span size for found horisontal and vertical lines

        private System.Windows.Forms.Screen screen; // screen assigned to window
        /// <summary>
        /// The recorded rectangle is inflated by this many physical pixels when recording starts,
        /// and the recording border is drawn this thick in physical pixels, so the border stays
        /// outside the captured area.
        /// </summary>
        private int frameRectInPx = 2;
        /// <summary>
        /// GetRect multiplies by this value and SetScreenAndRect divides by it, so the two methods
        /// convert in opposite directions.
        /// </summary>
        private System.Windows.Point screenExtraScale; // scale of the screen in pixels, this value is multiplayer for pixel size to get correct pixel coordinates
        private System.Windows.Rect screenRect; // screen size in pixels
        private System.Windows.Rect screenRectWpf; // screen size in WPF coordinates
        /// <summary>
        /// Stays null until UpdateLines first runs; ChromelessWindow_MouseMove skips snapping while
        /// it is null.
        /// </summary>
        private VertHoriLinesOnBitmap linesOnBitmap; // Found lines that we will use as borders
        private MainWindow mainWindow = null; // MaintWindow instance
        #endregion

        /// <summary>
        /// Only the owner window is stored here; the screen is assigned later through
        /// SetScreenAndRect.
        /// </summary>
        public RegionSelection(MainWindow mainWindow)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            this.mainWindow = mainWindow;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// UpdateForm fills these two fields when recording starts and reads them back when it
        /// stops, so the window returns to the bounds and navbar layout it had before.
        /// </summary>
        private Rect lastWndRect;
        private double lastBorderMargin;
        /// <summary>
        /// The property system calls this only when the value really changes, so setting the same
        /// value twice does not rebuild the form.
        /// </summary>
        private static void OnIsRecordingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            (sender as RegionSelection).UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Get record rectangle from form, in pixels
        /// </summary>
        /// <returns></returns>
        private Rect GetRecordRectInPixels()
        {
            Rect r;
            // A positive top margin means the navbar sits above the frame, so that strip is left
            // out of the recorded area.
            if(gridFrame.Margin.Top>0)
                r = new System.Windows.Rect(0, gridFrame.Margin.Top, ActualWidth, (ActualHeight-gridFrame.Margin.Top));
            else
                r = new System.Windows.Rect(0, 0, ActualWidth, ActualHeight);

            // A visible window is converted through its own presentation source; a hidden one is
            // offset by Left/Top and converted with the assigned screen instead.
            if (IsVisible)
            {
                r = BBUtils.WPFWindowToPixels(this, r);
            }
            else
            {
                r.Offset(Left, Top);
                r = BBUtils.WPFToPixels(screen, r);
            }
            // The edges are rounded, not the position and size, so the width is the difference of
            // rounded edges: left 10.4 and right 110.6 give 10 and 111, a width of 101.
            r = new System.Windows.Rect(new System.Windows.Point(Math.Round(r.Left), Math.Round(r.Top)), new System.Windows.Point(Math.Round(r.Right), Math.Round(r.Bottom)));
            return r;
        }
        /// <summary>
        /// Update form links to record state
        /// </summary>
        private void UpdateForm()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Recording mode grows the window by the border and places the navbar above it;
            // leaving recording mode restores the saved bounds.
            if (IsRecording)
            {
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
                lastWndRect = new Rect(Left, Top, ActualWidth, ActualHeight);
                lastBorderMargin = gridFrame.Margin.Top;
                // WPF units per physical pixel; a screen 2880 pixels wide shown as 1920 WPF units
                // gives 0.667.
                double scale = (screenRectWpf.Width / screenRect.Width);
                Rect rc = GetRecordRectInPixels();
                rc.Inflate(frameRectInPx, frameRectInPx);
                double r = rc.Right, b = rc.Bottom;
                // Left and top are floored and right and bottom ceiled, so the window encloses the
                // inflated rectangle. The navbar height is divided by scale to get pixels: 30
                // units at scale 0.5 adds 60 pixels above.
                rc.X = Math.Floor(rc.X);
                rc.Y = Math.Floor(rc.Y - gridNavbar.Height / scale);
                rc.Width = Math.Ceiling(r) - rc.X;
                rc.Height = Math.Ceiling(b) - rc.Y;
                rc = BBUtils.PixelsToWPF(screen, rc);
                gridFrame.Margin = new Thickness(0, gridNavbar.Height, 0, 0);
                // Multiplying by scale turns frameRectInPx into WPF units, so the border is
                // exactly that many physical pixels thick.
                brdRecordFrame.BorderThickness = new System.Windows.Thickness(frameRectInPx * scale);
                gridNavbar.Margin = new Thickness(0);
                pnlNormal.Visibility = Visibility.Hidden;
                pnlRecord.Visibility = Visibility.Visible;
                gridSelectionFrame.Visibility = Visibility.Hidden;
                gridRecordingFrame.Visibility = Visibility.Visible;
                Left = rc.Left;
                Top = rc.Top;
                Width = rc.Width;
                Height = rc.Height;
            }
            else
            {
                pnlNormal.Visibility = Visibility.Visible;
                pnlRecord.Visibility = Visibility.Hidden;
                gridSelectionFrame.Visibility = Visibility.Visible;
                gridRecordingFrame.Visibility = Visibility.Hidden;
                // A saved margin of zero means the navbar overlapped the frame before recording,
                // so that layout is restored, with the navbar inset by the selection border.
                if(lastBorderMargin==0)
                {
                    gridFrame.Margin = new Thickness(0);
                    gridNavbar.Margin = brdSelectionFrame.BorderThickness;
                }
                Left = lastWndRect.Left;
                Top = lastWndRect.Top;
                Width = lastWndRect.Width;
                Height = lastWndRect.Height;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void ChromelessWindow_Activated(object sender, EventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!IsRecording) // We need window to not appears in capture
            {
                UpdateLines();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private bool updatingLines = false;

        /// <summary>
        /// Takes a screenshot of the whole assigned screen at its pixel size and builds the line
        /// finder from it. The threshold is 255 minus the sensitivity slider value. Calls that
        /// arrive within 500 ms of a run are dropped.
        /// </summary>
        public void UpdateLines()
        {
            if (!updatingLines)
            {
                updatingLines = true;
                System.Drawing.Bitmap screenshot;
                screenshot = new System.Drawing.Bitmap(screen.Bounds.Width, screen.Bounds.Height);
                // Create a graphics object from the bitmap.
                System.Drawing.Graphics gfxScreenshot = System.Drawing.Graphics.FromImage(screenshot);
                // Take the screenshot from the upper left corner to the right bottom corner.
                gfxScreenshot.CopyFromScreen(screen.Bounds.Left, screen.Bounds.Top, 0, 0, screenshot.Size);
                linesOnBitmap = new VertHoriLinesOnBitmap(screenshot, (byte)(255 - (int)slSensitivity.Value), 50);
                gfxScreenshot.Dispose();
                screenshot.Dispose();
                // The flag is cleared on a thread-pool continuation rather than on the UI thread;
                // until then, further calls do nothing.
                Task.Delay(500).ContinueWith((t) => { updatingLines = false; });
            }
        }

        /// <summary>
        /// Closing is cancelled while recording, unless the main window has set recorderClosedAll.
        /// </summary>
        private void ChromelessWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsRecording && mainWindow.recorderClosedAll == false)
            {
                e.Cancel = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private System.Windows.Forms.Screen ScreenFromPoint(System.Windows.Point pnt)
        {
            // The coordinates are truncated to whole pixels before the screen lookup.
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)pnt.X, (int)pnt.Y));
        }

        /// <summary>
        /// Caches the screen's pixel bounds, its WPF bounds and its scale; all later pixel/WPF
        /// conversions and clamping read these fields.
        /// </summary>
        private void SetScreen(System.Windows.Forms.Screen screen)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter screen: {0}, bounds {1}", screen.DeviceName, screen.Bounds);
            this.screen = screen;
            screenRect = new Rect(screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height);
            screenRectWpf = BBUtils.PixelsToWPF(screen, screenRect);
            screenExtraScale = ScreenInterrogatory.GetScale(screen);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Set form location and size from rect given in pixels
        /// </summary>
        /// <param name="rect">Rect given in pixels</param>
        private void SetLocationSizeFromScreenRect(Rect rect)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter rect: {0}", rect);
            rect.Intersect(screenRect);
            if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                rect = new Rect(screenRect.Location, screenRect.Size);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Before pixels to WPF: {0}", rect);
            rect = BBUtils.PixelsToWPF(screen, rect);
            BBLog.Info(MethodBase.GetCurrentMethod(), "After pixels to WPF: {0}", rect);
            // Setting X moves the rectangle without resizing it, so a rectangle narrower than
            // MinWidth shifts left by the shortfall and then widens. Left 100, right 150 and
            // MinWidth 80 give X 70 and width 80, so the right edge stays at 150.
            rect.X = Math.Max(screenRectWpf.Left, Math.Min(rect.Left, rect.Right - MinWidth));
            rect.Y = Math.Max(screenRectWpf.Top + gridFrame.Margin.Top, Math.Min(rect.Top, rect.Bottom - MinHeight));
            rect.Width = Math.Max(rect.Width, MinWidth);
            rect.Height = Math.Max(rect.Height, MinHeight);
            // The maximum size is set from pixel bounds, which are at least as large as the WPF
            // size when scale is at most 1.
            MaxWidth = screen.Bounds.Width * 2;
            MaxHeight = screen.Bounds.Height * 2;
            SetRecordFrame(rect);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        /// <summary>
        /// Set size of recording window from rect (without margin at the top if visible)
        /// </summary>
        /// <param name="rect">rect to use</param>
        private void SetRecordFrame(Rect rect)
        {
            Left = rect.Left;
            Width = rect.Width;
            Top = rect.Top - gridNavbar.Height;
            Height = rect.Height + gridNavbar.Height;
            if (gridFrame.Margin.Top == 0)
            {
                gridFrame.Margin = new Thickness(0, gridNavbar.Height, 0, 0);
                gridNavbar.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Get assigned screen
        /// </summary>
        /// <returns></returns>
        public System.Windows.Forms.Screen GetScreen()
        {
            return screen;
        }

        /// <summary>
        /// r is in pixels relative to the screen origin and multiplied by screenExtraScale, which
        /// is the inverse of GetRect. Null gives a centred half-size region: a 1920x1080 screen at
        /// 0,0 yields 480,270 with size 960x540.
        /// </summary>
        public void SetScreenAndRect(System.Windows.Forms.Screen screen, Rect? r)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter rect {0}", r);
            SetScreen(screen);
            Rect rc;
            if (r!=null)
            {
                // A zero width or height (truncated), including the empty Rect that GetRect
                // returns for a full-screen selection, selects the whole screen.
                if ((int)r.Value.Width == 0 || (int)r.Value.Height == 0)
                {
                    rc = new Rect(screenRect.Location, screenRect.Size);
                }
                else
                {
                    // Rect is given in screen pixels, we need in BBGamesRecorder screen
                    rc = new Rect(r.Value.Left / screenExtraScale.X, r.Value.Top / screenExtraScale.Y, r.Value.Width / screenExtraScale.X, r.Value.Height / screenExtraScale.Y);
                    rc.Offset(screenRect.Left, screenRect.Top);
                }
            }
            else
            {
                rc = new Rect(screenRect.X + screenRect.Width / 4, screenRect.Y + screenRect.Height / 4, screenRect.Width / 2, screenRect.Height / 2);
            }
            SetLocationSizeFromScreenRect(rc);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Get selected rect, adjusted according screep pixel size multiplier
        /// </summary>
        /// <returns></returns>
        public Rect GetRect()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            Rect r = GetRecordRectInPixels();
            // Screen-relative coordinates make the result independent of where the screen sits in
            // the virtual desktop.
            r.Offset(-screenRect.Left, -screenRect.Top);
            // When the selection covers the entire screen (compared after int truncation), an
            // empty Rect is returned, and SetScreenAndRect maps that back to the full screen.
            if ((int)r.Left == 0 && (int)r.Top == 0 && (int)r.Width == (int)screenRect.Width && (int)r.Height == (int)screenRect.Height)
            {
                r = new Rect();
            }
            else
            {
                r = new Rect(r.Left * screenExtraScale.X, r.Top * screenExtraScale.Y, r.Width * screenExtraScale.X, r.Height * screenExtraScale.Y);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", r);
            return r;
        }

        /// <summary>
        /// Set at mouse down and subtracted from every later cursor position, so the dragged edge
        /// does not jump to the cursor.
        /// </summary>
        private Point mouseShift; // Difference of mouse position and location where it's moving or resizing
        private object mouseHandleEl; // Using UI element that is catching mouse move
        // Catch mouse down for moving or resizing
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsRecording)
                return;
            mouseHandleEl = sender;
            if (mouseHandleEl == pnlMove)
            {
                mouseShift = e.GetPosition(this);
                mouseShift.Y -= gridFrame.Margin.Top;
            }
            else
            {
                mouseShift = e.GetPosition(sender as IInputElement);
                if (mouseHandleEl == brdResizeRight || mouseHandleEl == brdResizeRightTop || mouseHandleEl == brdResizeRightBottom)
                {
                    mouseShift.X -= (mouseHandleEl as FrameworkElement).ActualWidth;
                }
                if (mouseHandleEl == brdResizeBottom || mouseHandleEl == brdResizeLeftBottom || mouseHandleEl == brdResizeRightBottom)
                {
                    mouseShift.Y -= (mouseHandleEl as FrameworkElement).ActualHeight;
                }
            }
            // The handle's cursor is forced for the whole drag, and capturing the mouse keeps move
            // and up events arriving when the cursor leaves the window.
            Mouse.OverrideCursor = ((mouseHandleEl as FrameworkElement).Cursor );
            CaptureMouse();
        }
        // Cuath mouse up when finishing moving or resizing
        private void ChromelessWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                Mouse.OverrideCursor = null;
                // The final rectangle is passed through SetLocationSizeFromScreenRect, which clips
                // it to the screen and enforces the minimum size.
                Rect r = GetRecordRectInPixels();

                // After a move, the screen under the top-left corner is checked, with the centre
                // as a fallback. A new screen is assigned and its lines are captured again, so
                // snapping uses the new screen.
                if (mouseHandleEl == pnlMove)
                {
                    Screen sr = ScreenFromPoint(r.TopLeft);
                    if (sr == null)
                    {
                        sr = ScreenFromPoint(new System.Windows.Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
                    }
                    if (sr != null && sr.DeviceName != screen.DeviceName)
                    {
                        SetScreen(sr);
                        UpdateLines();
                    }
                }
                SetLocationSizeFromScreenRect(r);
            }
        }
        // Catch mouse move to move window or resize it
        private void ChromelessWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsMouseCaptured)
            {
                Point np = e.GetPosition(this);
                np.Offset(Left - mouseShift.X, Top - mouseShift.Y);
                if (mouseHandleEl != pnlMove)
                {
                    // Only resizing clamps the point to the screen; a move can carry the frame
                    // past the edge until mouse up clips it.
                    np.X = Math.Max(Math.Min(np.X, screenRectWpf.Right), screenRectWpf.Left);
                    np.Y = Math.Max(Math.Min(np.Y, screenRectWpf.Bottom), screenRectWpf.Top + gridFrame.Margin.Top);
                }
                double l = Left, t = Top + gridFrame.Margin.Top, r = l + ActualWidth, b = t + ActualHeight-gridFrame.Margin.Top;
                Rect rnew = new Rect(Left, Top + gridFrame.Margin.Top, ActualWidth, ActualHeight-gridFrame.Margin.Top);
                if (mouseHandleEl == brdResizeLeft || mouseHandleEl == brdResizeTop ||
                    mouseHandleEl == brdResizeLeftTop || mouseHandleEl == brdResizeLeftBottom || mouseHandleEl == brdResizeRightTop
                    )
                {
                    if (mouseHandleEl == brdResizeLeft || mouseHandleEl == brdResizeLeftTop || mouseHandleEl == brdResizeLeftBottom)
                    {
                        l = Math.Min(np.X, r - MinWidth);
                    }
                    if (mouseHandleEl == brdResizeTop || mouseHandleEl == brdResizeLeftTop || mouseHandleEl == brdResizeRightTop)
                    {
                        t = Math.Min(np.Y, b - MinHeight);
                    }
                }
                if (mouseHandleEl == brdResizeRight || mouseHandleEl == brdResizeBottom ||
                    mouseHandleEl == brdResizeRightBottom || mouseHandleEl == brdResizeLeftBottom || mouseHandleEl == brdResizeRightTop
                    )
                {
                    if (mouseHandleEl == brdResizeRight || mouseHandleEl == brdResizeRightBottom || mouseHandleEl == brdResizeRightTop)
                    {
                        r = Math.Max(np.X, l + MinWidth);
                    }
                    if (mouseHandleEl == brdResizeBottom || mouseHandleEl == brdResizeRightBottom || mouseHandleEl == brdResizeLeftBottom)
                    {
                        b = Math.Max(np.Y, t + MinHeight);
                    }
                }
                // A move translates the frame so its top-left follows the cursor and its size
                // stays the same.
                if (mouseHandleEl == pnlMove)
                {
                    r = np.X + r - l;
                    l = np.X;
                    b = np.Y + b - t;
                    t = np.Y;
                }
                rnew.X = l;
                rnew.Y = t;
                rnew.Width = r - l;
                rnew.Height = b - t;

                if (linesOnBitmap != null)
                {
                    // Snapping works in pixels relative to the screen, because the lines were
                    // found on that screen's bitmap; holding either Ctrl key skips it.
                    if (cbSnapToBorders.IsChecked.Value && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        Rect r1 = PrideVex.BBUtils.WPFToPixels(screen, rnew);
                        r1.Offset(-screenRect.Left, -screenRect.Top);
                        l = r1.Left;
                        t = r1.Top;
                        r = r1.Right;
                        b = r1.Bottom;
                        bool xchanged = false;
                        bool ychanged = false;
                        if (mouseHandleEl == pnlMove || mouseHandleEl == brdResizeLeft || mouseHandleEl == brdResizeLeftTop || mouseHandleEl == brdResizeLeftBottom)
                        {
                            l = (float)linesOnBitmap.GetVerticalLine((int)l, (int)t, (int)b, VertHoriLinesAlign.Right, LinesSpanSize, ref xchanged);
                        }
                        if (mouseHandleEl == brdResizeRight || mouseHandleEl == brdResizeRightTop || mouseHandleEl == brdResizeRightBottom)
                        {
                            r = (float)linesOnBitmap.GetVerticalLine((int)r, (int)t, (int)b, VertHoriLinesAlign.Left, LinesSpanSize, ref xchanged);
                            ;
                        }
                        if (mouseHandleEl == pnlMove || mouseHandleEl == brdResizeTop || mouseHandleEl == brdResizeLeftTop || mouseHandleEl == brdResizeRightTop)
                        {
                            t = (float)linesOnBitmap.GetHorizontalLine((int)t, (int)l, (int)r, VertHoriLinesAlign.Right, LinesSpanSize, ref ychanged);
                        }
                        if (mouseHandleEl == brdResizeBottom || mouseHandleEl == brdResizeLeftBottom || mouseHandleEl == brdResizeRightBottom)
                        {
                            b = (float)linesOnBitmap.GetHorizontalLine((int)b, (int)l, (int)r, VertHoriLinesAlign.Left, LinesSpanSize, ref ychanged);
                        }
                        // For a move, only left and top are snapped; right and bottom are rebuilt
                        // from the unsnapped pixel size, so snapping never resizes a moving frame.
                        if (mouseHandleEl == pnlMove)
                        {
                            r = l + r1.Width;
                            b = t + r1.Height;
                        }
                        // The rectangle is converted back to WPF only when a line was found;
                        // otherwise the unsnapped WPF rectangle is used without a round trip.
                        if (ychanged || xchanged)
                        {
                            r1 = new Rect(l + screenRect.Left, t + screenRect.Top, r - l, b - t);
                            rnew = PrideVex.BBUtils.PixelsToWPF(screen, r1);
                        }
                    }
                }
                // The navbar margin is added back, because rnew describes only the frame area.
                Left = rnew.Left;
                Top = rnew.Top - gridFrame.Margin.Top;
                Width = rnew.Width;
                Height = rnew.Height + gridFrame.Margin.Top;
            }
        }
        /// <summary>
        /// Remove system menu and set tool window style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChromelessWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;
            int style = (int)PrideVex.BBUtils.GetWindowLong(windowHandle, PrideVex.BBUtils.GetWindowLongFields.GWL_STYLE);
            // Remove system menu
            style &= ~0x00080000;
            PrideVex.BBUtils.SetWindowLong(windowHandle, PrideVex.BBUtils.GetWindowLongFields.GWL_STYLE, (IntPtr)style);
            // Add tool window
            int extendedStyle = (int)PrideVex.BBUtils.GetWindowLong(windowHandle, PrideVex.BBUtils.GetWindowLongFields.GWL_EXSTYLE);
            extendedStyle = extendedStyle | 0x00000080;
            PrideVex.BBUtils.SetWindowLong(windowHandle, PrideVex.BBUtils.GetWindowLongFields.GWL_EXSTYLE, (IntPtr)extendedStyle);
        }

        /// <summary>
        /// The lines are recomputed only when the drag ends, using the new threshold.
        /// </summary>
        private void slSensitivity_DragCompleted(object sender, RoutedEventArgs e)
        {

            UpdateLines();
        }

        /// <summary>
        /// Recording starts in the main window; this window's IsRecording is not set here.
        /// </summary>
        private void btnRecord_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.StartFullscreenRecording();
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            mainWindow.StopFullscreenRecording();
        }
    }
}
