/*
 * Base WPF control for a visual object placed on a parent element: Margin holds its top-left
 * origin, Width and Height its size, and a RotateTransform about the centre its angle.
 * SetProperties loads these values from a VOBase record, and GetProperties writes them back after
 * HasChanged reports which of them differ. Interactive edits work on four corner anchors from
 * CreateAnchors. The anchors are rotated into displayed space, moved by Shift or resized by
 * ShiftPoint (with optional grid snapping, minimum sizes and containment in the parent), and
 * rotated back, as Move shows. Subclasses override the virtual hooks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Reflection;
using PrideVex;
using BBLogLibraryCore;

using VOBase = BBGamesRecorderCore.VisualObjectBase;

using System.Windows.Media.Effects;

namespace PelnoRo.Visual
{
    public class VOBaseControl : UserControl
    {
        /// <summary>
        /// Opacity of the object kept as its own value (default 1.0), exchanged with
        /// VOBase.Opacity.
        /// </summary>
        public static readonly DependencyProperty ObjectOpacityProperty =
            DependencyProperty.Register("ObjectOpacity", typeof(double), typeof(VOBaseControl), new PropertyMetadata(1.0));

        public double ObjectOpacity
        {
            get { return (double)GetValue(ObjectOpacityProperty); }
            set { SetValue(ObjectOpacityProperty, value); }
        }

        /// <summary>
        /// Defaults to true; each change goes through the static callback to the virtual
        /// IsEditModeChanged.
        /// </summary>
        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(VOBaseControl), new PropertyMetadata(true, new PropertyChangedCallback(IsEditModeChanged)));

        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }


        /// <summary>
        /// Forwards the static dependency-property callback to the instance's virtual handler so
        /// subclasses can react.
        /// </summary>
        private static void IsEditModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as VOBaseControl).IsEditModeChanged();
        }


        /// <summary>
        /// Besides triggering OnParentScaleChanged, ParentScaleX divides SnapSize so snapping keeps
        /// a constant on-screen distance; at scale 2 the threshold is 2 local units.
        /// </summary>
        public static readonly DependencyProperty ParentScaleXProperty =
            DependencyProperty.Register("ParentScaleX", typeof(double), typeof(VOBaseControl), new PropertyMetadata(1.0, new PropertyChangedCallback(OnParentScaleChanged)));

        public double ParentScaleX
        {
            get { return (double)GetValue(ParentScaleXProperty); }
            set { SetValue(ParentScaleXProperty, value); }
        }

        /// <summary>
        /// Shares the scale-change callback with ParentScaleX; in the code shown only the X scale
        /// enters the snap threshold.
        /// </summary>
        public static readonly DependencyProperty ParentScaleYProperty =
            DependencyProperty.Register("ParentScaleY", typeof(double), typeof(VOBaseControl), new PropertyMetadata(1.0, new PropertyChangedCallback(OnParentScaleChanged)));

        public double ParentScaleY
        {
            get { return (double)GetValue(ParentScaleYProperty); }
            set { SetValue(ParentScaleYProperty, value); }
        }

        /// <summary>
        /// Only the sign matters: a negative value means horizontally flipped, as SetProperties and
        /// GetProperties map FlipHoriz to -1 or +1.
        /// </summary>
        public static readonly DependencyProperty ImageScaleXProperty =
            DependencyProperty.Register("ImageScaleX", typeof(double), typeof(VOBaseControl), new PropertyMetadata(1.0));

        public double ImageScaleX
        {
            get { return (double)GetValue(ImageScaleXProperty); }
            set { SetValue(ImageScaleXProperty, value); }
        }

        /// <summary>
        /// Vertical counterpart of ImageScaleX, mapped to FlipVert.
        /// </summary>
        public static readonly DependencyProperty ImageScaleYProperty =
            DependencyProperty.Register("ImageScaleY", typeof(double), typeof(VOBaseControl), new PropertyMetadata(1.0));

        public double ImageScaleY
        {
            get { return (double)GetValue(ImageScaleYProperty); }
            set { SetValue(ImageScaleYProperty, value); }
        }

        /// <summary>
        /// Plain fields copied to and from VOBase. KeepInsideParent turns on containment in
        /// ShiftPoint, Shift and CheckAngle.
        /// </summary>
        public bool FreezeFrames = false;
        public double FadeIn = 0;
        public double FadeOut = 0;
        public bool FixedOverlay = false;
        public bool IsListMode = false;
        public bool KeepInsideParent = false;

        public delegate void VOBaseControlActionEventHandler(object sender, VOBaseControlActionEventArgs e);
        /// <summary>
        /// Bubbling routed event registered as "Action", so handlers on ancestor elements receive
        /// actions raised by this control.
        /// </summary>
        public static readonly RoutedEvent VOBaseControlActionEvent = EventManager.RegisterRoutedEvent("Action", RoutingStrategy.Bubble, typeof(VOBaseControlActionEventHandler), typeof(VOBaseControl));

        public event VOBaseControlActionEventHandler Action
        {
            add { AddHandler(VOBaseControlActionEvent, value); }
            remove { RemoveHandler(VOBaseControlActionEvent, value); }
        }

        /// <summary>
        /// Raises Action from this control with the given kind so that ancestors can handle it.
        /// </summary>
        protected void RaiseActionEvent(VOBaseControlActionKind kind)
        {
            VOBaseControlActionEventArgs arg = new VOBaseControlActionEventArgs(VOBaseControlActionEvent, kind);
            RaiseEvent(arg);
        }

        /// <summary>
        /// When true, a corner drag that is not one-dimensional moves along the diagonal, and the
        /// minimum sizes are scaled to the current width-to-height ratio.
        /// </summary>
        public bool keepAspectRatio = true;
        /// <summary>
        /// Null disables snapping in ShiftPoint and Shift.
        /// </summary>
        private VisualSnappingGrid SnappingGrid;
        /// <summary>
        /// Snap distance in screen units before division by ParentScaleX.
        /// </summary>
        private const double SnapSize = 4;
        /// <summary>
        /// Tolerance in degrees within which NormalAngle snaps to 0, 90, 180 or 270.
        /// </summary>
        private const double normalAngle = 3;

        public VOBaseControl()
        {
            // Rotation about the centre (origin 0.5, 0.5); RenderTransformAngle depends on
            // RenderTransform staying a RotateTransform.
            Cursor = System.Windows.Input.Cursors.Hand;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform(0);
        }

        /// <summary>
        /// Returning null turns off layout clipping, so rotated content can draw past its layout
        /// slot.
        /// </summary>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            return null;
        }

        protected virtual void OnParentScaleChanged()
        {
        }
        private static void OnParentScaleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as VOBaseControl).OnParentScaleChanged();
        }

        protected virtual void IsEditModeChanged()
        {
            Focusable = IsEditMode;
        }

        public virtual void StartEdit(bool StartDrag)
        {
        }

        public virtual void SetSnappingGrid(VisualSnappingGrid SnappingGrid)
        {
            this.SnappingGrid = SnappingGrid;
        }

        public virtual void UpdateDefaultSettings()
        {
        }

        /// <summary>
        /// Wraps into [0,360) and snaps near right angles. Examples: -2 becomes 358, which is
        /// within 3 of 360, so 0; 88.5 becomes 90; 45 stays 45. C# % keeps the sign, so -370 % 360
        /// is -10 and the wrap gives 350.
        /// </summary>
        private double NormalAngle(double angle)
        {
            angle = angle % 360;
            if (angle < 0)
                angle += 360;

            if (angle < normalAngle || Math.Abs(angle - 360) < normalAngle)
                angle = 0;
            else if (Math.Abs(angle - 90) < normalAngle)
                angle = 90;
            else if (Math.Abs(angle - 180) < normalAngle)
                angle = 180;
            else if (Math.Abs(angle - 270) < normalAngle)
                angle = 270;

            return angle;
        }

        /// <summary>
        /// Reads 0 and ignores writes if RenderTransform is not a RotateTransform.
        /// </summary>
        protected double RenderTransformAngle
        {
            get
            {
                if (RenderTransform != null && RenderTransform is RotateTransform)
                    return (RenderTransform as RotateTransform).Angle;
                else
                    return 0;
            }
            set
            {
                if (RenderTransform != null && RenderTransform is RotateTransform)
                    (RenderTransform as RotateTransform).Angle = value;
            }
        }

        /// <summary>
        /// Takes the screen direction of a handle, removes the control's own rotation and picks the
        /// cursor of the nearest 45-degree sector. Example: direction 100 with rotation 10 gives
        /// 90, which falls in (67.5, 112.5], so SizeNS.
        /// </summary>
        protected virtual Cursor GetResizeCursor(double angle)
        {
            angle -= RenderTransformAngle;
            angle = NormalAngle(angle);
            // The f = 360 sector covers (337.5, 360), so angles just below a full turn still get
            // the horizontal cursor.
            for (int f = 0; f <= 360; f += 45)
            {
                if (angle > f - 22.5f && angle <= f + 22.5f)
                {
                    switch (f)
                    {
                        case 0:
                        case 180:
                        case 360:
                            return Cursors.SizeWE;
                        case 45:
                        case 225:
                            return Cursors.SizeNESW;
                        case 90:
                        case 270:
                            return Cursors.SizeNS;
                        case 135:
                        case 315:
                            return Cursors.SizeNWSE;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Corners clockwise from top-left in parent coordinates. Index 0 and 2 are opposite, and
        /// TransformPointsInternal, ShiftPoint and Move depend on this order.
        /// </summary>
        protected virtual Point[] CreateAnchors()
        {
            return new Point[] {
                    new Point ( Margin.Left, Margin.Top),
                    new Point (Margin.Left + Width, Margin.Top),
                    new Point (Margin.Left + Width, Margin.Top + Height),
                    new Point (Margin.Left, Margin.Top + Height)
                };
        }

        /// <summary>
        /// Rotates the points in place about a pivot taken from opposite corners 0 and 2. With
        /// inverse set it applies transform.Inverse, which maps displayed corners back to unrotated
        /// ones.
        /// </summary>
        private void TransformPointsInternal(GeneralTransform transform, Point[] pnts, bool inverse)
        {
            if (RenderTransform != null)
            {
                // With origin 0.5, 0.5 this is the midpoint: corners (10,20) and (110,70) give
                // pivot (60,45).
                Point renderTransformOrigin = new Point((pnts[0].X + pnts[2].X) * RenderTransformOrigin.X, (pnts[0].Y + pnts[2].Y) * RenderTransformOrigin.Y);

                if (inverse)
                    transform = transform.Inverse;

                for (int f = 0; f < pnts.Count(); f++)
                {
                    pnts[f].Offset(-renderTransformOrigin.X, -renderTransformOrigin.Y);
                    pnts[f] = transform.Transform(pnts[f]);
                    pnts[f].Offset(renderTransformOrigin.X, renderTransformOrigin.Y);
                }
            }
        }

        /// <summary>
        /// Applies the control's own RenderTransform: false maps unrotated anchors to where they
        /// are drawn, true maps them back.
        /// </summary>
        protected virtual void TransformPoints(Point[] pnts, bool inverse)
        {
            TransformPointsInternal(RenderTransform, pnts, inverse);
        }

        /// <summary>
        /// Moves corner index by the shift while keeping the four points a rectangle. Opposite
        /// corner index4 stays fixed and the two neighbours slide to follow. The order is: clamp to
        /// the parent, restrict the direction, snap, enforce minimum size, move the neighbours,
        /// then push them back inside.
        /// </summary>
        protected virtual void ShiftPoint(int index, Point[] pnts, double shiftX, double shiftY, bool oneDimension, bool checkConstraints, bool snapToGrid = false)
        {
            // Containment applies only when KeepInsideParent is set.
            checkConstraints &= KeepInsideParent;

            // Previous corner, wrapping so index 0 gets 3; index3 is the next corner and index4
            // the opposite one (index 1 gives 0, 2 and 3).
            int index2 = index - 1;

            if (index2 < 0)
                index2 = pnts.Count() + index2;

            int index3 = (index + 1) % pnts.Count();
            int index4 = (index + 2) % pnts.Count();

            // Parent must be a FrameworkElement here; its actual size bounds the corners.
            Size size = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);

            // Clamps the dragged corner to the parent: at X 5 a shift of -8 becomes -5.
            if (checkConstraints)
            {
                if (pnts[index].X + shiftX < 0)
                    shiftX = -pnts[index].X;

                if (pnts[index].X + shiftX > size.Width)
                    shiftX = size.Width - pnts[index].X;

                if (pnts[index].Y + shiftY < 0)
                    shiftY = -pnts[index].Y;

                if (pnts[index].Y + shiftY > size.Height)
                    shiftY = size.Height - pnts[index].Y;
            }

            // Edge-handle drag: keeps only the component of the shift along the edge toward index3
            // (Vector times Vector is the dot product).
            if (oneDimension)
            {
                Vector vect = new Vector(pnts[index3].X - pnts[index].X, pnts[index3].Y - pnts[index].Y);
                vect.Normalize();
                vect = Vector.Multiply(vect, Vector.Multiply(new Vector(shiftX, shiftY), vect));
                shiftX = vect.X;
                shiftY = vect.Y;
            }
            else if (keepAspectRatio)
            {
                Vector vect = new Vector(pnts[index4].X - pnts[index].X, pnts[index4].Y - pnts[index].Y);
                vect.Normalize();
                vect = Vector.Multiply(vect, Vector.Multiply(new Vector(shiftX, shiftY), vect));
                shiftX = vect.X;
                shiftY = vect.Y;
            }

            // Snapping runs only with a grid, when requested, and when the rotation is within 0.1
            // of a multiple of 90 degrees.
            if (SnappingGrid != null & snapToGrid && (RenderTransformAngle % 90) < 0.1)
            {
                double? ValueX = null;
                double? ValueY = null;

                double gridthld = SnapSize / ParentScaleX;

                SnappingGrid.GetLines(new Point(pnts[index].X + shiftX, pnts[index].Y + shiftY), gridthld, ref ValueX, ref ValueY);
                if (oneDimension)
                {
                    // A mostly horizontal edge takes the snapped X; otherwise the snapped Y.
                    if (Math.Abs(pnts[index3].Y - pnts[index].Y) < Math.Abs(pnts[index3].X - pnts[index].X))
                    {
                        if (ValueX.HasValue)
                            shiftX = ValueX.Value - pnts[index].X;
                    }
                    else
                    {
                        if (ValueY.HasValue)
                            shiftY = ValueY.Value - pnts[index].Y;
                    }
                }
            }

            double newMinW = MinWidth;
            double newMinH = MinHeight;
                
            if (keepAspectRatio && !oneDimension)
            {
                // Ratio of edge 0-1 to edge 0-3. With ratio 2 and both minimums 10, 10*2 is not
                // below 10, so the minimum width becomes 20.
                var ratio = new Vector(pnts[1].X - pnts[0].X, pnts[1].Y - pnts[0].Y).Length / new Vector(pnts[3].X - pnts[0].X, pnts[3].Y - pnts[0].Y).Length;

                if (newMinH * ratio < newMinW)
                    newMinH = newMinW / ratio;
                else
                    newMinW = newMinH * ratio;
            }

            // For odd corners the edge toward index2 runs along the height, so the two minimums
            // swap.
            if ((index % 2) > 0)
            {
                double tmp = newMinW;
                newMinW = newMinH;
                newMinH = tmp;
            }

            // New position of the dragged corner relative to the fixed opposite corner.
            Vector vect2 = new Vector(pnts[index].X + shiftX - pnts[index4].X, pnts[index].Y + shiftY - pnts[index4].Y);

            Vector vect3 = new Vector(pnts[index2].X - pnts[index4].X, pnts[index2].Y - pnts[index4].Y);
            vect3.Normalize();
            // Projection onto the edge direction, floored at the minimum, so the box cannot shrink
            // below MinWidth or fold past the fixed corner.
            vect3 = Vector.Multiply(Math.Max(newMinW, Vector.Multiply(vect2, vect3)), vect3);

            Vector vect4 = new Vector(pnts[index3].X - pnts[index4].X, pnts[index3].Y - pnts[index4].Y);
            vect4.Normalize();
            vect4 = Vector.Multiply(Math.Max(newMinH, Vector.Multiply(vect2, vect4)), vect4);

            // Rebuilds the offset from the two clamped components and turns it back into a shift.
            vect2 = Vector.Add(vect3, vect4);

            shiftX = vect2.X + pnts[index4].X - pnts[index].X;
            shiftY = vect2.Y + pnts[index4].Y - pnts[index].Y;

            // Each neighbour takes only the part of the shift perpendicular to its shared edge
            // with the dragged corner, so it stays on its line through the fixed corner.
            foreach (int i in new int[] { index2, index3 })
            {
                Vector norm = new Vector(pnts[index].Y - pnts[i].Y, pnts[i].X - pnts[index].X);
                norm.Normalize();

                Vector shift = new Vector(shiftX, shiftY);
                shift = Vector.Multiply(Vector.Multiply(shift, norm), norm);
                pnts[i].Offset(shift.X, shift.Y);
            }

            // The dragged corner moves last because the normals above use its old position.
            pnts[index].Offset(shiftX, shiftY);

            if (checkConstraints)
            {
                // check whether the new position is out of screen
                foreach (int i in new int[] { index2, index3 })
                {
                    // If a neighbour left the parent, the correction is turned into a move toward
                    // the fixed corner, stretched by 1/cos of the angle. Example: correction (5,0)
                    // and direction (0.6,0.8) give length 5/0.6, about 8.33, so the move is (5,
                    // 6.67). It is applied without further constraints.
                    if (pnts[i].X < 0 || pnts[i].X > size.Width || pnts[i].Y < 0 || pnts[i].Y > size.Height)
                    {
                        shiftX = 0;
                        if (pnts[i].X < 0)
                            shiftX = -pnts[i].X;
                        if (pnts[i].X > size.Width)
                            shiftX = size.Width - pnts[i].X;

                        shiftY = 0;
                        if (pnts[i].Y < 0)
                            shiftY = -pnts[i].Y;
                        if (pnts[i].Y > size.Height)
                            shiftY = size.Height - pnts[i].Y;

                        Vector norm = new Vector(pnts[index4].X - pnts[i].X, pnts[index4].Y - pnts[i].Y);
                        norm.Normalize();

                        Vector shift = new Vector(shiftX, shiftY);
                        double lenShift = 1;
                        if (shift.Length != 0)
                            lenShift = Vector.Multiply(norm, Vector.Divide(shift, shift.Length));
                        norm *= shift.Length / lenShift;

                        ShiftPoint(i, pnts, norm.X, norm.Y, false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Translates every point. With snapping, the top-left of their bounding box is aligned to
        /// the grid lines.
        /// </summary>
        protected virtual void Shift(Point[] pnts, double shiftX, double shiftY, bool snapToGrid = false)
        {
           if (SnappingGrid != null & snapToGrid && (RenderTransformAngle % 90) < 0.1)
            {
                Point origin = new Point(pnts[0].X, pnts[0].Y);
                for (int f = 1; f < pnts.Count(); f++)
                {
                    origin = new Point(Math.Min(origin.X, pnts[f].X), Math.Min(origin.Y, pnts[f].Y));
                }

                double? ValueX = null;
                double? ValueY = null;

                double gridthld = SnapSize / ParentScaleX;

                SnappingGrid.GetLines(new Point(origin.X + shiftX, origin.Y + shiftY), gridthld, ref ValueX, ref ValueY);
                if (ValueX.HasValue)
                    shiftX = ValueX.Value - origin.X;
                if (ValueY.HasValue)
                    shiftY = ValueY.Value - origin.Y;

            }
            for (int f = 0; f < pnts.Count(); f++)
            {
                pnts[f].Offset(shiftX, shiftY);
            }

            // Without containment the plain translation is the result.
            if (!KeepInsideParent)
                return;

            Size size = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);
            // Minimum starts at (0,0), so only negative coordinates count: a minimum X of -7 moves
            // every point right by 7.
            Point min = new Point(0, 0);
            for (int f = 0; f < pnts.Count(); f++)
            {
                min = new Point(Math.Min(min.X, pnts[f].X), Math.Min(min.Y, pnts[f].Y));
            }
            for (int f = 0; f < pnts.Count(); f++)
            {
                pnts[f].Offset(-min.X, -min.Y);
            }
            // Likewise pulls back any overshoot past the right or bottom edge.
            Point max = new Point(0, 0);
            for (int f = 0; f < pnts.Count(); f++)
            {
                max = new Point(Math.Max(max.X, pnts[f].X - size.Width), Math.Max(max.Y, pnts[f].Y - size.Height));
            }
            for (int f = 0; f < pnts.Count(); f++)
            {
                pnts[f].Offset(-max.X, -max.Y);
            }
            // If a point is still negative (object larger than the parent), the box is resized
            // corner by corner to pull it inside.
            for (int f = 0; f < pnts.Count(); f++)
            {
                ShiftPoint(f, pnts, pnts[f].X < 0 ? -pnts[f].X : 0, pnts[f].Y < 0 ? -pnts[f].Y : 0, false, false, false);
            }
        }

        /// <summary>
        /// Without containment it only normalizes. Otherwise it measures, on the circle through
        /// corner 0 around the pivot, how far each corner outside the parent has gone past the
        /// crossed edge. It backs the angle off by the largest such arc, in the direction of
        /// travel. If the fresh anchors still stick out at the new angle, it keeps the current
        /// angle.
        /// </summary>
        protected virtual double CheckAngle(double angle, Point[] pnts)
        {
            if (!KeepInsideParent)
                return NormalAngle(angle);

            Size size = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);
            Point center = new Point((pnts[0].X + pnts[2].X) * RenderTransformOrigin.X, (pnts[0].Y + pnts[2].Y) * RenderTransformOrigin.Y);
            double radius = new Vector(pnts[0].X - center.X, pnts[0].Y - center.Y).Length;

            RotateTransform transform = new RotateTransform(angle);
            Point[] pnts2 = CreateAnchors();
            TransformPointsInternal(transform, pnts2, false);

            // +1 when turning toward a larger angle, -1 toward a smaller one.
            int sign = Math.Sign(angle - RenderTransformAngle);
            double maxAngle = 0;
            for (int f = 0; f < pnts.Count(); f++)
            {
                if (pnts[f].X < 0 || pnts[f].X > size.Width)
                {
                    double X = pnts[f].X < 0 ? 0 : size.Width;

                    Point pt1 = new Point(X, center.Y - radius);
                    Point pt2 = new Point(X, center.Y + radius);
                    Point tst1, tst2;
                    BBUtils.FindLineCircleIntersections(center.X, center.Y, radius, pt1, pt2, out tst1, out tst2);

                    // Takes tst2 for the left edge and tst1 for the right edge; the Y branch does
                    // the same for top and bottom.
                    if (pnts[f].X < 0)
                        tst1 = tst2;
                    maxAngle = Math.Max(maxAngle, Vector.AngleBetween(new Vector(tst1.X - center.X, tst1.Y - center.Y), new Vector(pnts[f].X - center.X, pnts[f].Y - center.Y)));
                }
                if (pnts[f].Y < 0 || pnts[f].Y > size.Height)
                {
                    double Y = pnts[f].Y < 0 ? 0 : size.Height;

                    Point pt1 = new Point(center.X - radius, Y);
                    Point pt2 = new Point(center.X + radius, Y);
                    Point tst1, tst2;
                    BBUtils.FindLineCircleIntersections(center.X, center.Y, radius, pt1, pt2, out tst1, out tst2);

                    if (pnts[f].Y < 0)
                        tst1 = tst2;
                    maxAngle = Math.Max(maxAngle, Vector.AngleBetween(new Vector(tst1.X - center.X, tst1.Y - center.Y), new Vector(pnts[f].X - center.X, pnts[f].Y - center.Y)));
                }
            }
            angle -= maxAngle * sign;
            angle = NormalAngle(angle);

            transform = new RotateTransform(angle);
            pnts2 = CreateAnchors();
            TransformPointsInternal(transform, pnts2, false);

            // Checks the backed-off angle; any corner outside means the rotation is rejected.
            for (int f = 0; f < pnts2.Count(); f++)
            {
                if (pnts2[f].X < 0 || pnts2[f].X > size.Width || pnts2[f].Y < 0 || pnts2[f].Y > size.Height)
                {
                    return RenderTransformAngle;
                }
            }

            angle -= maxAngle * sign; // Finetune
            return NormalAngle(angle);
        }

        /// <summary>
        /// Loads a VOBase record: origin into Margin, flips into ±1 scales, and the angle wrapped
        /// to [0,360) without right-angle snapping (-90 becomes 270).
        /// </summary>
        public virtual void SetProperties(VOBase props)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");
            Margin = new Thickness(props.Origin.X, props.Origin.Y, 0, 0);
            Width = props.Size.Width;
            Height = props.Size.Height;
            ObjectOpacity = props.Opacity;
            FreezeFrames = props.FreezeFrames;
            FadeIn = props.FadeIn;
            FadeOut = props.FadeOut;
            FixedOverlay = props.FixedOverlay;
            ImageScaleX = props.FlipHoriz ? -1 : +1;
            ImageScaleY = props.FlipVert ? -1 : +1;

            double angle = props.Angle % 360;
            if (angle < 0)
                angle += 360;

            RenderTransformAngle = angle;
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// visualChanged covers size, opacity, angle and flips; the result adds position, freeze,
        /// fades and overlay. Sizes, position and angle are compared after rounding to 2 decimals,
        /// the rest exactly.
        /// </summary>
        public virtual bool HasChanged(VOBase props, out bool visualChanged)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            double angle = props.Angle % 360;
            if (angle < 0)
                angle += 360;
            visualChanged = Math.Round(props.Size.Width, 2) != Math.Round(Width, 2)
                || Math.Round(props.Size.Height, 2) != Math.Round(Height, 2)
                || props.Opacity != ObjectOpacity
                || Math.Round(RenderTransformAngle, 2) != Math.Round(angle, 2)
                || props.FlipHoriz != (ImageScaleX < 0) || props.FlipVert != (ImageScaleY < 0);

            bool res = visualChanged 
                || Math.Round(props.Origin.X, 2) != Math.Round(Margin.Left, 2) 
                || Math.Round(props.Origin.Y, 2) != Math.Round(Margin.Top, 2)
                || props.FreezeFrames != FreezeFrames
                || props.FadeIn != FadeIn
                || props.FadeOut != FadeOut
                || props.FixedOverlay != FixedOverlay;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", res, visualChanged);
            return res;
        }

        /// <summary>
        /// Base returns null; subclasses supply a populated record.
        /// </summary>
        public virtual VOBase GetProperties()
        {
            return null;
        }

        public virtual bool GetProperties(VOBase props, out bool visualChanged)
        {
           BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Compared before copying, since after the copy the record would always match.
            bool res = HasChanged(props, out visualChanged);

            props.Origin.X = Margin.Left;
            props.Origin.Y = Margin.Top;
            props.Size.Width = Width;
            props.Size.Height = Height;
            props.Opacity = ObjectOpacity;
            props.Angle = RenderTransformAngle;
            props.FreezeFrames = FreezeFrames;
            props.FadeIn = FadeIn;
            props.FadeOut = FadeOut;
            props.FixedOverlay = FixedOverlay;
            props.FlipHoriz = ImageScaleX < 0;
            props.FlipVert = ImageScaleY < 0;

            Size size = GetBoundingSize();
            // Rotated bounding size centred on the unrotated box: 100x50 at 90 degrees gives
            // 50x100 with offset (Left+25, Top-25).
            Point offset = new Point(Margin.Left + ( Width - size.Width) / 2, Margin.Top + (Height - size.Height) / 2);
           
            props.BoundingRect = new Rect(offset, size);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", res, visualChanged);
            return res;
        }

        /// <summary>
        /// TransformBounds is used only for its size, which is how large the rotated box is.
        /// </summary>
        public virtual Size GetBoundingSize()
        {
            if (RenderTransform != null)
                return RenderTransform.TransformBounds(new Rect(0, 0, Width, Height)).Size;
            else
                return new Size(Width, Height);
        }

        /// <summary>
        /// Centres in the parent and clears rotation: parent 800x600 with a 200x100 object gives
        /// margin (300,250).
        /// </summary>
        public virtual void ResetPosition()
        {
            Size size = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);
            Margin = new Thickness((size.Width - Width) / 2, (size.Height - Height) / 2, 0, 0);

            RenderTransformAngle = 0;
        }

        /// <summary>
        /// Rotates the anchors to displayed space, translates them with containment, rotates back,
        /// then reads the origin from corner 0 and the size from corners 0 and 2, floored at
        /// MinWidth and MinHeight.
        /// </summary>
        public virtual void Move(Point offset)
        {
            Point[] pnts = CreateAnchors();
            TransformPoints(pnts, false);
            Shift(pnts, offset.X, offset.Y, false);
            TransformPoints(pnts, true);

            Margin = new Thickness(pnts[0].X, pnts[0].Y, 0, 0);
            Width = Math.Max(pnts[2].X - pnts[0].X, MinWidth);
            Height = Math.Max(pnts[2].Y - pnts[0].Y, MinHeight);
        }
    }
}
