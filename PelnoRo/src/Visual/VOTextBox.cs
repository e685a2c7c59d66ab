/*
 * A text visual object holding the text as RTF together with font, alignment, brushes, corner
 * radius, padding, border and shadow settings, plus a timeline header string. Brush and font style
 * values use serializable wrapper types so the whole object can be persisted.
 */
using PrideVex;
using System.Drawing;
using System.Windows;
using System.Windows.Media;

namespace PelnoRo.Visual
{
    public class VOTextBox : VOBase
    {
        /// <summary>
        /// The full text content with its formatting, stored as an RTF string.
        /// </summary>
        public string TextRtf;

        public string FontFamily;
        public double FontSize;
        public SerializableFontStyle FontStyle;
        public SerializableFontWeight FontWeight;

        public VerticalAlignment VerticalAlignment;
        public HorizontalAlignment HorizontalAlignment;

        public SerializableBrush Foreground;
        public SerializableBrush Background;

        public CornerRadius CornerRadius;
        public Thickness Padding;

        public SerializableBrush BorderBrush;
        public Thickness BorderThickness;

        public bool TextShadow;
        public string TimelineHeader;

        #region Overrides

        protected override VOType GetVOType()
        {
            return VOType.VOTextBox;
        }

        protected override string GetTypeName()
        {
            return Properties.Resources.Text;
        }

        #endregion
    }
}
