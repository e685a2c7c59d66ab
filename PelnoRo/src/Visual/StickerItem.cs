/*
 * Plain data holder of three public string fields, with no behavior.
 */
namespace PelnoRo.Visual
{
    public class StickerItem
    {
        public string OriginUrl;
        public string FileName;
        public string Hash;
    }

}
