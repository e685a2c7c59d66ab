/*
 * Declares the ReserveScrollbarSpace attached bool, false by default and with no change callback;
 * any effect comes from styles or templates that read it.
 */
using System.Windows;

namespace BBCustomControls
{
    public static class ScrollBarProps
    {
        public static readonly DependencyProperty ReserveScrollbarSpaceProperty = DependencyProperty.RegisterAttached(
            "ReserveScrollbarSpace",
            typeof(bool),
            typeof(ScrollBarProps),
            new PropertyMetadata(false)
            );

        public static bool GetReserveScrollbarSpace(DependencyObject obj)
        {
            return (bool)obj.GetValue(ReserveScrollbarSpaceProperty);
        }

        public static void SetReserveScrollbarSpace(DependencyObject obj, bool value)
        {
            obj.SetValue(ReserveScrollbarSpaceProperty, value);
        }
    }
}
