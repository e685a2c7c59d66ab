using System;
using System.Windows.Input;

namespace PrideVex
{
    /// <summary>
    /// A hotkey: a Windows virtual-key code (keyboard key or mouse button) with its modifiers.
    /// VKey 0 is the empty gesture. The text form, from ToString and KeyGestureToString, is
    /// "Ctrl+Alt+Shift+Key" and is read back by StringToKeyGesture.
    /// </summary>
    public class BBKeyGesture
    {
        public int VKey { get; private set; }

        public ModifierKeys Modifiers { get; private set; }

        /// <summary>
        /// A key without modifiers is refused (NotSupportedException) unless allowKeyOnly is set.
        /// </summary>
        public BBKeyGesture(int vkey, ModifierKeys modifiers, bool allowKeyOnly)
        {
            if (vkey != 0 && modifiers == ModifierKeys.None && !allowKeyOnly)
                throw new NotSupportedException("A key without modifiers is not allowed");
            VKey = vkey;
            Modifiers = vkey == 0 ? ModifierKeys.None : modifiers;
        }

        public static int MouseButtonToVirtualKey(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return (int)BBMouseButton.VK_LBUTTON;
                case MouseButton.Right:
                    return (int)BBMouseButton.VK_RBUTTON;
                case MouseButton.Middle:
                    return (int)BBMouseButton.VK_MBUTTON;
                case MouseButton.XButton1:
                    return (int)BBMouseButton.VK_XBUTTON1;
                case MouseButton.XButton2:
                    return (int)BBMouseButton.VK_XBUTTON2;
            }
            return 0;
        }

        /// <summary>
        /// Reads the text form; an empty or unreadable text gives the empty gesture.
        /// </summary>
        public static BBKeyGesture StringToKeyGesture(string str)
        {
            try
            {
                if (!string.IsNullOrEmpty(str))
                {
                    string[] parts = str.Split('+');
                    ModifierKeys modifiers = ModifierKeys.None;
                    for (int i = 0; i < parts.Length - 1; i++)
                    {
                        switch (parts[i].Trim())
                        {
                            case "Ctrl":
                                modifiers |= ModifierKeys.Control;
                                break;
                            case "Alt":
                                modifiers |= ModifierKeys.Alt;
                                break;
                            case "Shift":
                                modifiers |= ModifierKeys.Shift;
                                break;
                        }
                    }
                    string keyName = parts[parts.Length - 1].Trim();
                    int vkey;
                    if (Enum.TryParse(keyName, out BBMouseButton mouseButton))
                        vkey = (int)mouseButton;
                    else
                        vkey = KeyInterop.VirtualKeyFromKey((Key)Enum.Parse(typeof(Key), keyName));
                    return new BBKeyGesture(vkey, modifiers, true);
                }
            }
            catch
            {
            }
            return new BBKeyGesture(0, ModifierKeys.None, false);
        }

        public static string KeyGestureToString(BBKeyGesture gesture)
        {
            return gesture == null ? "" : gesture.ToString();
        }

        /// <summary>
        /// Display text, for example "Ctrl+Alt+F9"; empty for the empty gesture.
        /// </summary>
        public override string ToString()
        {
            if (VKey == 0)
                return "";
            string text = "";
            if ((Modifiers & ModifierKeys.Control) != 0)
                text += "Ctrl+";
            if ((Modifiers & ModifierKeys.Alt) != 0)
                text += "Alt+";
            if ((Modifiers & ModifierKeys.Shift) != 0)
                text += "Shift+";
            if (Enum.IsDefined(typeof(BBMouseButton), VKey))
                return text + ((BBMouseButton)VKey).ToString();
            return text + KeyInterop.KeyFromVirtualKey(VKey).ToString();
        }
    }
}
