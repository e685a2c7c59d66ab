using System.Windows.Media;
using System.Xml.Serialization;

namespace PelnoRo.Visual
{
    /// <summary>
    /// Brush field of a visual object that XmlSerializer can store: the brush is kept as its text
    /// form (for a SolidColorBrush "#AARRGGBB") and converts to and from Brush implicitly.
    /// </summary>
    public class SerializableBrush
    {
        private Brush brush;

        public string Value
        {
            get { return brush == null ? null : brush.ToString(); }
            set { brush = value == null ? null : new BrushConverter().ConvertFromString(value) as Brush; }
        }

        public static implicit operator Brush(SerializableBrush b)
        {
            return b == null ? null : b.brush;
        }

        public static implicit operator SerializableBrush(Brush b)
        {
            return b == null ? null : new SerializableBrush() { brush = b };
        }
    }
}
