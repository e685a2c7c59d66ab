/*
 * A user control whose Color dependency property raises a bubbling ColorChanged routed event
 * whenever its value changes, so parent elements can handle it with AddHandler. IsEditorOpen is a
 * plain bool property, false by default, with no change handling here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BBCustomControls
{
    public class BBColorPicker : UserControl
    {
        #region Properties

        public event RoutedEventHandler ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        public bool IsEditorOpen
        {
            get { return (bool)GetValue(IsEditorOpenProperty); }
            set { SetValue(IsEditorOpenProperty, value); }
        }

        [System.ComponentModel.TypeConverter(typeof(ColorConverter))]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        #endregion

        #region Attached properties and events

        public static readonly DependencyProperty IsEditorOpenProperty = DependencyProperty.Register("IsEditorOpen", typeof(bool), typeof(BBColorPicker), new PropertyMetadata(false));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(BBColorPicker), new PropertyMetadata(OnColorChanged));

        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BBColorPicker));
        
        /// <summary>
        /// Runs for every actual change of Color, including changes made by bindings. The event
        /// carries neither the old nor the new value, so handlers read Color from the control.
        /// </summary>
        private static void OnColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as BBColorPicker;
            RoutedEventArgs newEventArgs = new RoutedEventArgs(BBColorPicker.ColorChangedEvent);
            ctrl.RaiseEvent(newEventArgs);
        }
        #endregion
    }
}
