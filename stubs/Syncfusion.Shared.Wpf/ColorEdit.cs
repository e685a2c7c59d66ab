// Stand-in for Syncfusion.Windows.Shared.ColorEdit (commercial Syncfusion.Shared.Wpf): keeps Color, its alpha A (0..1)
// and a hue H, raising ColorChanged and HChanged. It has no template of its own; subclasses bring theirs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// Colour editor base: setting A changes the alpha of Color, and setting Color sets A from its alpha.
    /// </summary>
    public class ColorEdit : Control
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorEdit),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChangedStatic));
        public static readonly DependencyProperty AProperty = DependencyProperty.Register("A", typeof(float), typeof(ColorEdit),
            new FrameworkPropertyMetadata(1f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAChanged));
        public static readonly DependencyProperty HProperty = DependencyProperty.Register("H", typeof(float), typeof(ColorEdit),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorEdit)d).HChanged?.Invoke(d, e)));

        public event PropertyChangedCallback ColorChanged;
        public event PropertyChangedCallback HChanged;

        private bool syncing;

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public float A
        {
            get { return (float)GetValue(AProperty); }
            set { SetValue(AProperty, value); }
        }

        public float H
        {
            get { return (float)GetValue(HProperty); }
            set { SetValue(HProperty, value); }
        }

        private static void OnColorChangedStatic(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (ColorEdit)d;
            if (!ctrl.syncing)
            {
                ctrl.syncing = true;
                ctrl.A = ctrl.Color.A / 255f;
                ctrl.syncing = false;
            }
            ctrl.ColorChanged?.Invoke(d, e);
        }

        private static void OnAChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (ColorEdit)d;
            if (ctrl.syncing)
                return;
            ctrl.syncing = true;
            Color color = ctrl.Color;
            color.A = (byte)(System.Math.Max(0f, System.Math.Min(1f, ctrl.A)) * 255 + 0.5f);
            ctrl.Color = color;
            ctrl.syncing = false;
        }
    }
}
