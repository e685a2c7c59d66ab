/*
 * Turns a TextBox into a hot-key recorder. Key presses and extra mouse buttons are intercepted in
 * the preview handlers, reduced to a virtual-key code and passed to SetValue(int), which combines
 * them with the modifiers held at that moment into a BBKeyGesture. Assigning Value stores the
 * gesture and raises the bubbling ValueChanged event, and the dependency-property callback
 * rewrites the text from the gesture. While only modifiers are held the text shows a prefix such
 * as "Ctrl+", and a key release puts the gesture text back.
 */
using System;
using System.Collections.Generic;
using PrideVex;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BBCustomControls
{
    /// <summary>
    /// BBHotKey
    /// </summary>
    public class BBHotKey : TextBox
    {
        public static readonly DependencyProperty AllowKeyOnlyProperty = DependencyProperty.Register("AllowKeyOnly", typeof(bool), typeof(BBHotKey));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(BBKeyGesture), typeof(BBHotKey),
                                    new PropertyMetadata(null, DepValueChanged));
       

        /// <summary>
        /// Hides the caret and selection highlight, since the caret colour has zero alpha, and
        /// starts with an empty gesture of key 0 and no modifiers. The base writes are needed
        /// because these names are shadowed on this class.
        /// </summary>
        public BBHotKey()
        {

            base.TextWrapping = TextWrapping.NoWrap;
            base.CaretBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#00FFFFFF"));
            base.SelectionOpacity = 0;
            this.Value = new BBKeyGesture(0, ModifierKeys.None, false);
        }


        /// <summary>
        /// This and the three properties below shadow the TextBox members with plain
        /// auto-properties hidden from designers and serialization. Assignments through a BBHotKey
        /// reference land here and never reach the TextBox, while the class itself writes the real
        /// ones through base.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new String Text
        {
            set;
            get;
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new TextWrapping TextWrapping
        {
            set;
            get;
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new Brush CaretBrush
        {
            set;
            get;
        }

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public new double SelectionOpacity
        {
            set;
            get;
        }

        /// <summary>
        /// Keys currently held down. A key is added on its first press and removed on release, so
        /// auto-repeated key-down events for a held key are swallowed without being processed
        /// again.
        /// </summary>
        private List<Key> lockedKeys = new List<Key>();
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            // Tab and Shift+Tab stay unhandled so focus navigation still works. Letting a lone
            // Shift through keeps Shift+Tab possible, whereas Ctrl+Tab is captured.
            if (key == Key.Tab && (Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift))
                return;
            if ((key == Key.LeftShift || key == Key.RightShift) && Keyboard.Modifiers == ModifierKeys.Shift)
                return;

            // Every other key is consumed, so nothing is typed into the box and the TextBox's own
            // key handling never runs.
            e.Handled = true;

            if (lockedKeys.Contains(key))
                return;
            lockedKeys.Add(key);

           
            SetValue(KeyInterop.VirtualKeyFromKey(key));

        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Print Screen is also recorded on release, so a release alone is enough to capture
            // it.
            if (e.Key == Key.Snapshot)
                SetValue(KeyInterop.VirtualKeyFromKey(e.Key));
            
            e.Handled = true;

            // Refreshing from Value on each release replaces a modifier prefix. For example, after
            // Ctrl is released with no key pressed, the text returns to the empty gesture's
            // string.
            SetHotKeyText();
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            lockedKeys.Remove(key);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Left and right clicks keep their normal focus and context-menu behaviour; other
            // buttons are mapped to a virtual-key code and recorded like a key.
            if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
                return;

            e.Handled = true;

            int key = BBKeyGesture.MouseButtonToVirtualKey(e.ChangedButton);

            SetValue(key);
        }

        private bool IsModifierKey(int vkey)
        {
            return vkey == KeyInterop.VirtualKeyFromKey(Key.LeftShift) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.RightShift) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.LeftCtrl) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.RightCtrl) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.LeftAlt) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.RightAlt) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.LWin) ||
             vkey == KeyInterop.VirtualKeyFromKey(Key.RWin);
        }
        /// <summary>
        /// Modifier keys count as no key. A real key with modifiers builds a full gesture: holding
        /// Ctrl and pressing K gives key 0x4B with Control. If the constructor throws, the
        /// combination is marked bad. A bad combination, a missing key or missing modifiers resets
        /// Value to the empty gesture. With only modifiers held, the text then shows their prefix
        /// in Ctrl, Alt, Shift order, and Windows keys add nothing. With only a key held, a
        /// key-only gesture using AllowKeyOnly is tried. Any other exception also leaves the empty
        /// gesture.
        /// </summary>
        private void SetValue(int vkey)
        {
            try
            {
                if (IsModifierKey(vkey))
                {
                    vkey = 0;
                }


                bool BadKeys = false;
                if ((vkey != 0) && ((int)Keyboard.Modifiers != 0))
                {
                    try
                    {
                        Value = new BBKeyGesture(vkey, Keyboard.Modifiers, false);
                    }
                    catch
                    {
                        BadKeys = true;
                    }
                }


                if (BadKeys || vkey == 0 || ((int)System.Windows.Input.Keyboard.Modifiers) == 0)
                {
                    Value = new BBKeyGesture(0, ModifierKeys.None, false);


                    if (!BadKeys && ((int)System.Windows.Input.Keyboard.Modifiers) != 0)
                    {
                        // The prefix is written after Value is reset, because that reset rewrites
                        // the text through DepValueChanged and would otherwise erase it.
                        base.Text = "";
                        if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                            base.Text += "Ctrl+";
                        if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                            base.Text += "Alt+";
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                            base.Text += "Shift+";
                    }
                    else
                        if (!BadKeys && vkey != 0)
                            Value = new BBKeyGesture(vkey, ModifierKeys.None, AllowKeyOnly);
                }
                else
                {
                    Value = new BBKeyGesture(vkey, Keyboard.Modifiers, false);
                }

            }
            catch
            {
                Value = new BBKeyGesture(0, ModifierKeys.None, false);
            }
        }
        protected void SetHotKeyText()
        {
            base.Text = Value == null ? "" : Value.ToString();
        }

        [System.ComponentModel.Category("Miscellaneous")]
        [System.ComponentModel.Description("Sets Hotkey value")]
        [System.ComponentModel.DisplayName("Value")]
        public BBKeyGesture Value
        {
            set
            {
                // Only VKey and Modifiers are compared, so a gesture equal in both is neither
                // stored nor announced.
                if (Value== null || value.VKey != Value.VKey || value.Modifiers != Value.Modifiers)
                {
                    // Writes that go straight to ValueProperty, such as from a binding, skip this
                    // setter and raise no ValueChanged. The text refresh through DepValueChanged
                    // still happens in both cases.
                    SetValue(ValueProperty, value);
                    RoutedEventArgs a = new RoutedEventArgs(ValueChangedEvent);


                    this.RaiseEvent(a);
                }
            }
            get
            {
                return GetValue(ValueProperty) as BBKeyGesture;
            }
        }


        /// <summary>
        /// Bubbles, so a handler on any ancestor element can observe changes.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged",
                                                                                        RoutingStrategy.Bubble,
                                                                                        typeof(RoutedEventHandler),
                                                                                        typeof(BBHotKey));

        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }


        [System.ComponentModel.Category("Miscellaneous")]
        [System.ComponentModel.Description("Allow Key only")]
        [System.ComponentModel.DisplayName("AllowKeyOnly")]
        public bool AllowKeyOnly
        {
            set { SetValue(AllowKeyOnlyProperty, value); }
            get { return (bool)GetValue(AllowKeyOnlyProperty); }
        }


        /// <summary>
        /// Runs for every change of ValueProperty, however it was set, and keeps the displayed text
        /// in step with the stored gesture.
        /// </summary>
        private static void DepValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BBHotKey b = d as BBHotKey;
            b.SetHotKeyText();
        }

    }
}
