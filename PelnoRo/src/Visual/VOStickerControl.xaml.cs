/*
 * A WPF control that shows a sticker image inside an edit frame that can be moved, resized and
 * rotated with the mouse, and that carries the sticker's sound path. SetProperties copies the
 * image, the animation flag and the sound path from a VOSticker, and GetProperties and HasChanged
 * write those values back and compare them. On mouse-down, the anchor points relative to the
 * cursor and the current angle are recorded and the mouse is captured. Mouse-move then rotates the
 * control, shifts the whole box or drags one corner or edge, and rewrites Margin, Width and
 * Height. Releasing the button ends the drag, and Move is ignored until then.
 */
using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelnoRo.Visual
{
    /// <summary>
    /// Interaction logic for VOStickerControl.xaml
    /// </summary>
    public partial class VOStickerControl : VOBaseControl
    {
        public Image image { get; private set; }

        /// <summary>
        /// HasChanged compares this value against the incoming VOSticker's path.
        /// </summary>
        public string SoundSourcePath;

        private bool isAnimated = false;

        public VOStickerControl()
        {
            InitializeComponent();

            image = new Image();
            image.Stretch = Stretch.Fill;

            brdImage.Child = image;

            UpdateControl();
        }
        protected override void IsEditModeChanged()
        {
            base.IsEditModeChanged();
            UpdateControl();
        }

        public override void StartEdit(bool StartDrag)
        {
            base.StartEdit(StartDrag);
            if (StartDrag)
            {
                // The control passes itself as the sender with null arguments, so a drag of the
                // whole control starts at once if the left button is down. The handler never reads
                // its event arguments.
                OnMouseLeftButtonDown(this, null);
            }
        }
        private void UpdateControl()
        {
            // The edit frame with its handles and buttons is shown only in edit mode.
            gridEdit.Visibility = IsEditMode ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UpdateResizeCursors()
        {
            // Each handle gets a cursor for its angle in degrees: 0 for the left and right edges,
            // 90 for the top and bottom edges, and 45, 135, 225 and 315 for the corners. The
            // cursors are refreshed after SetProperties and after each rotation step.
            pathLeft.Cursor = GetResizeCursor(0);
            pathTop.Cursor = GetResizeCursor(90);
            pathRight.Cursor = GetResizeCursor(0);
            pathBottom.Cursor = GetResizeCursor(90);

            pathLeftTop.Cursor = GetResizeCursor(135);
            pathRightTop.Cursor = GetResizeCursor(45);
            pathRightBottom.Cursor = GetResizeCursor(315);
            pathLeftBottom.Cursor = GetResizeCursor(225);

        }
        public override void SetProperties(VOBase props)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");
            base.SetProperties(props);

            // props must be a VOSticker, because vo is used with no null check.
            VOSticker vo = props as VOSticker;

            isAnimated = vo.IsAnimated;
            image.Source = vo.SourceImage;
           
            SoundSourcePath = vo.SoundSourcePath;


            UpdateResizeCursors();
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");
        }

        private BitmapSource GetBitmapSource()
        {
            return image.Source as BitmapSource;
        }
       
        public override bool HasChanged(VOBase props, out bool visualChanged)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            VOSticker vo = props as VOSticker;
            bool result = base.HasChanged(props, out visualChanged);
            // The result is a change if the base reports one, if the sound path differs, or if the
            // base flagged a visual change. visualChanged itself comes only from the base.
            result = result || (vo.SoundSourcePath != SoundSourcePath);
            result = result || visualChanged;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", result, visualChanged);
            return result;
        }
        public override VOBase GetProperties()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            VOBase result = new VOSticker();
            bool visualChanged;
            this.GetProperties(result, out visualChanged);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return result;
        }
        /// <summary>
        /// The base fields are filled first, then the image, which is null when the source is not a
        /// BitmapSource, and then the sound path. props must be a VOSticker.
        /// </summary>
        public override bool GetProperties(VOBase props, out bool visualChanged)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            bool result = base.GetProperties(props, out visualChanged);

            (props as VOSticker).SourceImage = GetBitmapSource();
            (props as VOSticker).SoundSourcePath = SoundSourcePath;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", result, visualChanged);
            return result;
        }
        public Size GetImageSize()
        {
            // image.Source must already be set, or this throws.
            return new Size(image.Source.Width, image.Source.Height);
        }

        #region Editing and Transform
        /// <summary>
        /// lockedPnts holds the anchors at drag start stored as offsets from the cursor,
        /// lockedAngle holds the rotation at drag start, and lockedEl holds the element that has
        /// the mouse captured, or null when no drag is active.
        /// </summary>
        Point [] lockedPnts;
        double lockedAngle;
        FrameworkElement lockedEl;

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A lock whose capture was lost elsewhere is dropped so that a new drag can begin.
            if (lockedEl != null && !lockedEl.IsMouseCaptured)
                lockedEl = null;

            if (lockedEl != null)
                return;

            if (Mouse.LeftButton == MouseButtonState.Released)
                return;

            lockedEl = sender as FrameworkElement;

            var p = Mouse.GetPosition(Parent as FrameworkElement);

            lockedPnts = CreateAnchors();
            TransformPoints(lockedPnts, false);

            // Subtracting the cursor position means lockedPnts[i] + p later gives where anchor i
            // belongs for any new cursor position p.
            for (int i = 0; i < lockedPnts.Count(); i++)
            {
                lockedPnts[i].X -= p.X;
                lockedPnts[i].Y -= p.Y;
            }
            lockedAngle = this.RenderTransformAngle;

            lockedEl.CaptureMouse();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lockedEl == null)
                return;
            lockedEl.ReleaseMouseCapture();
            lockedEl = null;
        }

        /// <summary>
        /// Corners give 0 to 3, in the order left-top, right-top, right-bottom and left-bottom.
        /// Edges give 4 to 7, which are reduced to 0 to 3 with oneDimension set, so pathRight gives
        /// 6, then 2 with oneDimension true. An unknown sender gives -1.
        /// </summary>
        int GetAnchorIndex(object sender, out bool oneDimension)
        {
            oneDimension = false;
            int result = -1;

            if (sender == pathLeftTop)
                result = 0;

            if (sender == pathRightTop)
                result = 1;

            if (sender == pathRightBottom)
                result = 2;

            if (sender == pathLeftBottom)
                result = 3;

            if (sender == pathLeft)
                result = 4;

            if (sender == pathTop)
                result = 5;

            if (sender == pathRight)
                result = 6;

            if (sender == pathBottom)
                result = 7;

            if (result > 3)
            {
                oneDimension = true;
                result -= 4;
            }

            return result;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {

            // Only the element holding the capture drives the drag, and moves sent to other
            // handles are ignored.
            if (lockedEl == null || sender != lockedEl)
                return;

            if (!lockedEl.IsMouseCaptured)
            {
                lockedEl = null;
                return;
            }

            // A button released with no mouse-up seen also ends the drag here.
            if (e.LeftButton == MouseButtonState.Released)
            {
                lockedEl.ReleaseMouseCapture();
                lockedEl = null;
                return;
            }

            var p = Mouse.GetPosition(Parent as FrameworkElement);

            var pnts = CreateAnchors();
            TransformPoints(pnts, false);

            if (sender == brdRotate)
            {
                // With RenderTransformOrigin at (0.5, 0.5), org1 is the vector from the start
                // cursor to the box centre at drag start and org2 is the vector from the current
                // cursor to the current centre. Their signed angle is added to lockedAngle, so a
                // quarter turn of the cursor around the centre adds 90 degrees. The early return
                // leaves the size and position untouched.
                var org1 = new System.Windows.Vector(
                    (lockedPnts[(int)AnchorIndex.LeftTop].X + lockedPnts[(int)AnchorIndex.RightBottom].X) * this.RenderTransformOrigin.X,
                    (lockedPnts[(int)AnchorIndex.LeftTop].Y + lockedPnts[(int)AnchorIndex.RightBottom].Y) * this.RenderTransformOrigin.Y);
                var org2 = new System.Windows.Vector(
                    (pnts[(int)AnchorIndex.LeftTop].X + pnts[(int)AnchorIndex.RightBottom].X) * this.RenderTransformOrigin.X - p.X,
                    (pnts[(int)AnchorIndex.LeftTop].Y + pnts[(int)AnchorIndex.RightBottom].Y) * this.RenderTransformOrigin.Y - p.Y);

                RenderTransformAngle = CheckAngle(lockedAngle + System.Windows.Vector.AngleBetween(org1, org2), pnts);
                UpdateResizeCursors();
                return;
            }
            else
            if (sender == this)
            {
                Size s = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);
                // The cursor is clamped to the parent's bounds, then every anchor is shifted so
                // that left-top sits at its locked offset. If the box was grabbed 20 px right of
                // its left-top and the cursor is at x = 100, left-top goes to x = 80.
                p.X = Math.Min(Math.Max(p.X, 0), s.Width);
                p.Y = Math.Min(Math.Max(p.Y, 0), s.Height);

                Shift(pnts, lockedPnts[(int)AnchorIndex.LeftTop].X + p.X - pnts[(int)AnchorIndex.LeftTop].X, lockedPnts[(int)AnchorIndex.LeftTop].Y + p.Y - pnts[(int)AnchorIndex.LeftTop].Y, true);
            }
            else
            {
                bool oneDimension;
                int index = GetAnchorIndex(sender, out oneDimension);
                if (index != -1)
                {
                    // Only anchor index moves, to its locked offset from the cursor, with edges
                    // limited by oneDimension. Unlike a whole move, this cursor is not clamped.
                    ShiftPoint(index, pnts, lockedPnts[index].X + p.X - pnts[index].X, lockedPnts[index].Y + p.Y - pnts[index].Y, oneDimension, true, true);
                }
            }

            TransformPoints(pnts, true);

            this.Margin = new Thickness(pnts[(int)AnchorIndex.LeftTop].X, pnts[(int)AnchorIndex.LeftTop].Y, 0, 0);
            // Width and Height are kept at least MinWidth and MinHeight, so dragging a corner past
            // its opposite corner cannot give a negative size.
            this.Width = Math.Max(pnts[(int)AnchorIndex.RightBottom].X - pnts[(int)AnchorIndex.LeftTop].X, MinWidth);
            this.Height = Math.Max(pnts[(int)AnchorIndex.RightBottom].Y - pnts[(int)AnchorIndex.LeftTop].Y, MinHeight);

        }
        public override void Move(Point offset)
        {
            // Outside moves are refused while a mouse drag owns the geometry, so the two cannot
            // fight over Margin.
            if (lockedEl != null)
                return;

            base.Move(offset);
        }

        #endregion
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateEditBox();
        }

        protected override void OnParentScaleChanged()
        {
            UpdateEditBox();
        }

        private void UpdateEditBox()
        {
            // The edit frame is inset by half the size change from the parent's scale. With
            // ActualWidth 200 and ParentScaleX 0.5, it gives 50 on each side, which leaves 100. A
            // scale above 1 gives negative margins.
            double left = this.ActualWidth * (1 - ParentScaleX) / 2;
            double top = this.ActualHeight * (1 - ParentScaleY) / 2;

            gridEdit.Margin = new Thickness(left, top, left, top);
        }
        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            // Cloning and removal are not done here. They are raised as action events for the
            // owner of the control to handle.
            RaiseActionEvent(VOBaseControlActionKind.Clone);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            RaiseActionEvent(VOBaseControlActionKind.Remove);
        }
    }
}
