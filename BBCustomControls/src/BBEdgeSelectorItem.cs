/*
 * Defines a Button subclass that carries a selected flag plus brushes and alignments for a
 * selected, hovered and check-mark look. The static constructor points WPF at a default style
 * keyed to this type. Every other member is a dependency property with a plain CLR wrapper. The
 * class adds no behaviour of its own, so these values matter only to a style, template or binding
 * that reads them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.Windows.Shared;

namespace BBCustomControls
{
    /// <summary>
    /// BBEdgeSelectorItem
    /// </summary>
    public class BBEdgeSelectorItem : Button
    {
        #region DependencyProperties  

        /// <summary>
        /// Registered without metadata, so each property starts at its type's default: false for
        /// Selected, null for the brushes, Top for CheckVerticalAlignment and Left for
        /// CheckHorizontalAlignment.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(BBEdgeSelectorItem));
        public static readonly DependencyProperty ForegroundSelectedProperty = DependencyProperty.Register("ForegroundSelected", typeof(Brush), typeof(BBEdgeSelectorItem));
        public static readonly DependencyProperty ForegroundHoverProperty = DependencyProperty.Register("ForegroundHover", typeof(Brush), typeof(BBEdgeSelectorItem));
        public static readonly DependencyProperty CheckForegroundProperty = DependencyProperty.Register("CheckForeground", typeof(Brush), typeof(BBEdgeSelectorItem));
        public static readonly DependencyProperty CheckVerticalAlignmentProperty = DependencyProperty.Register("CheckVerticalAlignment", typeof(VerticalAlignment), typeof(BBEdgeSelectorItem));
        public static readonly DependencyProperty CheckHorizontalAlignmentProperty = DependencyProperty.Register("CheckHorizontalAlignment", typeof(HorizontalAlignment), typeof(BBEdgeSelectorItem));
        #endregion


        static BBEdgeSelectorItem()
        {
            // Without this override the control would keep Button's style key and render with
            // Button's theme look instead of a style declared for BBEdgeSelectorItem.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BBEdgeSelectorItem), new FrameworkPropertyMetadata(typeof(BBEdgeSelectorItem)));
        }

        /// <summary>
        /// Bindable and Category only tell designers to offer the property for binding and to list
        /// it under Appearance; they do not change runtime behaviour.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public bool Selected
        {
            // Treats a null stored value as false before unboxing, so the getter returns false
            // instead of throwing.
            get { return GetValue(BBEdgeSelectorItem.SelectedProperty) != null && (bool)GetValue(BBEdgeSelectorItem.SelectedProperty); }
            set { SetValue(BBEdgeSelectorItem.SelectedProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Brush ForegroundSelected
        {
            get { return GetValue(BBEdgeSelectorItem.ForegroundSelectedProperty) as Brush; }
            set { SetValue(BBEdgeSelectorItem.ForegroundSelectedProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Brush ForegroundHover
        {
            get { return GetValue(BBEdgeSelectorItem.ForegroundHoverProperty) as Brush; }
            set { SetValue(BBEdgeSelectorItem.ForegroundHoverProperty, value); }
        }


        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public Brush CheckForeground
        {
            get { return GetValue(BBEdgeSelectorItem.CheckForegroundProperty) as Brush; }
            set { SetValue(BBEdgeSelectorItem.CheckForegroundProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public VerticalAlignment CheckVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(CheckVerticalAlignmentProperty); }
            set { SetValue(CheckVerticalAlignmentProperty, value); }
        }

        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Category("Appearance")]
        public HorizontalAlignment CheckHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(CheckHorizontalAlignmentProperty); }
            set { SetValue(CheckHorizontalAlignmentProperty, value); }
        }
    }
}
