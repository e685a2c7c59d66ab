/*
 * Lets a slider jump to the clicked point and keep dragging from there. Setting the
 * MoveToPointOnDrag attached property adds a preview mouse-down handler. The handler sets Value
 * from the click position, then raises a mouse-down on the track's thumb.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace BBCustomControls
{
    public class SliderTools : DependencyObject
    {
        public static readonly DependencyProperty MoveToPointOnDragProperty =
            DependencyProperty.RegisterAttached(
                "MoveToPointOnDrag",
                typeof(bool),
                typeof(SliderTools),
                new PropertyMetadata()
                {
                    PropertyChangedCallback = (o, e) =>
                    {
                        Slider sldr = (Slider)o;

                        // The handler is removed before it may be added, so setting true
                        // repeatedly never subscribes twice, and false unsubscribes. The cast
                        // throws for anything that is not a Slider.
                        sldr.PreviewMouseLeftButtonDown -= Slider_PreviewMouseLeftButtonDown;
                        if ((bool)e.NewValue)
                        {
                            sldr.PreviewMouseLeftButtonDown += Slider_PreviewMouseLeftButtonDown;
                        }
                    }
                });

        public static bool GetMoveToPointOnDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(MoveToPointOnDragProperty);
        }

        public static void SetMoveToPointOnDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(MoveToPointOnDragProperty, value);
        }

        private static void Slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseButtonEventArgs newEvent;
            Slider sldr = sender as Slider;
            Track tr = sldr.Template.FindName("PART_Track", sldr) as Track;

            if (tr != null)
            {
                double value = sldr.Value;
                Border ob = sldr.Template.FindName("OuterBorder", sldr) as Border;
                if (sldr.Orientation == Orientation.Horizontal)
                {
                    // Turns the click position into a fraction of the track, skipping
                    // OuterBorder's margins when the template has one. For example, width 210,
                    // margins 5 and 5, and a click at X 105 give (105 - 5) / 200 = 0.5. Vertical
                    // sliders measure from the bottom.
                    value = (e.GetPosition(sldr).X - (ob != null ? ob.Margin.Left : 0)) / (sldr.ActualWidth - (ob != null ? ob.Margin.Left + ob.Margin.Right : 0));
                }
                else
                {
                    value = 1 - (e.GetPosition(sldr).Y - (ob != null ? ob.Margin.Top : 0)) / (sldr.ActualHeight - (ob != null ? ob.Margin.Top + ob.Margin.Bottom : 0));
                }
                // With Minimum 0 and Maximum 10, a fraction of 0.5 gives Value 5. The fraction is
                // not clamped, and the slider coerces out-of-range results to Minimum or Maximum.
                sldr.Value = sldr.Minimum + value * (sldr.Maximum - sldr.Minimum);

                newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
                newEvent.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
                newEvent.Source = sldr;
                // Queued at Input priority rather than raised at once, so the thumb gets its
                // mouse-down after the current event has finished routing.
                sldr.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    tr.Thumb.RaiseEvent(newEvent);
                }));
            }
        }
    }
}
