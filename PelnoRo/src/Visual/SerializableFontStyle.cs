using System.Windows;

namespace PelnoRo.Visual
{
    /// <summary>
    /// FontStyle field of a visual object that XmlSerializer can store, by name ("Normal",
    /// "Italic", "Oblique"); no name reads as Normal.
    /// </summary>
    public struct SerializableFontStyle
    {
        public string Style;

        public static implicit operator FontStyle(SerializableFontStyle s)
        {
            return s.Style == null ? FontStyles.Normal : (FontStyle)new FontStyleConverter().ConvertFromInvariantString(s.Style);
        }

        public static implicit operator SerializableFontStyle(FontStyle s)
        {
            return new SerializableFontStyle() { Style = s.ToString() };
        }
    }
}
