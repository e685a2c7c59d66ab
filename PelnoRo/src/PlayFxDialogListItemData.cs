/*
 * Plain data holder: a visual object, mouse offset, size and origin URL.
 */
using System.Windows;
using PelnoRo.Visual;

namespace PelnoRo
{
    public class PlayFxDialogListItemData
    {
        public VOBase vObject;
        public Point mouseOffset;
        public Size size;
        public string originUrl;
    }
}
