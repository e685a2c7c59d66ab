/*
 * Side panels built on the dialog base. SideDialogBase exposes header, note, opacity and
 * row-height dependency properties for a template. It maps VerticalContentAlignment onto three
 * grid rows and wires an optional close button to Cancel. SideDialogWithButtons fills up to two
 * template buttons with captions and result kinds, and each click closes the dialog and raises the
 * kind stored in the button's Tag. Settings made before the template is applied are kept in fields
 * and pushed to the buttons in OnApplyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace PelnoRo
{
    public class SideDialogBase : PlayFxDialogBase
    {
        /// <summary>
        /// Backing properties for template bindings; the wrappers below only forward to GetValue
        /// and SetValue.
        /// </summary>
        public static readonly DependencyProperty NoteProperty;
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty HeaderIconProperty;
        public static readonly DependencyProperty HeaderIconFontSizeProperty;
        public static readonly DependencyProperty HeaderIconFontFamilyProperty;
        public static readonly DependencyProperty HeaderPathVisibilityProperty;
        public static readonly DependencyProperty HeaderPathStyleProperty;
        public static readonly DependencyProperty HeaderPathWidthProperty;
        public static readonly DependencyProperty PanelOpacityProperty;
        public static readonly DependencyProperty SpaceTopGridLengthProperty;
        public static readonly DependencyProperty ContentGridLengthProperty;
        public static readonly DependencyProperty SpaceBottomGridLengthProperty;

        public string Note
        {
            get { return (string)GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public string HeaderIcon
        {
            get { return (string)GetValue(HeaderIconProperty); }
            set { SetValue(HeaderIconProperty, value); }
        }

        /// <summary>
        /// The type converters let XAML give the font size with units and the font family as a name
        /// string.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(FontSizeConverter))]
        public double HeaderIconFontSize
        {
            get { return (double)GetValue(HeaderIconFontSizeProperty); }
            set { SetValue(HeaderIconFontSizeProperty, value); }
        }

        [System.ComponentModel.TypeConverterAttribute(typeof(FontFamilyConverter))]
        public FontFamily HeaderIconFontFamily
        {
            get { return (FontFamily)GetValue(HeaderIconFontFamilyProperty); }
            set { SetValue(HeaderIconFontFamilyProperty, value); }
        }

        public Visibility HeaderPathVisibility
        {
            get { return (Visibility)GetValue(HeaderPathVisibilityProperty); }
            set { SetValue(HeaderPathVisibilityProperty, value); }
        }

        public Style HeaderPathStyle
        {
            get { return (Style)GetValue(HeaderPathStyleProperty); }
            set { SetValue(HeaderPathStyleProperty, value); }
        }

        public double HeaderPathWidth
        {
            get { return (double)GetValue(HeaderPathWidthProperty); }
            set { SetValue(HeaderPathWidthProperty, value); }
        }

        public double PanelOpacity
        {
            get { return (double)GetValue(PanelOpacityProperty); }
            set { SetValue(PanelOpacityProperty, value); }
        }

        public GridLength SpaceTopGridLength
        {
            get { return (GridLength)GetValue(SpaceTopGridLengthProperty); }
            set { SetValue(SpaceTopGridLengthProperty, value); }
        }

        public GridLength ContentGridLength
        {
            get { return (GridLength)GetValue(ContentGridLengthProperty); }
            set { SetValue(ContentGridLengthProperty, value); }
        }

        public GridLength SpaceBottomGridLength
        {
            get { return (GridLength)GetValue(SpaceBottomGridLengthProperty); }
            set { SetValue(SpaceBottomGridLengthProperty, value); }
        }

        static SideDialogBase()
        {
            NoteProperty = DependencyProperty.Register("Note", typeof(string), typeof(SideDialogBase));
            HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(SideDialogBase));
            HeaderIconProperty = DependencyProperty.Register("HeaderIcon", typeof(string), typeof(SideDialogBase));
            HeaderIconFontSizeProperty = DependencyProperty.Register("HeaderIconFontSize", typeof(double), typeof(SideDialogBase));
            HeaderIconFontFamilyProperty = DependencyProperty.Register("HeaderIconFontFamily", typeof(FontFamily), typeof(SideDialogBase));
            // The header path is Collapsed unless it is set otherwise.
            HeaderPathVisibilityProperty = DependencyProperty.Register("HeaderPathVisibility", typeof(Visibility), typeof(SideDialogBase), new PropertyMetadata(Visibility.Collapsed));
            HeaderPathStyleProperty = DependencyProperty.Register("HeaderPathStyle", typeof(Style), typeof(SideDialogBase));
            HeaderPathWidthProperty = DependencyProperty.Register("HeaderPathWidth", typeof(double), typeof(SideDialogBase));
            PanelOpacityProperty = DependencyProperty.Register("PanelOpacity", typeof(double), typeof(SideDialogBase));
            // These defaults (0*, 1*, 0*) equal the Stretch layout, which matters because the
            // alignment callback fires only when the value changes from its Stretch default.
            SpaceTopGridLengthProperty = DependencyProperty.Register("SpaceTopGridLength", typeof(GridLength), typeof(SideDialogBase), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));
            ContentGridLengthProperty = DependencyProperty.Register("ContentGridLength", typeof(GridLength), typeof(SideDialogBase), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
            SpaceBottomGridLengthProperty = DependencyProperty.Register("SpaceBottomGridLength", typeof(GridLength), typeof(SideDialogBase), new PropertyMetadata(new GridLength(0, GridUnitType.Star)));

            // The template with the named parts is the style in Themes/Generic.xaml of this assembly.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SideDialogBase), new FrameworkPropertyMetadata(typeof(SideDialogBase)));

            // Stretch default plus a change callback that rewrites the three row lengths.
            VerticalContentAlignmentProperty.OverrideMetadata(typeof(SideDialogBase), new FrameworkPropertyMetadata(VerticalAlignment.Stretch, VerticalContentAlignmentChanged));
        }

        /// <summary>
        /// Sets the top spacer, content and bottom spacer rows. Top auto-sizes the content and
        /// gives all free space to the bottom spacer. Center splits it equally between both
        /// spacers. Bottom gives it all to the top spacer. Stretch gives it all to the content row.
        /// </summary>
        private static void VerticalContentAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cnt = d as SideDialogBase;

            switch ((VerticalAlignment)e.NewValue)
            {
                case VerticalAlignment.Top:
                    cnt.SpaceTopGridLength = new GridLength(0, GridUnitType.Star);
                    cnt.ContentGridLength = GridLength.Auto;
                    cnt.SpaceBottomGridLength = new GridLength(1, GridUnitType.Star);
                    break;
                case VerticalAlignment.Center:
                    cnt.SpaceTopGridLength = new GridLength(1, GridUnitType.Star);
                    cnt.ContentGridLength = GridLength.Auto;
                    cnt.SpaceBottomGridLength = new GridLength(1, GridUnitType.Star);
                    break;
                case VerticalAlignment.Stretch:
                    cnt.SpaceTopGridLength = new GridLength(0, GridUnitType.Star);
                    cnt.ContentGridLength = new GridLength(1, GridUnitType.Star);
                    cnt.SpaceBottomGridLength = new GridLength(0, GridUnitType.Star);
                    break;
                case VerticalAlignment.Bottom:
                    cnt.SpaceTopGridLength = new GridLength(1, GridUnitType.Star);
                    cnt.ContentGridLength = GridLength.Auto;
                    cnt.SpaceBottomGridLength = new GridLength(0, GridUnitType.Star);
                    break;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName returns null when the template has no part with that name, so a template
            // without a close button is allowed.
            Button CloseButton = this.Template.FindName("CloseButton", this) as Button;
            if (CloseButton != null)
            {
                // Goes through OnAction, so the dialog collapses and raises exactly one Cancel.
                CloseButton.Click += (d, e) => OnAction(PlayFxDialogEventKind.Cancel);
            }
        }
    }

    public class SideDialogWithButtons : SideDialogBase
    {
        /// <summary>
        /// Captions: index 0 is for button1 and index 1 for button2; null means the localized OK
        /// and Cancel resources.
        /// </summary>
        private string[] buttonNames;
        /// <summary>
        /// Template parts, null until OnApplyTemplate runs.
        /// </summary>
        private Button button1;
        private Button button2;
        private StackPanel pnlButtons;
        private Border borderNote;

        private bool showCancelButton;
        /// <summary>
        /// Which button layout UpdateButtons builds; fixed at construction.
        /// </summary>
        private SideDialogButtons buttons;

        /// <summary>
        /// Stored so that a value set before the template exists is applied to button1 in
        /// OnApplyTemplate.
        /// </summary>
        private bool _Button1Enabled = true;
        public bool Button1Enabled
        {
            get => _Button1Enabled;
            set
            {
                _Button1Enabled = value;
                if (button1 != null)
                {
                    button1.IsEnabled = _Button1Enabled;
                }
            }
        }

        /// <summary>
        /// Same caching as Button1Enabled, for button2.
        /// </summary>
        private bool _Button2Enabled = true;
        public bool Button2Enabled
        {
            get => _Button2Enabled;
            set
            {
                _Button2Enabled = value;
                if (button2 != null)
                {
                    button2.IsEnabled = _Button2Enabled;
                }
            }
        }

        /// <summary>
        /// Setting this rebuilds the captions at once; before the template is applied the buttons
        /// are null, and nothing changes until OnApplyTemplate.
        /// </summary>
        public string[] ButtonNames
        {
            get { return buttonNames; }
            set
            {
                buttonNames = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Only stores settings; the buttons are configured once the template is applied.
        /// </summary>
        public SideDialogWithButtons(SideDialogButtons buttons, string[] buttonNames = null, bool showCancelButton = false)
        {
            this.showCancelButton = showCancelButton;
            this.buttons = buttons;
            this.buttonNames = buttonNames;
        }
         
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This template must supply button1 and button2, which are used here without null
            // checks.
            button1 = this.Template.FindName("button1", this) as Button;
            button1.IsEnabled = _Button1Enabled;
            button2 = this.Template.FindName("button2", this) as Button;
            button2.IsEnabled = _Button2Enabled;
            pnlButtons = this.Template.FindName("pnlButtons", this) as StackPanel;
            borderNote = this.Template.FindName("borderNote", this) as Border;

            // Both buttons share one click handler; the result comes from each button's Tag.
            button1.Click += Button_Click;
            button2.Click += Button_Click;

            // Runs last, after all parts are found, because UpdateButton also shows pnlButtons.
            UpdateButtons();
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The Tag holds the PlayFxDialogEventKind set by UpdateButton.
            OnAction((PlayFxDialogEventKind)btn.Tag);
        }

        /// <summary>
        /// Sets the caption, result kind and default state, then makes the button visible; a null
        /// button is skipped.
        /// </summary>
        void UpdateButton(Button btn, string caption, PlayFxDialogEventKind kind, bool isDefault = false)
        {
            if (btn != null)
            {
                btn.Content = caption;
                btn.Tag = kind;
                btn.IsDefault = isDefault;
                btn.Visibility = Visibility.Visible;

                // The panel is shown as soon as any button is configured.
                pnlButtons.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// OkCancel shows button2 only when showCancelButton is set; OkCustom always shows both.
        /// Any other layout value leaves the buttons as the template made them.
        /// </summary>
        private void UpdateButtons()
        {
            switch (buttons)
            {
                case SideDialogButtons.OkCancel:
                    // With buttonNames set, index 0 labels this button and index 1 the second, so
                    // the array needs two entries whenever button2 is shown.
                    UpdateButton(button1, buttonNames != null ? buttonNames[0] : Properties.Resources.OK, PlayFxDialogEventKind.Ok, true);
                    if (showCancelButton)
                    {
                        UpdateButton(button2, buttonNames != null ? buttonNames[1] : Properties.Resources.CANCEL, PlayFxDialogEventKind.Cancel);
                        if (button2 != null)
                            button2.Style = Application.Current.Resources["PlayFxBtnGray"] as Style;
                    }
                    break;
                case SideDialogButtons.OkCustom:
                    UpdateButton(button1, buttonNames != null ? buttonNames[0] : Properties.Resources.OK, PlayFxDialogEventKind.Ok, true);
                    UpdateButton(button2, buttonNames != null ? buttonNames[1] : Properties.Resources.CANCEL, PlayFxDialogEventKind.Cancel);
                    if (button2 != null)
                        button2.Style = Application.Current.Resources["FBXButton"] as Style;
                    break;
            }
        }
    }
}
