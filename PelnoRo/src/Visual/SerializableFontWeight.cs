using System.Windows;

namespace PelnoRo.Visual
{
    /// <summary>
    /// FontWeight field of a visual object that XmlSerializer can store, as its OpenType weight;
    /// 0 (never set) reads as Normal.
    /// </summary>
    public struct SerializableFontWeight
    {
        public int Weight;

        public static implicit operator FontWeight(SerializableFontWeight w)
        {
            return w.Weight == 0 ? FontWeights.Normal : FontWeight.FromOpenTypeWeight(w.Weight);
        }

        public static implicit operator SerializableFontWeight(FontWeight w)
        {
            return new SerializableFontWeight() { Weight = w.ToOpenTypeWeight() };
        }
    }
}
