/*
 * Draws a scrollable, zoomable editing timeline. It has a ruler with time labels, effect bands and
 * markers, stacked rows of visual and sound object bars, a playhead, a selection range and an
 * affected-time range. Every element is placed by converting seconds to pixels with
 * PixelsPerSecond and subtracting scroll.Value, so CalcMarks must run before any redraw that
 * follows a change of scale or duration, and each redraw method rebuilds its canvas children from
 * scratch. Mouse handlers for the ruler, the playhead thumb, the selection overlay and the object
 * bars update _Position, the selection fields or a pending drag position and duration, and a 100
 * ms timer auto-scrolls while a drag is held outside the canvas. Moved objects are handed to
 * videoEditor only when the button is released, and position and selection changes are announced
 * through bubbling routed events.
 */
using PelnoRo.Sound;
using PelnoRo.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PelnoRo
{
    /// <summary>
    /// Interaction logic for Timeline.xaml
    /// </summary>
    public partial class Timeline : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Timeline time event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void TimelineTimeEventHandler(object sender, TimelineTimeEventArgs e);
        /// <summary>
        /// Registered once for the type with the Bubble strategy, so handlers attached on any
        /// ancestor element also receive time changes raised by this control.
        /// </summary>
        public static readonly RoutedEvent TimelineTimeEvent = EventManager.RegisterRoutedEvent(
            "TimelineTime", RoutingStrategy.Bubble, typeof(TimelineTimeEventHandler), typeof(Timeline));

        /// <summary>
        /// Timeline timeevent, raise when time is changed on timeline
        /// </summary>
        public event TimelineTimeEventHandler TimelineTime
        {
            add { AddHandler(TimelineTimeEvent, value); }
            remove { RemoveHandler(TimelineTimeEvent, value); }
        }

        /// <summary>
        /// Packs the time and its kind into event args and raises them from this control; every
        /// caller passes _Position after it has been clamped.
        /// </summary>
        void RaiseTimelineTimeEvent(double time, TimelineTimeKind kind)
        {
            TimelineTimeEventArgs newEventArgs = new TimelineTimeEventArgs(TimelineTimeEvent, time, kind);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Timeline popup event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void TimelinePopupEventHandler(object sender, TimelinePopupEventArgs e);
        /// <summary>
        /// Bubbling event whose payload is an arbitrary object plus a kind; right-clicking a marker
        /// raises it with the VOMarker as the payload.
        /// </summary>
        public static readonly RoutedEvent TimelinePopupEvent = EventManager.RegisterRoutedEvent(
            "TimelinePopup", RoutingStrategy.Bubble, typeof(TimelinePopupEventHandler), typeof(Timeline));

        /// <summary>
        /// Timeline PopupEvent, raise when popup needs to be shown
        /// </summary>
        public event TimelinePopupEventHandler TimelinePopup
        {
            add { AddHandler(TimelinePopupEvent, value); }
            remove { RemoveHandler(TimelinePopupEvent, value); }
        }

        void RaiseTimelinePopupEvent(Object obj, TimelinePopupKind kind)
        {
            TimelinePopupEventArgs newEventArgs = new TimelinePopupEventArgs(TimelinePopupEvent, obj, kind);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// DevMode property
        /// </summary>
        public static readonly DependencyProperty DevModeProperty =
            DependencyProperty.Register("DevMode", typeof(bool), typeof(Timeline), new PropertyMetadata(false));

        /// <summary>
        /// DevMode property
        /// </summary>
        public bool DevMode
        {
            get { return (bool)GetValue(DevModeProperty); }
            set { SetValue(DevModeProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so until it is set the value is the default double, 0.
        /// </summary>
        public static readonly DependencyProperty PanelOpacityProperty =
            DependencyProperty.Register("PanelOpacity", typeof(double), typeof(Timeline));

        public double PanelOpacity
        {
            get { return (double)GetValue(PanelOpacityProperty); }
            set { SetValue(PanelOpacityProperty, value); }
        }

        /// <summary>
        /// Playhead time in seconds, kept within 0..VideoDuration by SetPosition and
        /// ChangePosition.
        /// </summary>
        private double _Position = 0;

        /// <summary>
        /// Position variable
        /// </summary>
        public double Position
        {
            get { return _Position; }
            // Goes through SetPosition without a selection reset, so the value is clamped, an
            // empty selection follows it, and the view jumps page-wise to keep it visible; no
            // TimelineTime event is raised.
            set { SetPosition(value, false, true); }
        }

        /// <summary>
        /// True when the last SetSelectionInternal call left a non-empty range; lets
        /// SelectionChanged fire once when a range collapses to empty.
        /// </summary>
        private bool hasSelection = false;

        /// <summary>
        /// Selection edges in seconds, with start &lt;= end after SetSelectionInternal; start ==
        /// end means there is no selection.
        /// </summary>
        private double _SelectionStart = 0;

        /// <summary>
        /// SelectionStart position variable
        /// </summary>
        public double SelectionStart
        {
            get { return _SelectionStart; }
        }

        private double _SelectionEnd = 0;

        /// <summary>
        /// SelectionEnd position variable
        /// </summary>
        public double SelectionEnd
        {
            get { return _SelectionEnd; }
        }

        /// <summary>
        /// A second range shown on its own canvases; it is set only through SetAffectedTime and
        /// hidden while empty.
        /// </summary>
        private double _AffectedTimeStart = 0;

        /// <summary>
        /// AffectedTimeStart position variable
        /// </summary>
        public double AffectedTimeStart
        {
            get { return _AffectedTimeStart; }
        }

        private double _AffectedTimeEnd = 0;

        /// <summary>
        /// AffectedTimeEnd position variable
        /// </summary>
        public double AffectedTimeEnd
        {
            get { return _AffectedTimeEnd; }
        }

        /// <summary>
        /// Zoom factor in 0..1; CalcMarks maps it linearly from MinPixelsPerSecond to
        /// MaxPixelsPerSecond.
        /// </summary>
        private double _Scale = 0;

        /// <summary>
        /// Scale variable
        /// </summary>
        public double Scale
        {
            get { return _Scale; }
            // SetScale clamps the value, recomputes the marks and redraws while keeping the
            // playhead or the left edge anchored.
            set { SetScale(value); }
        }

        public double ScrollPosition
        {
            // Time at the left edge of the view. Setting it scrolls so that this time sits exactly
            // at the left edge; the scrollbar limits the value to its range, and the playhead does
            // not move.
            get { return scroll.Value / PixelsPerSecond; }
            set { ScrollTimeline(value, true); }
        }

        const int MinorMarkHeight = 5;
        const int MajorMarkHeight = 8;

        // How many mark in total is required to display
        const double MarkCount = 10;

        // Real width of 1-second mark
        const double MarkWidthDefault = 15;

        /// <summary>
        /// Smallest pixel width the whole video may occupy; CalcMarks stops zooming out once the
        /// video would become narrower than this.
        /// </summary>
        const double MinTimelineWidth = 1200;
        /// <summary>
        /// The pixels-per-second range covered by _Scale: 0 gives 2.5 and 1 gives 150.
        /// </summary>
        const double MinPixelsPerSecond = 2.5;
        const double MaxPixelsPerSecond = 150;

        /// <summary>
        /// Height of one object row; together with VisualObjectBorder each row takes 38 px in
        /// UpdateObjectsLevel and RedrawObjectsBack.
        /// </summary>
        const double VisualObjectHeight = 37;
        /// <summary>
        /// Pixel sizes: the narrowest bar drawn or produced by a resize, and the zone at each bar
        /// edge where a press starts a resize instead of a move.
        /// </summary>
        const double VisualObjectMinWidth = 10;
        const double VisualObjectResizeWidth = 6;
        /// <summary>
        /// The same limits for the selection overlay: it is never resized below 14 px, and a press
        /// within 6 px of an edge grabs that edge.
        /// </summary>
        const double SelectionMinWidth = 14;
        const double SelectionResizeWidth = 6;
        const double VisualObjectMargin = 0;
        const double VisualObjectBorder = 1;
        /// <summary>
        /// Offset that turns zero-based row levels into the displayed row numbers; it is also the
        /// first row index that gets a separator line.
        /// </summary>
        const int MinVisualObjectCount = 1;
        const int MaxVisualObjectCount = 5;
        /// <summary>
        /// Zero while no video is set; CalcMarks and the ruler tick and label drawing do nothing in
        /// that state.
        /// </summary>
        private int VideoFPS = 0;
        /// <summary>
        /// Supplies the managers, markers, playback state and edit commands; the object and
        /// selection mouse handlers use it directly, so it must be assigned before the user
        /// interacts.
        /// </summary>
        public VideoEditor videoEditor { get; set; }

        public VisualManager visualManager
        {
            // Null while videoEditor is unset; the redraw methods check for that and skip effects
            // and rows.
            get { return videoEditor?.VisualManager; }
        }

        public SoundManager soundManager
        {
            get { return videoEditor?.SoundManager; }
        }

        public double VideoDuration { get; private set; }

        /// <summary>
        /// Set only by CalcMarks, so it stays 0 until a non-zero FPS is applied; SetScale uses that
        /// 0 to tell that no previous view exists to anchor.
        /// </summary>
        public double PixelsPerSecond { get; private set; }

        /// <summary>
        /// MajorMarkTime is the number of seconds between labelled marks, always a 1, 2 or 5 step
        /// times a power of ten. MarkWidth is the pixel gap between the MarkCount minor ticks
        /// inside one major interval.
        /// </summary>
        double MajorMarkTime = 0;
        double MarkWidth = 0;

        /// <summary>
        /// Ticks every 100 ms on a thread-pool thread while a drag is held outside the canvas;
        /// OnMouseMoveTimer marshals each tick to the UI thread to auto-scroll.
        /// </summary>
        System.Timers.Timer MouseMoveTimer = new System.Timers.Timer(100);

        public Timeline()
        {
            // Sizes the object area for one row, limits its scroller height so further rows scroll
            // vertically, and loads an empty timeline (FPS and duration 0) so scroll and selection
            // start at zero.
            InitializeComponent();
            cvObjects.MinHeight = VisualObjectHeight;
            svObjects.MinHeight = cvObjects.MinHeight;
            svObjects.MaxHeight = 184 + 5;

            KeepSelection = false;
            MouseMoveTimer.Elapsed += new ElapsedEventHandler(OnMouseMoveTimer);

            SetVideoProps(0, 0, true);
        }

        public bool KeepSelection { get; set; }

        /// <summary>
        /// Set video FPS and duration and fully redraws the timeline (set for all visual objects only)
        /// </summary>
        /// <param name="Duration"></param>
        public void SetVideoProps(int FPS, double Duration, bool Reset = true)
        {
            // Stored first because CalcMarks and CreateVisualObjects read these values.
            VideoFPS = FPS;
            VideoDuration = Duration;

            // Saves the playhead, the selection and the scroll offset so that a non-reset call can
            // reapply them against the new duration.
            double hPos = _Position;
            double hSelStart = _SelectionStart;
            double hSelEnd = _SelectionEnd;
            double hScroll = scroll.Value;

            // Zeroing the position and the scroll before CalcMarks means that RedrawObjectsBack,
            // reached through CreateVisualObjects, draws against a zero offset and not an offset
            // from the old scale.
            _Position = 0;
            scroll.Maximum = 0;
            scroll.Value = 0;

            CalcMarks();
            CreateVisualObjects();

            if (Reset)
            {
                // With no argument UpdateScroll recomputes the range and redraws around the zeroed
                // playhead; the selection is then collapsed to 0.
                UpdateScroll();
                SetSelectionInternal(0, 0, false);
            }
            else
            {
                // Restores the old pixel offset, which is clamped to the new scroll range, and
                // then redraws everything explicitly because UpdateScroll does not redraw when
                // given a value.
                UpdateScroll(hScroll);
                RedrawTimelineBack();
                RedrawObjectsBack();
                RedrawVisualObjects();

                // Reapplied through the clamping paths, so a playhead or selection that lies
                // beyond a shorter new duration ends up at VideoDuration.
                Position = hPos;
                SetSelection(hSelStart, hSelEnd);
            }
        }

        public double GetScaleFromPixelsPerSecond(double pps)
        {
            // Inverse of the pixels-per-second formula in CalcMarks; for example 76.25 px/s gives
            // (76.25 - 2.5) / 147.5 = 0.5.
            return ((pps - MinPixelsPerSecond)) / (MaxPixelsPerSecond - MinPixelsPerSecond);
        }

        /// <summary>
        /// Derives seconds per pixel from _Scale, then the major mark interval, the minor tick
        /// spacing and PixelsPerSecond. Every redraw depends on these values.
        /// </summary>
        void CalcMarks()
        {
            // Without a video the previous PixelsPerSecond and marks are kept, and the
            // duration-based limit below is never evaluated.
            if (VideoFPS == 0) return;

            // Pixel per one mark should be 4 or bigger for good sight
            // So we need to scale time properly
            double MarkTime = 1 / (MinPixelsPerSecond + (MaxPixelsPerSecond - MinPixelsPerSecond) * _Scale);

            // Not allow more zoom than 0.1 sec / 15 pix
            MarkTime = Math.Min(MarkTime, VideoDuration / MinTimelineWidth);
            // The time covered by MarkCount marks at the default 15 px width. Example: a scale of
            // 0 gives 0.4 s/px, and a 600 s video gives a limit of 600/1200 = 0.5, so 0.4 is kept;
            // 0.4 * 15 * 10 = 60 s.
            double MarkTimeHelper = MarkTime * MarkWidthDefault * MarkCount;

            // Try to round major mark time to useful value
            MajorMarkTime = RoundMarksTime(MarkTimeHelper);
            // Continuing the example: 60 rounds to a major interval of 100 s, so the minor ticks
            // are 100 / 10 / 0.4 = 25 px apart and major marks are 250 px apart at 2.5 px/s.
            MarkWidth = MajorMarkTime / MarkCount / MarkTime;

            PixelsPerSecond = 1 / MarkTime;
        }

        /// <summary>
        /// Reduces the value to one significant digit and then bumps that digit up to 1, 2, 5 or
        /// 10, scaled back to the original magnitude. 60 gives 100, 0.3 gives 0.5, 1.5 gives 2, and
        /// 1.2 gives 1; 0 is returned unchanged.
        /// </summary>
        static double RoundMarksTime(double value)
        {
            if (value == 0) return 0;

            // Max number of digits
            int digits = -(int)Math.Floor(Math.Log10(Math.Abs(value)));

            // digits is minus the decimal exponent. For 60, digits = -1, so 60 is rounded to tens
            // (60) and multiplied by 10^-1, giving 6. For 0.3, digits = 1, so 0.3 is rounded to
            // one decimal and multiplied by 10, giving 3.
            double rd = ((digits >= 0) ?
                Math.Round(value, digits) : // Actually not supported
                Math.Round(value / (Math.Pow(10, -digits))) * (Math.Pow(10, -digits))) * Math.Pow(10, digits);

            // The leading digit is now an integer from 1 to 10: above 5 becomes 10, 3 to 5 becomes
            // 5, and 1 or 2 stays.
            if (rd > 5)
                rd = 10;
            else if (rd > 2)
                rd = 5;

            // Undoes the earlier scaling: 10 / 10^-1 = 100, and 5 / 10^1 = 0.5.
            return rd / Math.Pow(10, digits);
        }

        /// <summary>
        /// Set and bound position
        /// Also change position mark and scroll timeline if necessary
        /// </summary>
        /// <param name="value"></param>
        /// <param name="resetSelection"></param>
        void SetPosition(double value, bool resetSelection, bool checkBounds)
        {
            _Position = value;

            // Clamps the playhead to the video, so -3 becomes 0 and any time past the end becomes
            // VideoDuration.
            _Position = Math.Max(0, Math.Min(VideoDuration, _Position));
            // Unless KeepSelection is set, an empty selection follows the playhead, and a
            // requested reset collapses any selection onto it.
            if (!KeepSelection) {
                if (resetSelection || _SelectionStart == _SelectionEnd)
                {
                    SetSelectionInternal(_Position, _Position, false);
                }
            }
            // Scrolls page-wise only when the playhead has left the view; the playhead mark, the
            // selection and the affected time are repositioned on every call.
            ScrollTimelineEven(_Position, false);
        }

        void SetScale(double value)
        {
            // Keeps a point stable across the zoom: the playhead with its screen offset when it is
            // visible, otherwise the time at the left edge. Nothing is anchored while
            // PixelsPerSecond is still 0.
            double hPos = 0;
            double hOffset = 0;
            if (PixelsPerSecond != 0)
            {
                double screenPosition = _Position * PixelsPerSecond;
                if (screenPosition >= scroll.Value && screenPosition < scroll.Value + scroll.ViewportSize)
                {
                    hPos = _Position;
                    hOffset = screenPosition - scroll.Value;
                }
                else
                {
                    hPos = (scroll.Value / PixelsPerSecond);
                }
            }
            
            // Example: at 10 px/s with scroll 500 and viewport 800, a playhead at 60 s sits at 600
            // px, so hOffset is 100. After zooming to 20 px/s the scroll becomes 1200 - 100 =
            // 1100, and the playhead stays 100 px from the left.
            _Scale = Math.Max(0, Math.Min(1, value));
            CalcMarks();
            UpdateScroll(hPos * PixelsPerSecond - hOffset);
            // UpdateScroll does not redraw when it is given a value, so the full redraw is needed
            // here.
            Redraw();
        }

        string MarkTimeFormat(double time, bool roundCeil = false)
        {
            // The ruler's end label uses whole seconds rounded up, so the last time never reads
            // below the actual duration.
            if (roundCeil)
            {
                time = Math.Ceiling(time);
            }
            else
            {
                // Snaps the fraction to the label step: tenths when the major step is under 0.2 s,
                // multiples of 0.2 under 0.5 s, and multiples of 0.5 otherwise. Example: 65.3 with
                // a step of 0.5 or more gives hFrac 0.3, rounded as 0.06 to 0.1, times 5, which
                // makes 65.5.
                double hFrac = time - Math.Round(time);
                if (MajorMarkTime < 0.2)
                    time = Math.Round(time, 1);
                else if (MajorMarkTime < 0.5)
                    time = Math.Round(time) + Math.Round(hFrac / 2, 1) * 2;
                else
                    time = Math.Round(time) + Math.Round(hFrac / 5, 1) * 5;
            }

            // 65.5 s becomes "01:05.5"; an hour part is prefixed only when it is non-zero, and the
            // tenth digit comes from the milliseconds divided by 100.
            var ts = TimeSpan.FromSeconds(time);
            int hMinutes = ts.Hours;
            int Minutes = ts.Minutes;
            int Seconds = ts.Seconds;
            int Milliseconds = ts.Milliseconds;

            string ss = String.Format("{0:00}:{1:00}", Minutes, Seconds);
            if (hMinutes > 0)
                ss = String.Format("{0:00}:", hMinutes) + ss;

            if (Milliseconds > 0)
                ss += String.Format(".{0}", Milliseconds / 100);

            return ss;
        }

        /// <summary>
        /// Rebuilds the ruler: two bottom border lines, effect bands with FX or PAUSED badges,
        /// major ticks, time labels and clickable marker shapes, all positioned relative to
        /// scroll.Value.
        /// </summary>
        void RedrawTimelineBack()
        {
            cvTimelineBack.Children.Clear();
            cvTimelineMarkers.Children.Clear();

            // The visible ruler stops where the video ends, so at the far right TimelineWidth can
            // be less than the canvas width.
            double TimelineWidth = Math.Min(cvTimeline.ActualWidth, VideoDuration * PixelsPerSecond - scroll.Value);
            double TimelineHeight = cvTimeline.ActualHeight;

            double mws = MajorMarkTime * PixelsPerSecond;
            // Pixel position of the first major mark at or before the left edge. Example: with
            // marks 250 px apart and scroll 600, 600 % 250 = 100, so marks fall at -100, 150, 400
            // and so on.
            double ofs = -(scroll.Value % mws);

            // Colours and the font come from application resources, so these keys must exist there
            // for the ruler to draw with the expected look.
            Brush mBrush = Application.Current.Resources["PlayFxEditorTimelineBorder"] as Brush;
            Brush mmBrush = Application.Current.Resources["PlayFxEditorTimelineMark"] as Brush;
            Brush sBrush = Application.Current.Resources["PlayFxEditorTimelineDigits"] as Brush;
            Brush estBrush = Application.Current.Resources["PlayFxEditorTimelineFXBackground"] as Brush;
            Brush fstBrush = Application.Current.Resources["PlayFxEditorTimelineFXForeground"] as Brush;
            Brush bstBrush = Application.Current.Resources["PlayFxEditorTimelineFXBox"] as Brush;
            Brush epstBrush = Application.Current.Resources["PlayFxEditorTimelineFXPausedBackground"] as Brush;
            Brush fpstBrush = Application.Current.Resources["PlayFxEditorTimelineFXPausedForeground"] as Brush;
            Brush bpstBrush = Application.Current.Resources["PlayFxEditorTimelineFXPausedBox"] as Brush;
            FontFamily fam = Application.Current.Resources["FBXFontFamily"] as FontFamily;
            Typeface ta = new Typeface(fam, FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);

            // Horizontal lines
            // Draw these parts without antialiasing, only for clear design
            Path pathBounds = new Path();
            // Two 1 px lines at the bottom of the ruler span the whole canvas width, even where
            // the video ends earlier.
            StreamGeometry sgBounds = new StreamGeometry();
            pathBounds.Data = sgBounds;
            pathBounds.Stroke = mBrush;
            RenderOptions.SetEdgeMode(pathBounds, EdgeMode.Aliased);
            cvTimelineBack.Children.Add(pathBounds);

            using (StreamGeometryContext ctx = sgBounds.Open())
            {
                ctx.BeginFigure(new Point(0, TimelineHeight - 1), false /* is filled */, false /* is closed */);
                ctx.LineTo(new Point(cvTimeline.ActualWidth, TimelineHeight - 1), true /* is stroked */, false /* is smooth join */);
                ctx.BeginFigure(new Point(0, TimelineHeight), false /* is filled */, false /* is closed */);
                ctx.LineTo(new Point(cvTimeline.ActualWidth, TimelineHeight), true /* is stroked */, false /* is smooth join */);
            }
            sgBounds.Freeze();

            if (visualManager != null)
            {
                // Time window of the view, used to clip each effect band to what is on screen.
                double sts = scroll.Value / PixelsPerSecond;
                double ets = sts + cvTimeline.ActualWidth / PixelsPerSecond;
                Typeface tb = new Typeface(fam, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
                FormattedText ft = new FormattedText(Properties.Resources.FX, System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, tb, 9, fstBrush);
                FormattedText ftp = new FormattedText(Properties.Resources.PAUSED_U, System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, tb, 9, fpstBrush);
                // The badge text geometry is built once per redraw and shared by every effect that
                // shows it.
                Geometry g = ft.BuildGeometry(new Point(1, -1));
                Geometry gp = ftp.BuildGeometry(new Point(1, -1));
                foreach (VisualEffect ve in visualManager.Effects)
                {
                    // if VE intersects with current viewport area
                    if (Math.Max(sts, ve.Start) < Math.Min(ets, ve.End))
                    {
                        Brush bb = estBrush;
                        Brush pb = bstBrush;
                        Geometry gc = g;
                        var wc = ft.Width + 3;
                        var hc = ft.Height - 1;
                        // Only pause effects that carry an object id get the paused brushes and
                        // the PAUSED badge; all other effects use the FX style.
                        if (ve.ObjectId != -1 && ve.Type == FBXPlayerCore.TMP4VideoFrameEffectCore.PAUSE)
                        {
                            bb = epstBrush;
                            pb = bpstBrush;
                            gc = gp;
                            wc = ftp.Width + 3;
                            hc = ftp.Height - 1;
                        }
                        // The band is clipped to the view; the badge below is placed at the real
                        // effect start instead.
                        var x1 = Math.Max(sts, ve.Start) * PixelsPerSecond - scroll.Value;
                        var x2 = Math.Min(ets, ve.End) * PixelsPerSecond - scroll.Value;
                        Rectangle rb = new Rectangle
                        {
                            Fill = bb
                        };
                        rb.SetValue(Canvas.LeftProperty, x1);
                        rb.Width = x2 - x1;
                        rb.Height = TimelineHeight - 2;
                        cvTimelineBack.Children.Add(rb);

                        // The badge is drawn unless it lies fully off the left edge, so it can
                        // show partly cut off when the effect started earlier.
                        x1 = ve.Start * PixelsPerSecond - scroll.Value;
                        if (x1 + wc > 0)
                        {
                            rb = new Rectangle
                            {
                                Fill = pb
                            };
                            rb.SetValue(Canvas.LeftProperty, x1);
                            rb.Width = wc;
                            rb.Height = hc;
                            cvTimelineBack.Children.Add(rb);

                            pathBounds = new Path();
                            pathBounds.SetValue(Canvas.LeftProperty, x1);
                            pathBounds.Data = gc;
                            pathBounds.Fill = fstBrush;
                            cvTimelineBack.Children.Add(pathBounds);
                        }
                    }
                }
            }

            // vertical lines
            if (VideoFPS != 0)
            {
                // Major ticks only; they are drawn 2 px thick without antialiasing along the
                // bottom of the ruler.
                pathBounds = new Path();
                sgBounds = new StreamGeometry();
                pathBounds.Data = sgBounds;
                pathBounds.Stroke = mmBrush;
                pathBounds.StrokeThickness = 2;
                RenderOptions.SetEdgeMode(pathBounds, EdgeMode.Aliased);
                cvTimelineBack.Children.Add(pathBounds);

                using (StreamGeometryContext ctx = sgBounds.Open())
                {
                    double y1 = TimelineHeight - 1;
                    double Time = ofs;
                    // Positions left of the canvas are skipped, and ticks stop where the video or
                    // the canvas ends.
                    while (Time < TimelineWidth)
                    {
                        if (Time >= 0)
                        {
                            ctx.BeginFigure(new Point(Time, y1), false /* is filled */, false /* is closed */);
                            ctx.LineTo(new Point(Time, y1 - MajorMarkHeight), true /* is stroked */, false /* is smooth join */);
                        }
                        Time += mws;
                    }
                    // When scrolled to the end, an extra tick marks the exact end of the video,
                    // which is usually not on a major step.
                    if (scroll.Value >= scroll.Maximum)
                    {
                        var Time2 = VideoDuration * PixelsPerSecond - scroll.Value;
                        ctx.BeginFigure(new Point(Time2, y1), false /* is filled */, false /* is closed */);
                        ctx.LineTo(new Point(Time2, y1 - MajorMarkHeight), true /* is stroked */, false /* is smooth join */);
                    }
                }
                sgBounds.Freeze();
            }

            // timestamps
            if (VideoFPS != 0)
            {
                pathBounds = new Path();
                GeometryGroup ggTimeMarks = new GeometryGroup();
                pathBounds.Data = ggTimeMarks;
                pathBounds.Fill = sBrush;
                cvTimelineBack.Children.Add(pathBounds);

                // Screen x of the video end. When it is inside the canvas, addBold is true and
                // TimelineWidth equals this value.
                double hEndOfVO = VideoDuration * PixelsPerSecond - scroll.Value;
                bool addBold = hEndOfVO <= TimelineWidth;

                // Width of the formatted duration label; ordinary labels that would come within
                // that width plus 10 px of the end label are skipped.
                FormattedText ftWidth = new FormattedText(MarkTimeFormat(VideoDuration, false),
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, ta, 12, Brushes.White);

                double Time = ofs;
                while (Time <= TimelineWidth)
                {
                    // Converts the label's screen x back to seconds. Labels that start left of the
                    // edge are still formatted and can extend past the left side.
                    double ptime = (Time + scroll.Value) / PixelsPerSecond;
                    // Only the final label at the exact video end is rounded up to whole seconds.
                    FormattedText ft = new FormattedText(MarkTimeFormat(ptime, addBold && Time == TimelineWidth),
                        System.Globalization.CultureInfo.CurrentCulture,
                        FlowDirection.LeftToRight, ta, 12, Brushes.White);

                    // Labels are centred on their tick; the one at x 0 is left-aligned, and the
                    // end label is right-aligned so it ends at the video end.
                    double tx = Time - ft.Width / 2;

                    if (Time == 0)
                        tx = Time;

                    if (Time == TimelineWidth && addBold)
                        tx = Time - ft.Width;

                    // Example: with the end at 700 px and an end label 40 px wide, a label ending
                    // after 650 px is skipped, while the end label is always drawn.
                    if (!addBold || Time == TimelineWidth || tx + ft.Width < hEndOfVO - ftWidth.Width - 10)
                    {
                        Geometry g = ft.BuildGeometry(new Point(tx, (TimelineHeight - ft.Height) / 2));
                        ggTimeMarks.Children.Add(g);
                    }

                    // When the end is visible the step is clamped to TimelineWidth, so the loop
                    // lands exactly on the end for the bold label and then leaves the loop.
                    if (addBold && Time < TimelineWidth)
                        Time = Math.Min(Time + mws, TimelineWidth);
                    else
                        Time += mws;
                }
            }

            // Markers

            if (videoEditor != null)
            {
                // Markers are rebuilt on every ruler redraw, together with their mouse handlers.
                var markers = videoEditor.GetMarkers();

                if (markers != null)
                {
                    // Time window starting 4 px before the left edge and ending at the right edge
                    // of the view; markers outside it get no shape.
                    var x1 = (scroll.Value - 4) / PixelsPerSecond;
                    var x2 = x1 + ((cvTimeline.ActualWidth + 4) / PixelsPerSecond);

                    foreach (VOMarker marker in markers)
                    {
                        if (marker.Time > x1 && marker.Time < x2)
                        {
                            Path mp = new Path();
                            mp.Style = Application.Current.Resources["PlayFxMarkerPath"] as Style;
                            mp.Width = 13;
                            // Centres the 13 px marker shape on its time.
                            var x = marker.Time * PixelsPerSecond - scroll.Value - mp.Width / 2;
                            cvTimelineMarkers.Children.Add(mp);
                            mp.SetValue(Canvas.LeftProperty, x);
                            mp.Margin = new System.Windows.Thickness(0, 1, 0, 0);
                            mp.Cursor = Cursors.Hand;
                            // The handlers read the marker back from Tag to seek to it or to raise
                            // the popup.
                            mp.Tag = marker;
                            mp.MouseLeftButtonDown += MarkerPath_MouseLeftButtonDown;
                            mp.MouseLeftButtonUp += MarkerPath_MouseLeftButtonUp;
                            mp.MouseRightButtonUp += MarkerPath_MouseRightButtonUp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a hidden bar at row height with the drag handlers and the action handler
        /// attached; RedrawVisualObjects later makes it visible and places it.
        /// </summary>
        VOBaseTimeline CreateVisualObject()
        {
            VOBaseTimeline vo = new VOBaseTimeline
            {
                Style = Application.Current.Resources["PlayFxVOBaseTimeline"] as Style,
                Margin = new Thickness(VisualObjectMargin, VisualObjectMargin, VisualObjectMargin, VisualObjectMargin),
                Height = VisualObjectHeight,
                Visibility = Visibility.Collapsed
            };
            vo.MouseLeftButtonDown += new MouseButtonEventHandler(VisualObject_MouseLeftButtonDown);
            vo.MouseLeftButtonUp += new MouseButtonEventHandler(VisualObject_MouseLeftButtonUp);
            vo.MouseMove += new MouseEventHandler(VisualObject_MouseMove);
            // The editable state is taken at creation time; UpdateState refreshes it for existing
            // bars.
            vo.IsEditable = IsEditable;
            vo.Action += vObject_Action;

            return vo;
        }

        /// <summary>
        /// Replaces all bars: the visual objects first, then the sound objects, each group in
        /// start-time order, which also sets their initial stacking order.
        /// </summary>
        public void CreateVisualObjects()
        {
            cvVisualObjects.Children.Clear();

            // Without managers the area shrinks to a single empty row.
            if (visualManager == null)
            {
                cvObjects.Height = cvObjects.MinHeight;
                svObjects.Height = svObjects.MinHeight;

                return;
            }

            foreach (Visual.VisualObject obj in visualManager.ObjectsVisibleAtTimeline.OrderBy(x => x.Position))
            {
                VOBaseTimeline vo = CreateVisualObject();
                vo.VisualObject = obj;
                // Text boxes and stickers get distinct icons; other visual types keep the default
                // icon.
                if (obj.voBase is VOTextBox)
                    vo.IconKind = VOBaseTimelineIconKind.Text;
                else if (obj.voBase is VOSticker)
                    vo.IconKind = VOBaseTimelineIconKind.Skull;

                cvVisualObjects.Children.Add(vo);
            }

            foreach (SoundObject obj in soundManager.ObjectsVisibleAtTimeline.OrderBy(x => x.Position))
            {
                VOBaseTimeline vo = CreateVisualObject();
                vo.SoundObject = obj;

                cvVisualObjects.Children.Add(vo);
            }

            // Rows are laid out before the content is filled in; UpdateObjectsLevel also redraws
            // the row background.
            UpdateObjectsLevel();
            UpdateObjectsContent();

        }

        /// <summary>
        /// Drag state for one bar. lockedVisualObjectX is the grab offset from the edge being
        /// dragged, and lockedVisualPosition and lockedVisualDuration hold the pending values until
        /// the button is released.
        /// </summary>
        VOBaseTimeline lockedVisualObject = null;
        bool lockedVisualObjectMoved = false;
        double lockedVisualObjectX;
        double lockedVisualPosition;
        double lockedVisualDuration;
        VisualDragMode lockedVisualObjectMode = VisualDragMode.Normal;
        /// <summary>
        /// Snap distance in pixels for aligning a dragged edge to other bars or to a sound's source
        /// length.
        /// </summary>
        const double stackedArea = 2;

        /// <summary>
        /// Starts a move or a resize of a bar: it picks the mode from where the bar was grabbed,
        /// raises the bar to the top, opens it for editing and captures the mouse.
        /// </summary>
        private void VisualObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears a lock left over from a drag whose mouse capture was lost, so that a new drag
            // can begin.
            if (lockedVisualObject != null && !lockedVisualObject.IsMouseCaptured)
                lockedVisualObject = null;
            if (videoEditor.isPlaying) {
                videoEditor.VideoPlayer.Stop();
            }

            if (((VOBaseTimeline)sender).IsEditable)
            {
                if (lockedVisualObject == null)
                {
                    lockedVisualObject = (VOBaseTimeline)sender;
                    lastX = e.GetPosition(cvTimeline).X;

                    lockedVisualPosition = lockedVisualObject.Position;
                    lockedVisualDuration = lockedVisualObject.Duration;

                    // Offset of the pointer from the bar's left edge. Example: at 10 px/s with
                    // scroll 100, a bar at 20 s starts at 200 px, so a click at x 103 gives 3,
                    // which is inside the 6 px zone and selects ResizeLeft.
                    lockedVisualObjectX = lastX + scroll.Value - lockedVisualPosition * PixelsPerSecond;
                    lockedVisualObjectMode = VisualDragMode.Normal;

                    // The pixel position of the bar's right end, used to measure the pointer's
                    // distance from it.
                    double w2 = (lockedVisualPosition + lockedVisualDuration) * PixelsPerSecond;

                    // The left zone is tested first, so on a bar narrower than 12 px a press near
                    // both edges resizes from the left.
                    if (lockedVisualObjectX <= VisualObjectResizeWidth)
                    {
                        lockedVisualObjectMode = VisualDragMode.ResizeLeft;
                        Mouse.OverrideCursor = Cursors.SizeWE;
                    }
                    else if (w2 - lastX - scroll.Value <= VisualObjectResizeWidth)
                    {
                        lockedVisualObjectMode = VisualDragMode.ResizeRight;
                        // For a right resize the offset is measured from the right edge (zero or
                        // negative), so the drag computes the new end from it.
                        lockedVisualObjectX = lastX + scroll.Value - w2;
                        Mouse.OverrideCursor = Cursors.SizeWE;
                    }

                    // Removing and re-adding the bar puts it last among the canvas children, so it
                    // draws above overlapping bars while it is dragged.
                    cvVisualObjects.Children.Remove(lockedVisualObject);
                    cvVisualObjects.Children.Add(lockedVisualObject);

                    // A visual object is opened in the editor and locked while dragging; for a
                    // sound object the current visual edit is saved first and then the sound bar
                    // is highlighted.
                    if (lockedVisualObject.VisualObject != null && 
                        videoEditor.EditVisualObject(lockedVisualObject.VisualObject, false, false))
                    {
                        videoEditor.EditObjectLocked = true;
                    }
                    else if (lockedVisualObject.SoundObject != null)
                    {
                        videoEditor.SaveVisualObject(true);
                        SetSelectedSoundObject(lockedVisualObject.SoundObject);
                    }

                    if (lockedVisualObject != null)
                    {
                        lockedVisualObject.CaptureMouse();
                    }

                    lockedVisualObjectMoved = false;

                    // Marks the press as handled so the ruler's own click handling does not act on
                    // it.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Ends a bar drag: it clears the lock and the auto-scroll, hands the pending values to the
        /// editor only if the pointer moved, then seeks the playhead and refreshes the edit
        /// controls.
        /// </summary>
        private void VisualObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lockedVisualObject != null)
            {
                // Kept because the lock field is cleared before the commit and seek below, which
                // still need the bar.
                var releasedObject = lockedVisualObject;
                lockedVisualObject.ReleaseMouseCapture();
                lockedVisualObject = null;
                MouseMoveTimer.Stop();
                Mouse.OverrideCursor = null;
                videoEditor.EditObjectLocked = false;

                if (lockedVisualObjectMoved)
                {
                    if (releasedObject.VisualObject != null)
                    {
                        videoEditor.UpdateVisualObject(releasedObject.VisualObject, lockedVisualPosition, lockedVisualDuration);
                    }
                    else if (releasedObject.SoundObject != null)
                    {
                        videoEditor.UpdateSoundObject(releasedObject.SoundObject, lockedVisualPosition, lockedVisualDuration);
                    }
                }

                if (lockedVisualObjectMode == VisualDragMode.ResizeRight)
                {
                    // After a right resize the playhead lands 1 ms before the new end rather than
                    // on it; otherwise it goes to the bar's start.
                    ScrollAndPosition(releasedObject.Position + releasedObject.Duration - 0.001);
                }
                else
                {
                    ScrollAndPosition(releasedObject.Position);
                }

                videoEditor.UpdateEditControlSettings();

            }
        }

        void VisualObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (lockedVisualObject != null && lockedVisualObject.IsMouseCaptured)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    lockedVisualObjectMoved = true;
                    double x = e.GetPosition(cvTimeline).X;

                    // When the pointer leaves the canvas the timer takes over and scrolls the
                    // view; back inside, the bar follows the pointer directly.
                    if (x < 0 || x >= cvTimeline.ActualWidth)
                    {
                        MouseMoveTimer.Start();
                        return;
                    }

                    MouseMoveTimer.Stop();
                    UpdateLockedVisualObject();

                    lastX = x;
                }
            }
        }


        /// <summary>
        /// Snaps a time to the start or end of any other bar within 2 px, checking each bar's start
        /// before its end; the first match in canvas order wins, and the time is returned unchanged
        /// when nothing is close.
        /// </summary>
        private double GetStackedObjectTime(double time)
        {
            foreach (var x in cvVisualObjects.Children)
            {
                VOBaseTimeline cc = x as VOBaseTimeline;
                if (cc != lockedVisualObject)
                {
                    double v1 = 0;
                    double v2 = 0;
                    if (cc.VisualObject != null)
                    {
                        v1 = cc.VisualObject.Position;
                        v2 = cc.VisualObject.Duration;
                    } else if (cc.SoundObject != null)
                    {
                        v1 = cc.SoundObject.Position;
                        v2 = cc.SoundObject.Duration;
                    }
                    // Example at 10 px/s: a time of 40.0 next to a bar ending at 40.15 differs by
                    // 1.5 px, which is within 2 px, so 40.15 is returned.
                    if (Math.Abs(v1 - time) * PixelsPerSecond <= stackedArea)
                        return v1;
                    if (Math.Abs(v1 + v2 - time) * PixelsPerSecond <= stackedArea)
                        return v1 + v2;
                }
            }
            return time;
        }

        /// <summary>
        /// Returns the sound's source duration when the time is within 2 px of it, so a sound bar
        /// snaps to exactly one play-through.
        /// </summary>
        private double GetSoundAlignToDuration(double sourceDuration, double time)
        {
            if (Math.Abs(sourceDuration - time) * PixelsPerSecond <= stackedArea)
                return sourceDuration;
            return time;
        }

        /// <summary>
        /// Recomputes the pending position and duration of the dragged bar from the current pointer
        /// position, moves the playhead to the edge being dragged, and redraws only that bar.
        /// </summary>
        void UpdateLockedVisualObject()
        {
            // Pointer position in content pixels minus the grab offset: this is the new left edge
            // for a move or left resize, and the new right edge for a right resize.
            double xl = Mouse.GetPosition(cvTimeline).X + scroll.Value - lockedVisualObjectX;

            switch (lockedVisualObjectMode)
            {
                case VisualDragMode.Normal:
                    // A move keeps the duration, snaps the start to neighbouring bars and keeps
                    // the whole bar inside 0..VideoDuration.
                    lockedVisualPosition = GetStackedObjectTime(Math.Max(0, xl / PixelsPerSecond));
                    lockedVisualPosition = Math.Min(VideoDuration - lockedVisualDuration, lockedVisualPosition);
                    break;
                case VisualDragMode.ResizeLeft:
                    {
                        // A left resize keeps the end fixed and limits the start so that at least
                        // VisualObjectMinWidth pixels remain; the duration is then derived from
                        // the fixed end.
                        var endTime = lockedVisualPosition + lockedVisualDuration;
                        lockedVisualPosition = GetStackedObjectTime(Math.Max(0, xl / PixelsPerSecond));
                        lockedVisualPosition = Math.Max(0,
                            Math.Min(endTime - VisualObjectMinWidth / PixelsPerSecond,
                            lockedVisualPosition));
                        lockedVisualDuration = endTime - lockedVisualPosition;

                        if (lockedVisualObject.SoundObject != null)
                        {
                            // Add LoopedDuration
                            lockedVisualPosition = Math.Max(0, endTime -
                                GetSoundAlignToDuration(lockedVisualObject.SoundObject.soundBase.SourceDuration, lockedVisualDuration));
                            lockedVisualDuration = endTime - lockedVisualPosition;
                        }
                        break;
                    }
                case VisualDragMode.ResizeRight:
                    // A right resize snaps the end to neighbouring bars, then limits the duration
                    // to between the minimum pixel width and the video end. Example at 10 px/s:
                    // the minimum is 1 s.
                    lockedVisualDuration = GetStackedObjectTime(Math.Max(0, xl / PixelsPerSecond)) - lockedVisualPosition;
                    lockedVisualDuration = Math.Min(VideoDuration - lockedVisualPosition,
                        Math.Max(VisualObjectMinWidth / PixelsPerSecond,
                        lockedVisualDuration)); 
                    if (lockedVisualObject.SoundObject != null)
                    {
                        // Add LoopedDuration
                        lockedVisualDuration =
                            GetSoundAlignToDuration(lockedVisualObject.SoundObject.soundBase.SourceDuration, lockedVisualDuration);
                    }
                    break;
            }

            // The playhead follows the edge being dragged; the dragged bar is skipped in the
            // redraw so the scroll does not reset it to its stored position.
            if (lockedVisualObjectMode == VisualDragMode.ResizeRight)
            {
                ScrollAndPosition(lockedVisualPosition + lockedVisualDuration, false, lockedVisualObject.Object);
            }
            else
            {
                ScrollAndPosition(lockedVisualPosition, false, lockedVisualObject.Object);
            }

            // Drawn with the pending values, because the object itself keeps its old values until
            // the button is released.
            DrawVisualObject(lockedVisualObject, lockedVisualPosition, lockedVisualDuration);
        }

        /// <summary>
        /// Highlights the bar of the given object and scrolls it into view, unhighlights all other
        /// bars, and highlights the row number of its row; null clears everything.
        /// </summary>
        public void SetSelectedVisualObject(VisualObject obj)
        {
            int l = -1;
            foreach (var x in cvVisualObjects.Children)
            {
                VOBaseTimeline cc = x as VOBaseTimeline;
                cc.IsSelected = (cc.VisualObject != null) && (cc.VisualObject == obj);
                if (cc.IsSelected)
                {
                    cc.BringIntoView();
                    l = GetObjectLevel(cc.VisualObject);
                }
            }
            SetSelectedLevel(l);
        }

        public void SetSelectedSoundObject(SoundObject obj)
        {
            int l = -1;
            foreach (var x in cvVisualObjects.Children)
            {
                VOBaseTimeline cc = x as VOBaseTimeline;
                cc.IsSelected = (cc.SoundObject != null) && (cc.SoundObject == obj);
                if (cc.IsSelected)
                {
                    cc.BringIntoView();
                    l = GetObjectLevel(cc.SoundObject);
                }
            }
            SetSelectedLevel(l);
        }

        /// <summary>
        /// Visual object rows come first; sound rows are placed after all visual rows, offset by
        /// the visual manager's row count.
        /// </summary>
        private int GetObjectLevel(Object obj)
        {
            if (obj is VisualObject)
            {
                return (obj as VisualObject).TimelineLevel;
            }
            else
            {
                return visualManager.TimelineLevels + (obj as SoundObject).TimelineLevel;
            }

        }

        /// <summary>
        /// Colours the row number that matches the level; -1 matches no row, so every row number
        /// gets the normal colour.
        /// </summary>
        private void SetSelectedLevel(int level)
        {
            Brush tBrushN = Application.Current.Resources["PlayFxEditorTimelineDigits"] as Brush;
            Brush tBrushS = Application.Current.Resources["PlayFxEditorTimelineDigitsSelected"] as Brush;
            for (int i = 0; i < pnlObjectLevels.Children.Count; i++)
            {
                TextBlock tb = (pnlObjectLevels.Children[i] as Border).Child as TextBlock;
                tb.Foreground = (i == level) ? tBrushS : tBrushN;
            }

        }
        /// <summary>
        /// Places each bar in its row, sizes the object area to the lowest row, rebuilds the
        /// row-number column, then redraws the row background and restores the highlight of the
        /// selected row.
        /// </summary>
        public void UpdateObjectsLevel()
        {
            double hMax = 0;
            int maxLevel = 0;
            int selLevel = -1;
            foreach (var x in cvVisualObjects.Children)
            {
                VOBaseTimeline ctrl = x as VOBaseTimeline;
                double height = ctrl.Height + ctrl.Margin.Top + ctrl.Margin.Bottom;
                // Each row is 37 px plus a 1 px border, so level 2 starts at 76 px and ends at 113
                // px.
                double top = (height + VisualObjectBorder) * GetObjectLevel(ctrl.Object) + VisualObjectMargin;
                ctrl.SetValue(Canvas.TopProperty, top);
                hMax = Math.Max(hMax, top + height);
                maxLevel = Math.Max(maxLevel, GetObjectLevel(ctrl.Object));
                if (ctrl.IsSelected)
                    selLevel = GetObjectLevel(ctrl.Object);
            }

            cvObjects.Height = Math.Max(cvObjects.MinHeight, hMax);
            // The scroller grows with the rows up to its maximum height; the canvas inside it
            // keeps the full height so the remaining rows scroll.
            svObjects.Height = Math.Min(svObjects.MaxHeight, Math.Max(svObjects.MinHeight, hMax));

            // One number cell per level from 0 to the deepest level in use; every cell except the
            // last gets a bottom border so the cells line up with the bar rows.
            pnlObjectLevels.Children.Clear();
            Brush tBrush = Application.Current.Resources["PlayFxEditorTimelineBorder"] as Brush;
            for (int i = 0; i <= maxLevel; i++)
            {
                Border bt = new Border();
                bt.Height = VisualObjectHeight;
                if (i < maxLevel)
                {
                    bt.Height += VisualObjectBorder;
                    bt.BorderBrush = tBrush;
                    bt.BorderThickness = new Thickness(0, 0, 0, VisualObjectBorder);
                }
                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(1, 0, 0, 0);
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                // The cells show 1-based row numbers.
                tb.Text = (i + MinVisualObjectCount).ToString();
                bt.Child = tb;
                pnlObjectLevels.Children.Add(bt);
            }

            // Must come after the number column is rebuilt, because RedrawObjectsBack takes its
            // separator count from that column.
            RedrawObjectsBack();
            SetSelectedLevel(selLevel);
        }

        /// <summary>
        /// Rebuilds the row background: effect bands clipped to the view and spanning every row,
        /// plus a horizontal separator above each row after the first.
        /// </summary>
        void RedrawObjectsBack()
        {
            cvObjectsBack.Children.Clear();

            if (visualManager != null)
            {
                Brush fxBackgroundBrush = Application.Current.Resources["PlayFxEditorTimelineFXChannelBackground"] as Brush;
                Brush fxPausedBackgroundBrush = Application.Current.Resources["PlayFxEditorTimelineFXPausedChannelBackground"] as Brush;
                double sts = scroll.Value / PixelsPerSecond;
                double ets = sts + cvTimeline.ActualWidth / PixelsPerSecond;
                foreach (VisualEffect ve in visualManager.Effects)
                {
                    // if VE intersects with current viewport area
                    if (Math.Max(sts, ve.Start) < Math.Min(ets, ve.End))
                    {
                        Brush bb = fxBackgroundBrush;
                        if (ve.ObjectId != -1 && ve.Type == FBXPlayerCore.TMP4VideoFrameEffectCore.PAUSE)
                        {
                            bb = fxPausedBackgroundBrush;
                        }

                        var x1 = Math.Max(sts, ve.Start) * PixelsPerSecond - scroll.Value;
                        var x2 = Math.Min(ets, ve.End) * PixelsPerSecond - scroll.Value;
                        Rectangle rb = new Rectangle
                        {
                            Fill = bb
                        };
                        rb.SetValue(Canvas.LeftProperty, x1);
                        rb.Width = x2 - x1;
                        // Bands use the object area's Height, which UpdateObjectsLevel sets before
                        // calling this.
                        rb.Height = cvObjects.Height;
                        cvObjectsBack.Children.Add(rb);
                    }
                }
            }

            Brush tBrush = Application.Current.Resources["PlayFxEditorTimelineBorder"] as Brush;

            Path pathBounds = new Path();
            StreamGeometry sgBounds = new StreamGeometry();
            pathBounds.Data = sgBounds;
            pathBounds.Stroke = tBrush;
            RenderOptions.SetEdgeMode(pathBounds, EdgeMode.Aliased);
            cvObjectsBack.Children.Add(pathBounds);

            // The deepest level is inferred from the number column, so with three rows the
            // separators are drawn at 38 px and 76 px.
            int maxLevel = pnlObjectLevels.Children.Count - 1;
            using (StreamGeometryContext ctx = sgBounds.Open())
            {
                for (int i = MinVisualObjectCount; i <= maxLevel; i++)
                {
                    double ty = (VisualObjectHeight + VisualObjectBorder) * i + VisualObjectMargin;
                    ctx.BeginFigure(new Point(0, ty), false /* is filled */, false /* is closed */);
                    ctx.LineTo(new Point(cvObjects.ActualWidth, ty), true /* is stroked */, false /* is smooth join */);

                }
            }
            sgBounds.Freeze();

        }

        /// <summary>
        /// Hides the bars outside the view and positions the visible ones; the bar passed as
        /// skipObject is left untouched so a drag in progress keeps its pending placement.
        /// </summary>
        void RedrawVisualObjects(object skipObject = null)
        {
            double sts = scroll.Value / PixelsPerSecond;
            double ets = sts + cvTimeline.ActualWidth / PixelsPerSecond;
            foreach (var x in cvVisualObjects.Children)
            {
                VOBaseTimeline ctrl = x as VOBaseTimeline;
                if ((ctrl.VisualObject == null || ctrl.VisualObject != skipObject) &&
                    (ctrl.SoundObject == null || ctrl.SoundObject != skipObject))
                {
                    // A bar is hidden when it starts at or after the right edge of the view or
                    // ends at or before the left edge.
                    if (ctrl.Position >= ets || ctrl.Position + ctrl.Duration <= sts)
                    {
                        ctrl.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        DrawVisualObject(ctrl);
                        ctrl.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Places a bar from its stored values or from the pending overrides; bars shorter than 10
        /// px are widened to 10 px, and the width never drops below 1 px.
        /// </summary>
        void DrawVisualObject(VOBaseTimeline ctrl, double? position = null, double? duration = null)
        {
            double x1 = position ?? ctrl.Position;
            double d = duration ?? ctrl.Duration;

            double x2 = x1 * PixelsPerSecond - scroll.Value;
            ctrl.SetValue(Canvas.LeftProperty, x2);

            // Example at 10 px/s with scroll 100: a bar at 20 s lasting 0.5 s gets left 100 and
            // width 10, because 5 px is raised to the minimum.
            double width = (x1 * PixelsPerSecond + Math.Max(VisualObjectMinWidth, d * PixelsPerSecond) - scroll.Value);
            ctrl.Width = Math.Max(width - x2, 1);
        }

        private void UpdateObjectsContent()
        {
            foreach (var x in cvVisualObjects.Children)
            {
                UpdateObjectContent(x as VOBaseTimeline);
            }
        }

        /// <summary>
        /// Refreshes the header of a single visual object's bar; an object without a bar is
        /// ignored.
        /// </summary>
        public void UpdateVisualObjectContent(VisualObject obj)
        {
            var ctrl = cvVisualObjects.Children.Cast<VOBaseTimeline>().FirstOrDefault(x => x.VisualObject == obj);
            if (ctrl != null)
            {
                UpdateObjectContent(ctrl);
            }
        }

        /// <summary>
        /// Sets each bar's header: the text box's header text, a sticker's image, or a sound's name
        /// taken from its file name.
        /// </summary>
        void UpdateObjectContent(VOBaseTimeline ctrl)
        {
            if (ctrl.VisualObject != null)
            {
                ctrl.Header = (ctrl.VisualObject.VOType == VOType.VOTextBox) ? (ctrl.VisualObject.voBase as VOTextBox).TimelineHeader : null;
                if (ctrl.VisualObject.VOType == VOType.VOSticker)
                {
                    VOSticker st = ctrl.VisualObject.voBase as VOSticker;
                    ctrl.HeaderImage = st.SourceImage;
                    // Vertical scale that corrects for the sticker's aspect differing from its
                    // image. Example: a 200x100 image shown as a 100x100 sticker gives r = 2 / 1 =
                    // 2.
                    var r = (st.SourceImage.Width / st.SourceImage.Height) / (st.Size.Width / st.Size.Height);
                    ctrl.HeaderImageTransform = new ScaleTransform(1.0, r);
                }
                else
                {
                    ctrl.HeaderImage = null;
                }
            }

            ctrl.IsSoundObject = ctrl.SoundObject != null;
            if (ctrl.SoundObject != null)
            {
                // The file name without its extension. Outside a fixed sounds folder, everything
                // up to the first '-' is dropped, so "012 - Boom" becomes "Boom"; a name without
                // '-' stays whole.
                string s = System.IO.Path.GetFileNameWithoutExtension(ctrl.SoundObject.soundBase.SourcePath);
                if (!ctrl.SoundObject.soundBase.SourcePath.Contains(@"FBXGameRecorder\CustomData\Sounds"))
                {
                    int i = s.IndexOf('-');
                    s = s.Substring(i + 1).Trim();
                }
                ctrl.Header = s;
            }
        }
        /// <summary>
        /// Recomputes the scroll range from the duration and zoom. -1 means no target: the view is
        /// then aligned page-wise on the playhead and fully redrawn; any other value is only
        /// clamped and applied without a redraw.
        /// </summary>
        void UpdateScroll(double newValue = -1)
        {
            // Example: 100 s at 10 px/s on a 600 px canvas gives a maximum of 1000 - 600 + 1 =
            // 401; a video that fits the canvas gives 0.
            scroll.Maximum = Math.Max(0, VideoDuration * PixelsPerSecond - cvTimeline.ActualWidth + 1);
            scroll.ViewportSize = scroll.LargeChange = cvTimeline.ActualWidth;

            if (newValue != -1)
                scroll.Value = Math.Max(Math.Min(newValue, scroll.Maximum), 0);

            if (newValue == -1)
            {
                ScrollTimelineEven(_Position, true);
            }
        }

        /// <summary>
        /// Scrolls in whole-view pages when the time is off screen, and redraws the timeline when
        /// the scroll changed or a redraw is forced; the marks and ranges are refreshed every time.
        /// </summary>
        void ScrollTimelineEven(double time, bool alwaysUpdateTimeline)
        {
            double mos = time * PixelsPerSecond;
            double newScrollValue = scroll.Value;
            if (scroll.Maximum != 0)
            {
                if (mos < scroll.Value || mos > scroll.Value + scroll.ViewportSize)
                {
                    // Example: with an 800 px view and a time at 1900 px, the view jumps to
                    // floor(1900 / 800) * 800 = 1600; the scrollbar caps this at its maximum.
                    newScrollValue = Math.Floor(mos / scroll.ViewportSize) * scroll.ViewportSize;
                }
            }
            if ((scroll.Value != newScrollValue) || alwaysUpdateTimeline)
            {
                scroll.Value = newScrollValue;

                RedrawTimelineBack();
                RedrawObjectsBack();
                RedrawVisualObjects();
            }

            // Must be here because redraw when scroll value is changed
            // setting position mark do not redraw the timeline
            SetPosMark();
            RedrawSelection();
            RedrawAffectedTime();
        }

        /// <summary>
        /// Scrolls by the least amount that brings the time into view, or puts it exactly at the
        /// left edge when exact is set; with a zero scroll range nothing moves.
        /// </summary>
        void ScrollTimeline(double time, bool exact = false, object skipObject = null)
        {
            double mos = time * PixelsPerSecond;
            double newScrollValue = scroll.Value;
            if (scroll.Maximum != 0)
            {
                if (exact)
                {
                    newScrollValue = mos;
                }
                else
                {
                    if (mos < scroll.Value)
                    {
                        newScrollValue = mos;
                    }
                    else if (mos > scroll.Value + scroll.ViewportSize)
                    {
                        // Puts a time that lies past the right edge exactly at the right edge of
                        // the view.
                        newScrollValue = mos - scroll.ViewportSize;
                    }
                }
            }
            if (scroll.Value != newScrollValue)
            {
                scroll.Value = newScrollValue;

                RedrawTimelineBack();
                RedrawObjectsBack();
                RedrawVisualObjects(skipObject);

            }

            // Must be here because redraw when scroll value is changed
            // setting position mark do not redraw the timeline
            SetPosMark();
            RedrawSelection();
            RedrawAffectedTime();
        }

        /// <summary>
        /// Full redraw at the current scroll and zoom, without recalculating the marks or the
        /// scroll range.
        /// </summary>
        public void Redraw()
        {
            RedrawTimelineBack();
            RedrawObjectsBack();
            RedrawVisualObjects();
            // we need to force the position thumb mark to redraw
            SetPosMark();
            RedrawSelection();
            RedrawAffectedTime();
        }

        /// <summary>
        /// Dragging the scrollbar only changes its Value, so everything is redrawn at the new
        /// offset.
        /// </summary>
        private void scroll_Scroll(object sender, ScrollEventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Moves position mark to its exact place
        /// </summary>
        void SetPosMark()
        {
            // The thumb and the line share the playhead's screen x, which is negative or past the
            // width while the playhead is off screen.
            double MarkPos = _Position * PixelsPerSecond;
            thumbPosMark.SetValue(Canvas.LeftProperty, MarkPos - scroll.Value);
            pathPosMarkLine.SetValue(Canvas.LeftProperty, MarkPos - scroll.Value);

        }

        /// <summary>
        /// Moves the playhead by a pixel distance. Example at 10 px/s: dragging 25 px moves it 2.5
        /// s, clamped to the video, and any selection is collapsed onto it.
        /// </summary>
        void ChangePosition(double delta)
        {
            double NewPos = Math.Max(0, Math.Min(VideoDuration, _Position + delta / PixelsPerSecond));
            ScrollAndPosition(NewPos, true);
        }

        /// <summary>
        /// Collapses the selection onto the playhead through the public path.
        /// </summary>
        public void ClearSelection()
        {
            SetSelection(Position, Position);
        }

        public void SetSelection(double start, double end)
        {
            SetSelectionInternal(start, end, true);
        }

        /// <summary>
        /// Normalises the range so start &lt;= end and clamps it to the video, hides the edge hints
        /// of any edge that moved or when the range is empty, shows or hides the overlay, and
        /// raises SelectionChanged.
        /// </summary>
        void SetSelectionInternal(double start, double end, bool checkBounds)
        {
            if (start > end)
            {
                double h = start;
                start = end;
                end = h;
            }

            start = Math.Max(Math.Min(start, VideoDuration), 0);
            end = Math.Max(Math.Min(end, VideoDuration), 0);

            // An edge hint stays visible only when its edge did not move and the range is not
            // empty.
            if (_SelectionStart != start || start == end)
            {
                gridSelectionLeft.Visibility = Visibility.Hidden;
            }
            if (_SelectionEnd != end || start == end)
            {
                gridSelectionRight.Visibility = Visibility.Hidden;
            }

            _SelectionStart = start;
            _SelectionEnd = end;

            bool hasRange = !(_SelectionStart == _SelectionEnd);
            // SelectionChanged fires on every call that leaves a non-empty range, even an
            // unchanged one, and once when a range collapses; repeated empty calls stay silent.
            if (hasRange || hasRange != hasSelection)
            {
                Visibility vs = hasRange ? Visibility.Visible : Visibility.Hidden;
                cvSelection.Visibility = vs;
                voSelection.Visibility = vs;
                RedrawSelection();
                RaiseTimelineTimeEvent(_Position, TimelineTimeKind.SelectionChanged);
            }

            hasSelection = hasRange;

            // Loop playback is reset on every call, whether or not the range changed.
            if (videoEditor != null && videoEditor.videoPlayer != null)
            {
                videoEditor.videoPlayer.ResetLoopPlayback();
            }

        }

        /// <summary>
        /// Positions the selection band and overlay, and the edge hints offset around each edge;
        /// nothing is moved while the range is empty.
        /// </summary>
        void RedrawSelection()
        {
            if (_SelectionStart == _SelectionEnd)
                return;

            double l = _SelectionStart * PixelsPerSecond - scroll.Value;
            double r = _SelectionEnd * PixelsPerSecond - scroll.Value;

            pathSelection.Width = r - l;
            pathSelection.SetValue(Canvas.LeftProperty, l);

            voSelection.Width = r - l;
            voSelection.SetValue(Canvas.LeftProperty, l);

            gridSelectionLeft.SetValue(Canvas.LeftProperty, l - gridSelectionLeft.Width / 2 + 4);
            gridSelectionRight.SetValue(Canvas.LeftProperty, r - gridSelectionRight.Width / 2 - 2);
        }

        /// <summary>
        /// Shows or hides both edge hints together, regardless of the current range.
        /// </summary>
        public void ShowSelectionHints(bool show)
        {
            gridSelectionLeft.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            gridSelectionRight.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Normalises and clamps the range like the selection, shows the affected-time canvases
        /// only while it is non-empty, and raises no event.
        /// </summary>
        public void SetAffectedTime(double start, double end)
        {
            if (start > end)
            {
                double h = start;
                start = end;
                end = h;
            }

            _AffectedTimeStart = Math.Max(Math.Min(start, VideoDuration), 0);
            _AffectedTimeEnd = Math.Max(Math.Min(end, VideoDuration), 0);

            Visibility affectedTimeVisibility = (_AffectedTimeStart != _AffectedTimeEnd) ? Visibility.Visible : Visibility.Hidden;
            cvAffectedTime.Visibility = affectedTimeVisibility;
            cvAffectedTimeTop.Visibility = affectedTimeVisibility;
            RedrawAffectedTime();
        }

        /// <summary>
        /// Keeps the affected-time bands aligned with the current scroll and zoom; skipped while
        /// the range is empty.
        /// </summary>
        void RedrawAffectedTime()
        {
            if (_AffectedTimeStart == _AffectedTimeEnd)
                return;

            double l = _AffectedTimeStart * PixelsPerSecond - scroll.Value;
            double r = _AffectedTimeEnd * PixelsPerSecond - scroll.Value;

            pathAffectedTime.Width = r - l;
            pathAffectedTime.SetValue(Canvas.LeftProperty, l);

            pathAffectedTimeTop.Width = r - l;
            pathAffectedTimeTop.SetValue(Canvas.LeftProperty, l);
        }

        void UpdateSelectionBounds()
        {
            // -1 = back, 0 = wholeTime, 1 = forward
            // pos on start  -1
            // pos on end    1
            //            or 0

            int ui = 0;
            if (_Position == _SelectionStart)
                ui = -1;
            else if (_Position == _SelectionEnd)
                ui = 1;

            // Re-clamps the stored range, which raises SelectionChanged when it is non-empty, then
            // puts the playhead back on the edge it sat on, since that edge may have been clamped.
            SetSelectionInternal(_SelectionStart, _SelectionEnd, true);

            if (ui == -1)
                SetPosition(_SelectionStart, false, true);
            else if (ui == 1)
                SetPosition(_SelectionEnd, false, true);
        }

        /// <summary>
        /// Shared drag state: lastX is the previous pointer x used for relative moves, and
        /// lastShift records whether the current drag extends the selection.
        /// </summary>
        double lastX = 0;
        bool lastShift = false;
        /// <summary>
        /// Set while a marker is pressed so the ruler's press handler ignores the same click.
        /// </summary>
        bool LockMouseEvents = false;

        /// <summary>
        /// Handles a ruler click: a plain click seeks and collapses the selection, and a Shift
        /// click extends the selection. The mouse is captured so moves and release continue here or
        /// on the playhead thumb.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (LockMouseEvents) return;

            // Converts the click to seconds using the scroll offset; for example x 150 with scroll
            // 350 at 10 px/s gives 50 s.
            double newTime = (scroll.Value + e.GetPosition(cvTimeline).X) / PixelsPerSecond;
            lastX = e.GetPosition(cvTimeline).X;
            lastShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            if (lastShift)
            {
                // A Shift click does nothing while selection is disabled (during playback or when
                // the editor turns it off).
                if (!IsSelectionEnabled)
                    return;
                // Outside the range the nearer edge is extended; inside, the closer edge moves.
                // Example: with a range of 10–20, a click at 18 moves the end to 18, and a click
                // at 12 moves the start.
                if (newTime < _SelectionStart)
                {
                    SetSelectionInternal(newTime, _SelectionEnd, false);
                }
                else if (newTime > _SelectionEnd)
                {
                    SetSelectionInternal(_SelectionStart, newTime, false);
                }
                else if (Math.Abs(_SelectionStart - newTime) > Math.Abs(_SelectionEnd - newTime))
                {
                    SetSelectionInternal(_SelectionStart, newTime, false);
                }
                else
                {
                    SetSelectionInternal(newTime, _SelectionEnd, false);
                }
            }

            // A plain click resets the selection onto the new playhead; after a Shift click the
            // playhead moves to the clicked time but the range is kept.
            SetPosition(newTime, !lastShift, false);

            RaiseTimelineTimeEvent(_Position, TimelineTimeKind.PosChanged);

            if (!lastShift)
            {
                // Allow user to drag mark, not click
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                                            new Action(() =>
                {
                    // Posted at Input priority so it runs after this handler returns. Re-raising
                    // the press on the thumb lets the thumb start its own drag, so a plain click
                    // can continue straight into a playhead drag.
                    thumbPosMark.RaiseEvent(e);
                })
                    );
            }

            cvTimeline.CaptureMouse();
        }

        /// <summary>
        /// On release a Shift drag normalises the range and puts the playhead back on its edge,
        /// while a plain drag re-clamps the playhead; either way PosChanged is raised again.
        /// </summary>
        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (cvTimeline.IsMouseCaptured)
            {
                MouseMoveTimer.Stop();
                cvTimeline.ReleaseMouseCapture();

                if (lastShift)
                {
                    UpdateSelectionBounds();
                }
                else
                {
                    SetPosition(_Position, false, true);
                }

                RaiseTimelineTimeEvent(_Position, TimelineTimeKind.PosChanged);
            }
        }


        /// <summary>
        /// While captured with the left button down, turns each move into a relative change of the
        /// playhead or of the selection edge; outside the canvas the timer scrolls instead.
        /// </summary>
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (cvTimeline.IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                double x = e.GetPosition(cvTimeline).X;
                if (x < 0 || x >= cvTimeline.ActualWidth)
                {
                    MouseMoveTimer.Start();
                    return;
                }

                MouseMoveTimer.Stop();

                if (lastShift)
                {
                    ChangeSelection(x - lastX);
                }
                else
                {
                    ChangePosition(x - lastX);
                }

                lastX = x;
            }

        }

        /// <summary>
        /// Auto-scroll tick. It stops once the pointer is back inside the canvas; otherwise it
        /// turns the pointer's distance past the edge into a scroll step for whatever drag is
        /// active.
        /// </summary>
        private void OnMouseMoveTimer(object sender, ElapsedEventArgs e)
        {
            // The timer ticks on a thread-pool thread, and the WPF controls read here must be
            // accessed on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                double x = Mouse.GetPosition(cvTimeline).X;
                if (x >= 0 && x < cvTimeline.ActualWidth)
                {
                    MouseMoveTimer.Stop();
                    return;
                }

                // Rechecked because a stop can arrive between the tick and this marshalled call.
                if (MouseMoveTimer.Enabled)
                {
                    // Turns the pointer position into the overshoot past the nearer edge. Example:
                    // with an 800 px canvas, x 830 becomes 30 and x -20 stays -20, so the view
                    // moves 30 or -20 px per 100 ms.
                    if (x > 0) x -= cvTimeline.ActualWidth;

                    double newTime = Math.Max(0, Math.Min(VideoDuration, (scroll.Value + x) / PixelsPerSecond));
                    // A bar drag scrolls exactly to the overshoot time and then recomputes the bar
                    // from the pointer position, so the bar keeps up with the scrolling view.
                    if (lockedVisualObject != null)
                    {
                        ScrollTimeline(newTime, true, lockedVisualObject.Object);
                        UpdateLockedVisualObject();
                        return;
                    }

                    // When the whole selection is being moved the view is scrolled first; when an
                    // edge is being resized the edge follows the pointer and ScrollAndPosition
                    // pulls the view along.
                    if (voSelection.IsMouseCaptured || lastShift)
                    {
                        if (voSelection.IsMouseCaptured && lockedSelectionMode == VisualDragMode.Normal)
                        {
                            ScrollTimeline(newTime, true);
                        }
                        ChangeSelection(x);
                        return;
                    }

                    // A plain playhead drag moves the playhead by the overshoot, which scrolls the
                    // view with it.
                    ChangePosition(x);
                }
            }));
        }

        /// <summary>
        /// End of a thumb drag: stops auto-scroll, re-clamps the playhead and reports the final
        /// position.
        /// </summary>
        private void thumbPosMark_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            MouseMoveTimer.Stop();
            SetPosition(_Position, false, true);
            RaiseTimelineTimeEvent(_Position, TimelineTimeKind.PosChanged);
        }

        private void thumbPosMark_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The screen x the playhead would have after this delta; outside the canvas the timer
            // takes over scrolling.
            double MarkPos = _Position * PixelsPerSecond - scroll.Value + e.HorizontalChange;
            if ((MarkPos < 0) || (MarkPos >= cvTimeline.ActualWidth))
            {
                MouseMoveTimer.Start();
                return;
            }

            MouseMoveTimer.Stop();
            ChangePosition(e.HorizontalChange);
        }

        /// <summary>
        /// Scrolls the least amount, skipping the given bar, then sets the playhead and raises
        /// PosChanged. Because the playhead is then normally visible, the page-wise scroll inside
        /// SetPosition does not jump again.
        /// </summary>
        void ScrollAndPosition(double pos, bool resetSelection = false, object skipObject = null)
        {
            ScrollTimeline(pos, false, skipObject);
            SetPosition(pos, resetSelection, false);
            RaiseTimelineTimeEvent(_Position, TimelineTimeKind.PosChanged);
        }

        /// <summary>
        /// Works from the absolute pointer position minus lockedSelectionX rather than from delta.
        /// It either moves the whole range keeping its length, or moves the edge that the playhead
        /// sits on.
        /// </summary>
        void ChangeSelection(double delta)
        {
            var a = Mouse.GetPosition(cvTimeline);
            double l = a.X + scroll.Value - lockedSelectionX;

            if (voSelection.IsMouseCaptured && lockedSelectionMode == VisualDragMode.Normal)
            {
                var diff = _SelectionEnd - _SelectionStart;
                // Example: a 4 s range on a 60 s video can start anywhere from 0 to 56 s; the
                // playhead follows the start.
                var newS = Math.Min(Math.Max(l, 0) / PixelsPerSecond, VideoDuration - diff);
                var newE = newS + diff;

                if (_SelectionStart != newS)
                {
                    gridSelectionLeft.Visibility = Visibility.Hidden;
                }
                if (_SelectionEnd != newE)
                {
                    gridSelectionRight.Visibility = Visibility.Hidden;
                }

                _SelectionStart = newS;
                _SelectionEnd = newE;
                ScrollAndPosition(_SelectionStart);
                SetSelectionInternal(_SelectionStart, _SelectionEnd, false);
                return;
            }

            double NewTime = Math.Min(VideoDuration, Math.Max(l, 0) / PixelsPerSecond);
            // The playhead marks which edge is being dragged: on the start the start moves,
            // otherwise the end moves.
            bool scrollPosition = (_Position == _SelectionStart);
            if (scrollPosition)
            {
                // The edges stay at least 14 px apart. Example at 10 px/s: the start stays at
                // least 1.4 s before the end.
                NewTime = Math.Max(0, Math.Min(_SelectionEnd - SelectionMinWidth / PixelsPerSecond, NewTime));
            }
            else
            {
                NewTime = Math.Min(VideoDuration, Math.Max(_SelectionStart + SelectionMinWidth / PixelsPerSecond, NewTime));
            }

            ScrollAndPosition(NewTime);
            if (scrollPosition)
            {
                SetSelectionInternal(NewTime, _SelectionEnd, false);
            }
            else
            {
                SetSelectionInternal(_SelectionStart, NewTime, false);

            }
        }

        /// <summary>
        /// Right-click on a marker asks the host to show the marker popup through the bubbling
        /// event.
        /// </summary>
        private void MarkerPath_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            VOMarker m = (VOMarker)(sender as Path).Tag;
            RaiseTimelinePopupEvent(m, TimelinePopupKind.Marker);
        }

        private void MarkerPath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LockMouseEvents = true;
        }

        /// <summary>
        /// Seeks to the marker. With Shift held the selection edge under the playhead (the end,
        /// otherwise the start) moves to the marker first; SetSelectionInternal swaps the edges if
        /// they cross.
        /// </summary>
        private void MarkerPath_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VOMarker m = (VOMarker)(sender as Path).Tag;
            double t = m.Time;

            bool shiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (shiftDown)
            {
                if (_Position == _SelectionEnd)
                {
                    SetSelectionInternal(_SelectionStart, t, false);
                }
                else
                {
                    SetSelectionInternal(t, _SelectionEnd, false);
                }
            }
            ScrollAndPosition(t, !shiftDown);

            // Releases the lock set on press so later ruler clicks are handled again.
            LockMouseEvents = false;
        }

        bool IsEditable
        {
            // Bars cannot be edited during playback or while a popup operation is running.
            get { return !(videoEditor.isPlaying || videoEditor.isPopupOperation); }
        }

        bool IsSelectionEnabled
        {
            get { return !videoEditor.isPlaying && videoEditor.isSelectionEnabled; }
        }

        /// <summary>
        /// Pushes the current editable and selection-enabled state to every bar and to the
        /// selection overlay; call it when playback or popup state changes.
        /// </summary>
        public void UpdateState()
        {
            foreach (var o in cvVisualObjects.Children)
            {
                VOBaseTimeline ctrl = o as VOBaseTimeline;
                ctrl.IsEditable = IsEditable;
            }
            voSelection.IsEditable = IsSelectionEnabled;
            voSelection.UpdateState(videoEditor.isPlaying);
        }

        private void cvTimeline_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas width is both the viewport and the page size, so the scroll range is
            // recomputed at the current offset before the full redraw.
            UpdateScroll(scroll.Value);
            Redraw();
        }

        /// <summary>
        /// Grab offset and mode for a drag on the selection overlay, read by ChangeSelection and
        /// OnMouseMoveTimer.
        /// </summary>
        double lockedSelectionX;
        VisualDragMode lockedSelectionMode = VisualDragMode.Normal;

        /// <summary>
        /// Starts a drag on the selection overlay: a press within 6 px of an edge resizes that
        /// edge, and any other press moves the whole range.
        /// </summary>
        private void voSelection_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSelectionEnabled && !voSelection.IsMouseCaptured)
            {
                lastX = e.GetPosition(cvTimeline).X;
                // Offset of the pointer from the selection start. For a right-edge grab it is
                // replaced by the offset from the end, which is zero or negative.
                lockedSelectionX = lastX + scroll.Value - SelectionStart * PixelsPerSecond;
                lockedSelectionMode = VisualDragMode.Normal;
                if (lockedSelectionX <= SelectionResizeWidth)
                {
                    lockedSelectionMode = VisualDragMode.ResizeLeft;
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else if (voSelection.ActualWidth - lockedSelectionX <= SelectionResizeWidth)
                {
                    lockedSelectionMode = VisualDragMode.ResizeRight;
                    lockedSelectionX = lastX + scroll.Value - SelectionEnd * PixelsPerSecond;
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }

                if (lockedSelectionMode == VisualDragMode.ResizeLeft || lockedSelectionMode == VisualDragMode.ResizeRight)
                {
                    // Putting the playhead on the grabbed edge is what tells ChangeSelection which
                    // edge to move, and setting lastShift sends auto-scroll ticks to
                    // ChangeSelection.
                    double newTime = lockedSelectionMode == VisualDragMode.ResizeLeft ? _SelectionStart : _SelectionEnd;
                    lastShift = true;
                    ScrollAndPosition(newTime);
                }
                voSelection.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ends an overlay drag by stopping auto-scroll, restoring the cursor and releasing
        /// capture; the range already holds its final values.
        /// </summary>
        private void voSelection_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (voSelection.IsMouseCaptured)
            {
                MouseMoveTimer.Stop();
                Mouse.OverrideCursor = null;

                voSelection.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Each move inside the canvas updates the range from the pointer; outside the canvas the
        /// timer takes over.
        /// </summary>
        private void voSelection_MouseMove(object sender, MouseEventArgs e)
        {
            if (voSelection.IsMouseCaptured)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    double x = e.GetPosition(cvTimeline).X;
                    if (x < 0 || x >= cvTimeline.ActualWidth)
                    {
                        MouseMoveTimer.Start();
                        return;
                    }

                    MouseMoveTimer.Stop();
                    ChangeSelection(x - lastX);
                    lastX = x;
                }
            }
        }

        /// <summary>
        /// The overlay's play button plays exactly the selected range, and its stop button stops
        /// playback.
        /// </summary>
        private void voSelection_Action(object sender, VOBaseTimelineActionEventArgs e)
        {
            if (videoEditor == null || videoEditor.videoPlayer == null)
                return;

            switch (e.Kind)
            {
                case VOBaseTimelineActionKind.Play:
                    videoEditor.VideoPlayer.Play(_SelectionStart, _SelectionEnd);
                    break;
                case VOBaseTimelineActionKind.Stop:
                    videoEditor.VideoPlayer.Stop();
                    break;
            }
        }

        /// <summary>
        /// Clone and remove requests from a bar are sent to the editor by object kind; a visual
        /// object is cloned only after the current edit is saved successfully.
        /// </summary>
        private void vObject_Action(object sender, VOBaseTimelineActionEventArgs e)
        {
            if (videoEditor == null)
                return;

            VOBaseTimeline vo = sender as VOBaseTimeline;
            switch (e.Kind)
            {
                case VOBaseTimelineActionKind.Clone:
                    if (vo.VisualObject != null)
                    {
                        if (videoEditor.SaveVisualObject(true))
                        {
                            videoEditor.CloneVisualObject(vo.VisualObject);
                        }
                    }
                    else if (vo.SoundObject != null)
                    {
                        videoEditor.CloneSoundObject(vo.SoundObject);
                    }
                    break;
                case VOBaseTimelineActionKind.Remove:
                    if (vo.VisualObject != null)
                    {
                        videoEditor.DeleteVisualObject(vo.VisualObject);
                    }
                    else if (vo.SoundObject != null)
                    {
                        videoEditor.DeleteSoundObject(vo.SoundObject);
                    }
                    break;
            }
        }
        /// <summary>
        /// Screen x of the selection start relative to this control: its offset from the left edge
        /// of the view plus where the ruler canvas sits inside the control.
        /// </summary>
        public double SelectionUILeft
        {
            get
            {
                var selPos = cvTimeline.TranslatePoint(new Point(0, 0), this);
                return ((SelectionStart - ScrollPosition) * PixelsPerSecond + selPos.X);
            }
        }

        /// <summary>
        /// Pixel width of the selection at the current zoom; 0 when the selection is empty.
        /// </summary>
        public double SelectionUIWidth
        {
            get { return (SelectionEnd - SelectionStart) * PixelsPerSecond; }
        }
    }
}
