/*
 * Extends the Syncfusion ColorEdit with a ColorFixed property that mirrors Color, a hex text box
 * for RGB, clickable preset swatches, a palette mark placed by saturation and value, and a
 * gradient brush for the alpha slider. Changes come in two ways. The base control reports them
 * through BBColorEdit_ColorChanged, and outside code sets ColorFixed or calls SetColor. Both paths
 * copy the color across and then refresh the hue, mark, text and brush. They share the
 * updatingColor flag, so the writes one path makes do not start the other.
 */
using System;
using System.Linq;
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;

namespace BBCustomControls
{
    public class BBColorEdit : ColorEdit
    {
        public static readonly DependencyProperty ColorFixedProperty = DependencyProperty.Register("ColorFixed", typeof(Color), typeof(BBColorEdit), new PropertyMetadata(OnColorFixedChanged));

        private Ellipse ColorPalitteMark;
        private Border ColorPalitte;
        private Slider AlphaSlider;
        private TextBox ColorText;
        private StackPanel PredefinedColors;
        /// <summary>
        /// One-shot flag: only the first SizeChanged places the palette mark, once ActualWidth and
        /// ActualHeight are known. Later resizes leave the mark where it is.
        /// </summary>
        private bool sizeChanged;
        /// <summary>
        /// Set while one update path runs, so that ColorChanged or ColorFixed changes caused by its
        /// own writes return early.
        /// </summary>
        private bool updatingColor;

        [System.ComponentModel.TypeConverter(typeof(ColorConverter))]
        public Color ColorFixed
        {
            get { return (Color)GetValue(ColorFixedProperty); }
            set { SetValue(ColorFixedProperty, value); }
        }

        /// <summary>
		/// Alpha slider background
		/// </summary>
        public static readonly DependencyProperty BackgroundAFixedProperty = DependencyProperty.Register("BackgroundAFixed", typeof(Brush), typeof(BBColorEdit));

        /// <summary>
		/// Alpha slider background
		/// </summary>
        [System.ComponentModel.TypeConverter(typeof(BrushConverter))]
        public Brush BackgroundAFixed
        {
            get { return (Brush)GetValue(BackgroundAFixedProperty); }
            set { SetValue(BackgroundAFixedProperty, value); }
        }

        private static void OnColorFixedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as BBColorEdit;
            // Writes made by this class happen with updatingColor set and are ignored here. Any
            // other write goes through SetColor.
            if (!ctrl.updatingColor)
                ctrl.SetColor((Color)e.NewValue);
        }

        public BBColorEdit()
        {
            this.ColorChanged += new PropertyChangedCallback(BBColorEdit_ColorChanged);
            this.HChanged += new PropertyChangedCallback(BBColorEdit_HChanged);
            this.SizeChanged += new SizeChangedEventHandler(BBColorEdit_SizeChanged);
            this.GotFocus += new RoutedEventHandler(BBColorEdit_GotFocus);
        }

        void BBColorEdit_GotFocus(object sender, RoutedEventArgs e)
        {
            // Moves A and puts it back, so A goes through two changes but keeps its value. For
            // example, 0.95 becomes (1.05 % 1) = 0.05 and then 0.95 again. The guard makes any
            // ColorChanged raised meanwhile return early.
            updatingColor = true;
            float value = A;
            A = (A + 0.1f) % 1;
            A = value;
            updatingColor = false;
        }

        void BBColorEdit_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sizeChanged)
                return;
            UpdateHSV();
            sizeChanged = true;
        }

        private void BBColorEdit_HChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Hue 360 and hue 0 are the same color. When the value wraps from 360 to 0 it is put
            // back to 360, so it stays at the top of its range.
            if ((float)e.OldValue == 360.0f && (float)e.NewValue == 0.0f)
                H = 360.0f;
        }

        private void BBColorEdit_ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (updatingColor)
                return;

            updatingColor = true;

            float value = A;
            A = (A + 0.1f) % 1;
            A = value;

            ColorFixed = Color;

            UpdateHSV();
            SetColorText();
            UpdateBackgroundA();
            updatingColor = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ColorPalitte = GetTemplateChild("ColorPalitte") as Border;
            ColorPalitteMark = GetTemplateChild("ColorPalitteMark") as Ellipse;
            AlphaSlider = GetTemplateChild("AlphaSlider") as Slider;
            ColorText = GetTemplateChild("PART_ColorStringEditor_") as TextBox;
            PredefinedColors = GetTemplateChild("PredefinedColors") as StackPanel;

            // ColorText and PredefinedColors are used without a null check, so the template must
            // supply both. Every child of PredefinedColors must be a Rectangle with a
            // SolidColorBrush fill, for the casts in the click handler.
            ColorText.LostFocus += ColorText_LostFocus;

            foreach (var actChild in PredefinedColors.Children)
                ((Rectangle)actChild).MouseLeftButtonUp += new MouseButtonEventHandler(Rect_MouseLeftButtonUp);

            SetColorText();
        }

        private void SetColorText()
        {
            if (ColorText != null)
                ColorText.Text = String.Format("{0:X2}{1:X2}{2:X2}", ColorFixed.R, ColorFixed.G, ColorFixed.B);
        }

        private void ColorText_LostFocus(object sender, RoutedEventArgs e)
        {
            Color oldColor = Color;
            try
            {
                // Text that does not parse leaves oldColor as the current Color, so the input
                // reverts. A is saved and restored around the assignment, so typing a color keeps
                // the alpha.
                oldColor = (Color)ColorConverter.ConvertFromString("#" + ColorText.Text);
            }
            catch { }
            float value = A;
            Color = oldColor;
            A = value;
        }

        void Rect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Color color = ((sender as Rectangle).Fill as SolidColorBrush).Color;
            color.A = Color.A;
            SetColor(color);
        }

        private void UpdateHSV()
        {
            float h, s, v;
            ColorToHSV(System.Drawing.Color.FromArgb(255, ColorFixed.R, ColorFixed.G, ColorFixed.B), out h, out s, out v);
            
            H = h;

            if (ColorPalitte != null && ColorPalitteMark != null)
            {
                // Value sets the vertical position, with full value at the top, and saturation
                // sets the horizontal one. For example, v = 0.25 on a 200-pixel-high palette gives
                // Top 150, and s = 0.5 on a 100-pixel-wide palette gives Left 50.
                double val = (1 - v) * ColorPalitte.ActualHeight;
                ColorPalitteMark.SetValue(Canvas.TopProperty, val);
                val = s * ColorPalitte.ActualWidth;
                ColorPalitteMark.SetValue(Canvas.LeftProperty, val);
            }
        }

        private void UpdateBackgroundA()
        {
            Color actualColor = ColorFixed;
            actualColor.A = 0;
            Color zeroColor = ColorFixed;
            zeroColor.A = 255;
            BackgroundAFixed = new LinearGradientBrush(actualColor, zeroColor, 0);
        }

        public void SetColor(Color color)
        {
            updatingColor = true;
            // A is set to 1 if it was 0 and to 0 otherwise before Color is assigned. The
            // ColorChanged this causes returns early on the guard, so ColorFixed and the display
            // are updated here.
            A = (A == 0) ? 1 : 0;
            Color = color;
            ColorFixed = color;
            UpdateHSV();
            SetColorText();
            UpdateBackgroundA();
            updatingColor = false;
        }

        public static void ColorToHSV(System.Drawing.Color color, out float hue, out float saturation, out float value)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            hue = color.GetHue();
            // Black gets saturation 0, which avoids dividing by zero. For example, R 200, G 100, B
            // 50 gives s = 1 - 50/200 = 0.75 and v = 200/255, about 0.78. GetHue gives the hue in
            // degrees.
            saturation = (max == 0) ? 0 : 1f - (1f * min / max);
            value = max / 255f;
        }
    }
}
