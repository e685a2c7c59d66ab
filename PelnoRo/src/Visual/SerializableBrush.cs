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

        /// <summary>
        /// The edit controls compare a stored brush with their own by reference
        /// (VOTextBoxControl.HasChanged): that compares the brush held, not this wrapper.
        /// </summary>
        public static bool operator ==(SerializableBrush a, object b)
        {
            SerializableBrush other = b as SerializableBrush;
            return ReferenceEquals(ReferenceEquals(a, null) ? null : a.brush, ReferenceEquals(other, null) ? b : other.brush);
        }

        public static bool operator !=(SerializableBrush a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return brush == null ? 0 : brush.GetHashCode();
        }
    }
}
