// Stand-in for Syncfusion.Windows.Shared.UpDown (commercial Syncfusion.Shared.Wpf): a numeric up-down box. Its template
// (Themes/Generic.xaml) holds a TextBox and two repeat buttons; the value stays between MinValue and MaxValue and is
// shown with NumberDecimalDigits decimals.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// Numeric up-down box; ValueChanged is raised after every change of Value. A value that is set is kept between
    /// MinValue and MaxValue; changing the limits does not move the current value.
    /// </summary>
    public class UpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(UpDown),
            new PropertyMetadata(double.MinValue));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(UpDown),
            new PropertyMetadata(double.MaxValue));
        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register("NumberDecimalDigits", typeof(int), typeof(UpDown),
            new PropertyMetadata(2, (d, e) => ((UpDown)d).UpdateText()));

        /// <summary>
        /// Raised with this control and the old and new Value.
        /// </summary>
        public event PropertyChangedCallback ValueChanged;

        private TextBox textBox;

        static UpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(typeof(UpDown)));
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var ctrl = (UpDown)d;
            var v = (double?)value;
            if (v.HasValue)
                v = Math.Max(ctrl.MinValue, Math.Min(ctrl.MaxValue, v.Value));
            return v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (UpDown)d;
            ctrl.UpdateText();
            ctrl.ValueChanged?.Invoke(d, e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.LostFocus += (s, e) => Commit();
                textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            }
            var up = GetTemplateChild("PART_UpButton") as RepeatButton;
            if (up != null)
                up.Click += (s, e) => Step(1);
            var down = GetTemplateChild("PART_DownButton") as RepeatButton;
            if (down != null)
                down.Click += (s, e) => Step(-1);
            UpdateText();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Commit();
            else if (e.Key == Key.Up)
                Step(1);
            else if (e.Key == Key.Down)
                Step(-1);
            else
                return;
            e.Handled = true;
        }

        private void Step(double delta)
        {
            Commit();
            Value = (Value ?? 0) + delta;
        }

        /// <summary>
        /// Takes the typed text as the new Value; text that is not a number puts the current Value back.
        /// </summary>
        private void Commit()
        {
            double v;
            if (textBox != null && double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
                Value = v;
            UpdateText();
        }

        private void UpdateText()
        {
            if (textBox != null)
                textBox.Text = Value.HasValue ? Value.Value.ToString("F" + Math.Max(0, NumberDecimalDigits), CultureInfo.CurrentCulture) : "";
        }
    }
}
