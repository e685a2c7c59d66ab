/*
 * Declares four attached properties with getters and setters for use from XAML. InnerOpacity
 * defaults to 1, IsFocusedBorder and IsHoverSelector default to true, and InnerCornerRadius has no
 * given default. None has a change callback, so setting one does nothing by itself; any effect
 * comes from styles or templates that read it.
 */
using System.Windows;

namespace BBCustomControls
{
    public static class BBExtraProps
    {
        public static readonly DependencyProperty InnerOpacityProperty = DependencyProperty.RegisterAttached(
            "InnerOpacity",
            typeof(double),
            typeof(BBExtraProps),
            new PropertyMetadata(1d)
            );

        public static readonly DependencyProperty IsFocusedBorderProperty = DependencyProperty.RegisterAttached(
            "IsFocusedBorder",
            typeof(bool),
            typeof(BBExtraProps),
            new PropertyMetadata(true)
            );

        public static readonly DependencyProperty IsHoverSelectorProperty = DependencyProperty.RegisterAttached(
            "IsHoverSelector",
            typeof(bool),
            typeof(BBExtraProps),
            new PropertyMetadata(true)
            );

        /// <summary>
        /// No metadata is given, so the default is a CornerRadius of zero on every corner.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(CornerRadiusConverter))]
        public static readonly DependencyProperty InnerCornerRadiusProperty = DependencyProperty.RegisterAttached(
            "InnerCornerRadius",
            typeof(CornerRadius),
            typeof(BBExtraProps)
            );

        /// <summary>
        /// The cast relies on SetValue, which rejects values of the wrong type, so the stored value
        /// always has the registered type.
        /// </summary>
        public static double GetInnerOpacity(DependencyObject obj)
        {
            return (double)obj.GetValue(InnerOpacityProperty);
        }

        public static void SetInnerOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(InnerOpacityProperty, value);
        }

        public static bool GetIsFocusedBorder(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedBorderProperty);
        }

        public static void SetIsFocusedBorder(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedBorderProperty, value);
        }

        public static bool GetIsHoverSelector(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHoverSelectorProperty);
        }

        public static void SetIsHoverSelector(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHoverSelectorProperty, value);
        }

        public static CornerRadius GetInnerCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(InnerCornerRadiusProperty);
        }

        public static void SetInnerCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(InnerCornerRadiusProperty, value);
        }
    }
}
