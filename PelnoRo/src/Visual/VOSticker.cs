/*
 * A sticker visual object that stores an animation flag, an optional sound source path and a
 * linked sound object id. Its source image is either set directly or, when unset, read from the
 * Owner, and its final image always comes from the Owner. It reports its own type and localized
 * name to the base class.
 */
using PrideVex;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace PelnoRo.Visual
{
    public class VOSticker : VOBase
    {
        public bool IsAnimated;
        public string SoundSourcePath;

        /// <summary>
        /// XmlIgnore keeps this and the image members out of XML serialization, so they must be
        /// restored by other means after loading.
        /// </summary>
        [XmlIgnore]
        internal string SourceImageFilePath;

        [XmlIgnore]
        private BitmapSource _sourceImage;
        [XmlIgnore]
        public BitmapSource SourceImage
        {
            // An image set on this sticker wins over the Owner's image, and the result is null
            // when neither exists.
            get
            {
                if (_sourceImage != null)
                    return _sourceImage;

                return Owner?.SourceImage;
            }
            set
            {
                _sourceImage = value;
            }
        }

        /// <summary>
        /// Only a BitmapImage that has a UriSource yields a path. Other bitmap sources, or an image
        /// with no URI, give null.
        /// </summary>
        public string GetSourceImagePath()
        {
            if (SourceImage is BitmapImage && (SourceImage as BitmapImage).UriSource != null)
                return (SourceImage as BitmapImage).UriSource.LocalPath;

            return null;
        }

        /// <summary>
        /// Nothing is stored here, so the value is null whenever there is no Owner.
        /// </summary>
        [XmlIgnore]
        public BitmapSource FinalImage { get { return Owner?.FinalImage; } }

        public long SoundObjectId = -1;

        #region Overrides

        protected override VOType GetVOType()
        {
            return VOType.VOSticker;
        }

        protected override string GetTypeName()
        {
            return Properties.Resources.Sticker;
        }

        #endregion
    }
}
