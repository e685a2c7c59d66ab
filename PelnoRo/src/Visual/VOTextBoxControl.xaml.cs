/*
 * Implements an editable rich-text box that sits on a parent canvas and can be moved, resized and
 * rotated with the mouse. The text is stored as an RTF string and is rebuilt from the RichTextBox
 * only when something has marked it as out of date. SetProperties copies a VOTextBox into the
 * control, and GetProperties and HasChanged copy the control back out or compare it with one.
 * Dragging starts in OnMouseLeftButtonDown, which captures the mouse and records anchor offsets
 * and the angle. OnMouseMove then moves, resizes or rotates according to which element sent the
 * event, and OnMouseLeftButtonUp releases the capture.
 */
namespace PelnoRo.Visual
{
    using BBLogLibraryCore;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    /// <summary>
    /// VOTextBoxControl.xaml 的互動邏輯
    /// </summary>
    public partial class VOTextBoxControl : VOBaseControl
    {
        #region Private Properties

        /// <summary>
        /// Cached RTF of the document. It is authoritative only while textRtfNeedUpdate is false;
        /// otherwise the TextRtf getter regenerates it from richTextBox first.
        /// </summary>
        private string _TextRtf;

        /// <summary>
        /// Set by text edits and the font setters, and cleared after every load or regeneration, so
        /// TextRtf serializes the document only when it may differ from the cache.
        /// </summary>
        private bool textRtfNeedUpdate = false;

        /// <summary>
        /// Anchor points captured at drag start, stored as offsets from the mouse position at that
        /// moment, so that anchor plus current mouse position gives the anchor's target position.
        /// </summary>
        private Point[] lockedPnts;

        /// <summary>
        /// RenderTransformAngle at drag start; rotation adds the swept angle to this value rather
        /// than to the live angle.
        /// </summary>
        private double lockedAngle;

        /// <summary>
        /// Element that holds mouse capture during a drag, or null when no drag is active; Move is
        /// ignored while this is set.
        /// </summary>
        private FrameworkElement lockedEl;

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Defaults to false, and every change runs UpdateControl through the callback, so the
        /// RichTextBox only becomes editable after this is set.
        /// </summary>
        public static readonly DependencyProperty IsTextEditModeProperty =
            DependencyProperty.Register("IsTextEditMode", typeof(bool), typeof(VOTextBoxControl),
                new PropertyMetadata(false, new PropertyChangedCallback(IsTextEditModeChanged)));
        public bool IsTextEditMode
        {
            get { return (bool)GetValue(IsTextEditModeProperty); }
            set { SetValue(IsTextEditModeProperty, value); }
        }
        /// <summary>
        /// Static callback required by the dependency property system; it forwards to the
        /// overridable instance method.
        /// </summary>
        private static void IsTextEditModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as VOTextBoxControl).IsTextEditModeChanged();
        }

        /// <summary>
        /// Registered without a default, so the value-type default Thickness (all zero) applies
        /// until SetProperties assigns one.
        /// </summary>
        public static readonly DependencyProperty TextPaddingProperty =
            DependencyProperty.Register("TextPadding", typeof(Thickness), typeof(VOTextBoxControl));
        [System.ComponentModel.TypeConverter(typeof(ThicknessConverter))]
        public Thickness? TextPadding
        {
            get { return (Thickness)GetValue(TextPaddingProperty); }
            set { SetValue(TextPaddingProperty, value); }
        }

        public static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register("TextVerticalAlignment", typeof(VerticalAlignment), typeof(VOTextBoxControl),
                new PropertyMetadata(VerticalAlignment.Stretch));
        public VerticalAlignment TextVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register("TextHorizontalAlignment", typeof(HorizontalAlignment), typeof(VOTextBoxControl),
                new PropertyMetadata(HorizontalAlignment.Stretch));
        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty ObjectBackgroundProperty =
            DependencyProperty.Register("ObjectBackground", typeof(System.Windows.Media.Brush), typeof(VOTextBoxControl));
        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush ObjectBackground
        {
            get { return (Brush)GetValue(ObjectBackgroundProperty); }
            set { SetValue(ObjectBackgroundProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(VOTextBoxControl));
        [System.ComponentModel.TypeConverter(typeof(CornerRadiusConverter))]
        public CornerRadius? CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Like TextPadding and CornerRadius, the nullable wrapper sits over a non-nullable
        /// dependency property, so the getter always yields a value and callers can use .Value.
        /// </summary>
        public static readonly DependencyProperty ObjectBorderThicknessProperty =
            DependencyProperty.Register("ObjectBorderThickness", typeof(Thickness), typeof(VOTextBoxControl));
        [System.ComponentModel.TypeConverter(typeof(ThicknessConverter))]
        public Thickness? ObjectBorderThickness
        {
            get { return (Thickness)GetValue(ObjectBorderThicknessProperty); }
            set { SetValue(ObjectBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Lazily synchronized RTF text. Reads can trigger serialization of the whole document, and
        /// writes replace the document content.
        /// </summary>
        public string TextRtf
        {
            // get text from rtf
            get
            {
                if (textRtfNeedUpdate)
                {
                    // Regenerates _TextRtf from the RichTextBox and clears the flag.
                    GetText();
                }

                return _TextRtf;
            }
            // set text to rtf
            set
            {
                // Loading the document can raise TextChanged, which sets the flag; clearing it
                // afterwards keeps the string just assigned as the cached value.
                _TextRtf = value;
                // update property
                SetText();
                textRtfNeedUpdate = false;
            }
        }

        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// UpdateControl has to run after InitializeComponent, because gridEdit and richTextBox
        /// exist only once the XAML has loaded.
        /// </summary>
        public VOTextBoxControl()
        {
            InitializeComponent();

            UpdateControl();
        }

        #endregion Constructor

        #region Protected Methods

        /// <summary>
        /// Leaving general edit mode also makes the text read-only again, because UpdateControl
        /// requires both flags.
        /// </summary>
        protected override void IsEditModeChanged()
        {
            base.IsEditModeChanged();
            UpdateControl();
        }

        protected virtual void IsTextEditModeChanged()
        {
            UpdateControl();
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// When StartDrag is true, a body drag begins immediately, as if the control itself had
        /// been pressed. Null event args are passed, which OnMouseLeftButtonDown never reads.
        /// </summary>
        public override void StartEdit(bool StartDrag)
        {
            base.StartEdit(StartDrag);

            if (StartDrag)
            {
                OnMouseLeftButtonDown(this, null);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The text is editable only when both IsEditMode and IsTextEditMode are true. When it is
        /// read-only, the box also stops taking focus and hit tests, so clicks reach the control
        /// for dragging, and it shows the control's own cursor.
        /// </summary>
        private void UpdateControl()
        {
            gridEdit.Visibility = IsEditMode ? Visibility.Visible : Visibility.Collapsed;
            // update editable status
            richTextBox.IsReadOnly = !IsEditMode || !IsTextEditMode;
            richTextBox.Focusable = !richTextBox.IsReadOnly;
            richTextBox.IsHitTestVisible = !richTextBox.IsReadOnly;
            richTextBox.Cursor = richTextBox.IsReadOnly ? Cursor : null;
        }

        /// <summary>
        /// Left/right and top/bottom handles share horizontal (0) and vertical (90) angles, and the
        /// four corners use the diagonals 45, 135, 225 and 315. This is re-run after rotation and
        /// after SetProperties.
        /// </summary>
        private void UpdateResizeCursors()
        {
            pathLeft.Cursor = GetResizeCursor(0);
            pathTop.Cursor = GetResizeCursor(90);
            pathRight.Cursor = GetResizeCursor(0);
            pathBottom.Cursor = GetResizeCursor(90);
            pathLeftTop.Cursor = GetResizeCursor(135);
            pathRightTop.Cursor = GetResizeCursor(45);
            pathRightBottom.Cursor = GetResizeCursor(315);
            pathLeftBottom.Cursor = GetResizeCursor(225);
        }

        /// <summary>
        /// Only marks the cache stale; the RTF itself is built on the next TextRtf read.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            textRtfNeedUpdate = true;
        }

        /// <summary>
        /// Replaces the whole document with _TextRtf, parsed as RTF from bytes in Encoding.Default.
        /// Any failure, including an unparsable string, is logged with the offending text and not
        /// rethrown.
        /// </summary>
        private void SetText()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            try
            {
                using (MemoryStream t = new MemoryStream(System.Text.Encoding.Default.GetBytes(_TextRtf)))
                {
                    TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    // load from rtf
                    textRange.Load(t, DataFormats.Rtf);
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block with _TextRtf = {0}", _TextRtf);
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Serializes the full document to RTF through a memory stream and rewinds it before
        /// reading it back as a string. On failure the cache becomes an empty string, and the flag
        /// is cleared either way.
        /// </summary>
        private void GetText()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // get all text from control
                    TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                    textRange.Save(ms, DataFormats.Rtf);
                    ms.Seek(0, SeekOrigin.Begin);
                    using (StreamReader r = new StreamReader(ms))
                    {
                        // save text to string
                        _TextRtf = r.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                _TextRtf = "";
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }
            // updated
            textRtfNeedUpdate = false;
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns the first non-empty line of the plain text. For example, text of an empty line,
        /// then "Title", then "Body" gives "Title", and an empty document gives "".
        /// </summary>
        public string GetTimelineHeader()
        {
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            var sArrayOfList = textRange.Text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (sArrayOfList.Count() > 0)
                return sArrayOfList[0];
            else
                return "";
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Precondition: props must be a VOTextBox, since the result of the cast is used without a
        /// null check. The RTF is loaded first, then the control-level font and layout values are
        /// set. These do not touch the formatting stored inside the RTF runs.
        /// </summary>
        public override void SetProperties(VOBase props)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");
            base.SetProperties(props);

            VOTextBox voTextBox = props as VOTextBox;

            // TextRtf need to sert before FontSize
            this.TextRtf = voTextBox.TextRtf;

            TextVerticalAlignment = voTextBox.VerticalAlignment;
            TextHorizontalAlignment = voTextBox.HorizontalAlignment;

            ObjectBackground = voTextBox.Background;

            TextPadding = voTextBox.Padding;

            // Without a border brush the border thickness is forced to zero, so a stored thickness
            // never shows as an invisible gap.
            if (voTextBox.BorderBrush != null)
            {
                ObjectBorderThickness = voTextBox.BorderThickness;
            }
            else
            {
                ObjectBorderThickness = new Thickness(0);
            }
            BorderBrush = voTextBox.BorderBrush;

            // Falls back to Tahoma when no family is stored.
            FontFamily = new FontFamily(voTextBox.FontFamily ?? "Tahoma");

            // Clamps the size to at least 1, so a stored 0 or a negative size becomes 1.
            FontSize = Math.Max(voTextBox.FontSize, 1);
            FontStyle = voTextBox.FontStyle;
            FontWeight = voTextBox.FontWeight;
            Foreground = voTextBox.Foreground;

            CornerRadius = voTextBox.CornerRadius;

            SetShadow(voTextBox.TextShadow);
            // updated resize cursors
            UpdateResizeCursors();

            BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// A set shadow is a fixed black drop shadow: depth 6, direction -45, opacity 0.8, blur 8.
        /// Clearing it removes any effect on richTextBox.
        /// </summary>
        public void SetShadow(bool shadow)
        {
            if (shadow)
            {
                richTextBox.Effect = new DropShadowEffect
                {
                    ShadowDepth = 6,
                    Direction = -45,
                    Color = System.Windows.Media.Colors.Black,
                    Opacity = 0.8,
                    BlurRadius = 8
                };
            }
            else
            {
                richTextBox.Effect = null;
            }
        }

        /// <summary>
        /// Reports true for any effect on richTextBox, not only one set by SetShadow.
        /// </summary>
        public bool HasShadow
        {
            get { return richTextBox.Effect != null; }
        }

        /// <summary>
        /// Adds the text-box fields to the base comparison. Background and BorderBrush compare by
        /// reference, so an equal but separate brush instance counts as a change. Reading TextRtf
        /// here may regenerate the cached RTF.
        /// </summary>
        public override bool HasChanged(VOBase props, out bool visualChanged)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool result = base.HasChanged(props, out visualChanged);
            var voTextBox = props as VOTextBox;
            visualChanged |=
                voTextBox.TextRtf != TextRtf ||
                voTextBox.VerticalAlignment != TextVerticalAlignment ||
                voTextBox.HorizontalAlignment != TextHorizontalAlignment ||
                voTextBox.Background != (object)ObjectBackground ||
                !voTextBox.Padding.Equals(TextPadding) ||
                !voTextBox.BorderThickness.Equals(ObjectBorderThickness) ||
                voTextBox.BorderBrush != (object)BorderBrush ||
                !voTextBox.CornerRadius.Equals(CornerRadius) ||
                voTextBox.TextShadow != HasShadow
                ;

            // A visual difference also counts as an overall change.
            result = result || visualChanged;

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", result, visualChanged);
            return result;
        }

        /// <summary>
        /// Fills a fresh VOTextBox and discards the change flags that the overload reports.
        /// </summary>
        public override VOBase GetProperties()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            VOTextBox props = new VOTextBox();
            bool visualChanged;

            GetProperties(props, out visualChanged);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

            return props;
        }

        /// <summary>
        /// Also requires props to be a VOTextBox. The nullable properties are read with .Value,
        /// which relies on their getters always returning a value. TimelineHeader is derived from
        /// the current plain text, not stored.
        /// </summary>
        public override bool GetProperties(VOBase props, out bool visualChanged)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool result = base.GetProperties(props, out visualChanged);

            (props as VOTextBox).TextRtf = TextRtf;
            (props as VOTextBox).VerticalAlignment = TextVerticalAlignment;
            (props as VOTextBox).HorizontalAlignment = TextHorizontalAlignment;
            (props as VOTextBox).Background = ObjectBackground;

            var voTextBox = props as VOTextBox;
            (props as VOTextBox).Padding = TextPadding.Value;
            voTextBox.BorderThickness = ObjectBorderThickness.Value;
            voTextBox.BorderBrush = BorderBrush;
            voTextBox.FontFamily = this.FontFamily.ToString();
            voTextBox.FontSize = this.FontSize;
            voTextBox.FontStyle = this.FontStyle;
            voTextBox.FontWeight = this.FontWeight;
            voTextBox.Foreground = this.Foreground;
            voTextBox.CornerRadius = CornerRadius.Value;
            voTextBox.TextShadow = HasShadow;
            voTextBox.TimelineHeader = GetTimelineHeader();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}, visualChanged {1}", result, visualChanged);

            return result;
        }

        /// <summary>
        /// Pushes the control-level font, colour and alignment down onto every run of the document,
        /// overriding per-run formatting that the RTF carried.
        /// </summary>
        public override void UpdateDefaultSettings()
        {
            SetFontFamily(this.FontFamily.ToString());
            SetFontSize(this.FontSize);
            SetFontStyle(this.FontStyle);
            SetFontWeight(this.FontWeight);
            SetForeground(this.Foreground);
            SetTextHorizontalAlignment(TextHorizontalAlignment);
            textRtfNeedUpdate = false;
        }

        /// <summary>
        /// Each of these setters has the same three steps: store on the control, set on richTextBox
        /// as the default for new text, and apply to the whole document range so existing runs
        /// change too. They then mark the RTF stale.
        /// </summary>
        public void SetFontFamily(string fontFamily)
        {
            FontFamily = new FontFamily(fontFamily);
            // apply family to control
            richTextBox.FontFamily = FontFamily;
            // apply family to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, FontFamily);
            // text area changed
            textRtfNeedUpdate = true;
        }

        public void SetFontSize(double fontSize)
        {
            FontSize = fontSize;
            // apply size to control
            richTextBox.FontSize = FontSize;
            // apply size to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.FontSizeProperty, FontSize);
            // text area changed
            textRtfNeedUpdate = true;
        }

        public void SetFontStyle(FontStyle fontStyle)
        {
            FontStyle = fontStyle;
            // apply style to control
            richTextBox.FontStyle = FontStyle;
            // apply style to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyle);
            // text area changed
            textRtfNeedUpdate = true;
        }

        public void SetFontWeight(FontWeight fontWeight)
        {
            FontWeight = fontWeight;
            // apply weight to control
            richTextBox.FontWeight = FontWeight;
            // apply weight to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeight);
            // text area changed
            textRtfNeedUpdate = true;
        }

        public void SetForeground(Brush foreground)
        {
            Foreground = foreground;
            // apply foreground to control
            richTextBox.Foreground = Foreground;
            // apply foreground to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Foreground);
            // text area changed
            textRtfNeedUpdate = true;
        }

        /// <summary>
        /// Maps the layout alignment to a text alignment: Right to Right, Center to Center, Stretch
        /// to Justify, and anything else, including Left, to Left. Unlike the font setters, it does
        /// not mark the RTF stale.
        /// </summary>
        public void SetTextHorizontalAlignment(HorizontalAlignment alignment)
        {
            // store text alignment
            TextHorizontalAlignment = alignment;
            // convert alignment
            TextAlignment textAlignment = TextAlignment.Left;

            switch (alignment)
            {
                case HorizontalAlignment.Right:
                    textAlignment = TextAlignment.Right;
                    break;

                case HorizontalAlignment.Center:
                    textAlignment = TextAlignment.Center;
                    break;

                case HorizontalAlignment.Stretch:
                    textAlignment = TextAlignment.Justify;
                    break;

                default:
                    break;
            }
            // apply alignment to control
            richTextBox.SetValue(TextBlock.TextAlignmentProperty, textAlignment);
            // apply alignment to text
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.ApplyPropertyValue(TextBlock.TextAlignmentProperty, textAlignment);
        }

        /// <summary>
        /// Shared by the body, the rotate border and the resize handles; sender tells OnMouseMove
        /// which action to take. It does nothing if a live drag is already in progress or if the
        /// left button is not down.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // reset flag if lockedEl wasn't released in OnMouseLeftButtonUp
            if (lockedEl != null && !lockedEl.IsMouseCaptured)
            {
                // Drops a stale lock whose capture was lost without a button-up, so a new drag can
                // start.
                lockedEl = null;
            }
            // another element is currently being dragged
            // no need to check whether the mouse is captured: only dragging element is left mouse button down
            if (lockedEl != null)
            {
                return;
            }
            // mouse button isn't kept
            if (Mouse.LeftButton == MouseButtonState.Released)
            {
                return;
            }
            // get info about clicked image
            lockedEl = sender as FrameworkElement;
            // calculate origin
            // i.e. position relatively to parent
            Point pos = Mouse.GetPosition(Parent as FrameworkElement);

            // lockedPnts
            // 0 1 8
            // 3 2 9
            // 7 6 11
            // 5 4 10
            // prepare positions of points: store all corners and lines middles
            lockedPnts = CreateAnchors();
            // change coords so points are relative of top-left corner of image
            TransformPoints(lockedPnts, false);

            // Stores each anchor as an offset from the mouse. For example, an anchor at (100,50)
            // with the mouse at (110,60) is stored as (-10,-10); moving the mouse to (130,60)
            // later targets (120,50).
            for (int i = 0; i < lockedPnts.Count(); i++)
            {
                lockedPnts[i].X = lockedPnts[i].X - pos.X;
                lockedPnts[i].Y = lockedPnts[i].Y - pos.Y;
            }

            lockedAngle = RenderTransformAngle;

            // Capture keeps move and up events coming to this element even when the pointer leaves
            // it.
            lockedEl.CaptureMouse();
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //drop, we don't need to know where the element was dropped, so just mark that dragging is ended
            if (lockedEl == null)
            {
                return;
            }

            lockedEl.ReleaseMouseCapture();
            lockedEl = null;
        }

        /// <summary>
        /// Corners map to 0 to 3 (left-top, right-top, right-bottom, left-bottom). Edge handles map
        /// to the corner that lies on their edge and set oneDimension; for example, pathTop gives
        /// 5, then 1 (right-top) with oneDimension true. An unknown sender returns -1.
        /// </summary>
        private int GetAnchorIndex(object sender, out bool oneDimension)
        {
            oneDimension = false;

            int anchorIndex = -1;
            if (sender == pathLeftTop) anchorIndex = 0;
            if (sender == pathRightTop) anchorIndex = 1;
            if (sender == pathRightBottom) anchorIndex = 2;
            if (sender == pathLeftBottom) anchorIndex = 3;

            if (sender == pathLeft) anchorIndex = 4;
            if (sender == pathTop) anchorIndex = 5;
            if (sender == pathRight) anchorIndex = 6;
            if (sender == pathBottom) anchorIndex = 7;

            if (anchorIndex > 3)
            {
                oneDimension = true;
                anchorIndex = anchorIndex - 4;
            }
            return anchorIndex;
        }

        /// <summary>
        /// Ignores events from anything but the locked element, and ends the drag if capture was
        /// lost or the button was released without an up event. It then rebuilds the anchors and
        /// moves, resizes or rotates them before writing back Margin, Width and Height.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            //prevent handling of secondary events
            if (lockedEl == null || sender != lockedEl)
            {
                return;
            }

            //how did it happen?
            if (!lockedEl.IsMouseCaptured)
            {
                lockedEl = null;
                return;
            }

            //la-la-la, this event wasn't really processed
            if (e.LeftButton == MouseButtonState.Released)
            {
                lockedEl.ReleaseMouseCapture();
                lockedEl = null;
                return;
            }

            Point pos = Mouse.GetPosition(Parent as FrameworkElement);

            // lockedPnts
            // 0 1 8
            // 3 2 9
            // 7 6 11
            // 5 4 10
            // prepare new positions, store visual corners and lines middles
            Point[] pnts = CreateAnchors();
            // change coords so points are absolute
            TransformPoints(pnts, false);
            // Both vectors run from the mouse toward the point RenderTransformOrigin picks between
            // corners 0 and 2; with an origin of 0.5 this is the centre at press time and now. The
            // angle swept between them is added to lockedAngle and passed through CheckAngle.
            if (sender == brdRotate)
            {
                // angle start position
                Vector v1 = new Vector((lockedPnts[0].X + lockedPnts[2].X) * RenderTransformOrigin.X, (lockedPnts[0].Y + lockedPnts[2].Y) * RenderTransformOrigin.Y);
                // angle end position
                Vector v2 = new Vector((pnts[0].X + pnts[2].X) * RenderTransformOrigin.X - pos.X, (pnts[0].Y + pnts[2].Y) * RenderTransformOrigin.Y - pos.Y);

                // fixed angle
                double angle = CheckAngle(lockedAngle + Vector.AngleBetween(v1, v2), pnts);

                //rotate
                RenderTransformAngle = angle;
                // updated resize cursors
                UpdateResizeCursors();
                return;
            }
            else
            // move
            if (sender == this)
            {
                // The mouse is clamped to the parent's bounds before moving. For example, with an
                // 800x600 parent, a pointer at (-20,700) is treated as (0,600), and every anchor
                // is shifted so that corner 0 keeps its offset from that point.
                Size parentSize = new Size((Parent as FrameworkElement).ActualWidth, (Parent as FrameworkElement).ActualHeight);

                pos.X = Math.Min(Math.Max(pos.X, 0), parentSize.Width);
                pos.Y = Math.Min(Math.Max(pos.Y, 0), parentSize.Height);
                // left-top corner point
                Shift(pnts, lockedPnts[0].X + pos.X - pnts[0].X, lockedPnts[0].Y + pos.Y - pnts[0].Y, true);
            }
            else // resize
            {
                bool oneDimension;
                int anchorIndex = GetAnchorIndex(sender, out oneDimension);

                // A -1 index (a sender that is none of the handles) leaves the anchors unchanged.
                if (anchorIndex != -1)
                {
                    ShiftPoint(anchorIndex, pnts, lockedPnts[anchorIndex].X + pos.X - pnts[anchorIndex].X, lockedPnts[anchorIndex].Y + pos.Y - pnts[anchorIndex].Y, oneDimension, true, true);
                }
            }

            //transform points before assign coords: we need them relative to position of control
            TransformPoints(pnts, true);

            // Position comes from corner 0 and size from corner 2 minus corner 0, clamped to the
            // minimums. For example, corners (10,20) and (110,70) give a margin of (10,20) and a
            // size of 100x50, and with MinWidth 120 the width becomes 120.
            Margin = new Thickness(pnts[0].X, pnts[0].Y, 0, 0);
            Width = Math.Max(pnts[2].X - pnts[0].X, MinWidth);
            Height = Math.Max(pnts[2].Y - pnts[0].Y, MinHeight);
        }

        /// <summary>
        /// Offset moves from outside are ignored while a mouse drag is in progress, so the two
        /// cannot fight over the position.
        /// </summary>
        public override void Move(Point offset)
        {
            if (lockedEl != null)
            {
                return;
            }
            base.Move(offset);
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Setting IsTextEditMode runs UpdateControl synchronously and makes richTextBox focusable,
        /// so the Focus call that follows can succeed.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // edit text
            IsTextEditMode = true;
            // set focus for editing text
            richTextBox.Focus();
        }

        /// <summary>
        /// Escape leaves text editing only while it is active. Marking the event handled stops it
        /// from reaching outer handlers.
        /// </summary>
        private void richTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && IsTextEditMode)
            {
                IsTextEditMode = false;
                e.Handled = true;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateEditBox();
        }

        protected override void OnParentScaleChanged()
        {
            UpdateEditBox();
        }

        /// <summary>
        /// Insets the edit overlay on each side by half the size lost at the parent scale. For
        /// example, a width of 200 at ParentScaleX 0.5 gives 50 on the left and on the right.
        /// </summary>
        private void UpdateEditBox()
        {
            double scaleX = ActualWidth * (1.0 - ParentScaleX) / 2;
            double scaleY = ActualHeight * (1.0 - ParentScaleY) / 2;
            gridEdit.Margin = new Thickness(scaleX, scaleY, scaleX, scaleY);
        }

        /// <summary>
        /// Clone and remove are not done here; they are raised as action events for the owner to
        /// carry out.
        /// </summary>
        private void btnClone_Click(object sender, RoutedEventArgs e)
        {
            RaiseActionEvent(VOBaseControlActionKind.Clone);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            RaiseActionEvent(VOBaseControlActionKind.Remove);
        }

        #endregion Event Handlers
    }
}
