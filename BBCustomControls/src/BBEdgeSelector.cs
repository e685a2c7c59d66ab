/*
 * Provides a WPF control for picking one of eight positions, named after corners and side
 * midpoints, through buttons in its template. The static constructor makes WPF use this type's own
 * theme style, and OnApplyTemplate finds eight named Buttons and routes their clicks to
 * OnButtonClick. OnButtonClick maps the clicked button to a BBEdgeSelectorEdge value and assigns
 * Edge. Assigning Edge through its property setter stores the value and then raises the bubbling
 * ValueChanged routed event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System;

namespace BBCustomControls
{
    public class BBEdgeSelector : Control
    {
        /// <summary>
        /// Registered without metadata, so ForegroundDisabled reads as null until a style, binding
        /// or caller sets it; BackgroundDisabled below behaves the same way.
        /// </summary>
        public static readonly DependencyProperty ForegroundDisabledProperty =
          DependencyProperty.Register("ForegroundDisabled", typeof(Brush), typeof(BBEdgeSelector));

        [Bindable(true)]
        [Category("Appearance")]
        public Brush ForegroundDisabled
        {
            get { return GetValue(ForegroundDisabledProperty) as Brush; }
            set { SetValue(ForegroundDisabledProperty, value); }
        }

        public static readonly DependencyProperty BackgroundDisabledProperty =
         DependencyProperty.Register("BackgroundDisabled", typeof(Brush), typeof(BBEdgeSelector));

        [Bindable(true)]
        [Category("Appearance")]
        public Brush BackgroundDisabled
        {
            get { return GetValue(BackgroundDisabledProperty) as Brush; }
            set { SetValue(BackgroundDisabledProperty, value); }
        }


        /// <summary>
        /// Bubbling routed event, so handlers on ancestors of the selector receive it too; it
        /// carries no data, and listeners read Edge to get the new value.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BBEdgeSelector));
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Registered without metadata, so an unset Edge holds the enum's default value.
        /// </summary>
        public static readonly DependencyProperty EdgeProperty =
        DependencyProperty.Register("Edge", typeof(BBEdgeSelectorEdge), typeof(BBEdgeSelector));
        [Category("Miscellaneous"), Description("Sets Edge value"), DisplayName("Edge")]
        public BBEdgeSelectorEdge Edge
        {
            get
            {
                // Returns LeftTop when the stored value equals null; otherwise it unboxes the
                // stored enum.
                if (GetValue(EdgeProperty).Equals(null))
                    return BBEdgeSelectorEdge.LeftTop;
                else
                    return ((BBEdgeSelectorEdge)GetValue(EdgeProperty));
            }
            // ValueChanged is raised on every assignment through this setter, even when the value
            // does not change; a binding update or a direct SetValue call goes around the wrapper
            // and raises no event.
            set
            {
                this.SetValue(EdgeProperty, value);
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
            }
        }
        static BBEdgeSelector()
        {
            // Makes WPF look up the theme style keyed to this type, which is where the template
            // with the eight named buttons has to come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BBEdgeSelector), new FrameworkPropertyMetadata(typeof(BBEdgeSelector)));
        }

        public override void OnApplyTemplate()
        {
            // The template must hold Buttons with all eight names: a missing part, or one of
            // another type, yields null here, and the Click subscription below then throws.
            Button LeftTop = Template.FindName("LeftTop", this) as Button;
            Button CenterTop = Template.FindName("CenterTop", this) as Button;
            Button RightTop = Template.FindName("RightTop", this) as Button;
            Button LeftCenter = Template.FindName("LeftCenter", this) as Button;
            Button RightCenter = Template.FindName("RightCenter", this) as Button;
            Button LeftBottom = Template.FindName("LeftBottom", this) as Button;
            Button CenterBottom = Template.FindName("CenterBottom", this) as Button;
            Button RightBottom = Template.FindName("RightBottom", this) as Button;
            // All eight buttons share one handler, which tells them apart by reference.
            LeftTop.Click += OnButtonClick;
            CenterTop.Click += OnButtonClick;
            RightTop.Click += OnButtonClick;
            LeftCenter.Click += OnButtonClick;
            RightCenter.Click += OnButtonClick;
            LeftBottom.Click += OnButtonClick;
            CenterBottom.Click += OnButtonClick;
            RightBottom.Click += OnButtonClick;


        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {

            // Looks the buttons up again instead of keeping them from OnApplyTemplate, then
            // compares sender by reference. For example, a click on the RightBottom button sets
            // Edge to RightBottom and raises ValueChanged once, and a sender that matches none of
            // the eight leaves Edge unchanged.
            Button LeftTop = Template.FindName("LeftTop", this) as Button;
            Button CenterTop = Template.FindName("CenterTop", this) as Button;
            Button RightTop = Template.FindName("RightTop", this) as Button;
            Button LeftCenter = Template.FindName("LeftCenter", this) as Button;
            Button RightCenter = Template.FindName("RightCenter", this) as Button;
            Button LeftBottom = Template.FindName("LeftBottom", this) as Button;
            Button CenterBottom = Template.FindName("CenterBottom", this) as Button;
            Button RightBottom = Template.FindName("RightBottom", this) as Button;
            if (sender == LeftTop)
            {
                Edge = BBEdgeSelectorEdge.LeftTop;
            }

            if (sender == CenterTop)
            {
                Edge = BBEdgeSelectorEdge.CenterTop;
            }


            if (sender == RightTop)
            {
                Edge = BBEdgeSelectorEdge.RightTop;
            }

            if (sender == LeftCenter)
            {
                Edge = BBEdgeSelectorEdge.LeftCenter;
            }

            if (sender == RightCenter)
            {
                Edge = BBEdgeSelectorEdge.RightCenter;
            }
            if (sender == LeftBottom)
            {
                Edge = BBEdgeSelectorEdge.LeftBottom;
            }




            if (sender == CenterBottom)
            {
                Edge = BBEdgeSelectorEdge.CenterBottom;
            }


            if (sender == RightBottom)
            {
                Edge = BBEdgeSelectorEdge.RightBottom;
            }
        }
    }
}
