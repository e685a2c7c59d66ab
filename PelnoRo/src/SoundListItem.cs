/*
 * Two simple data holders for sound list entries, one with a path, title and flags, the other with
 * public path and title fields.
 */
using PrideVex;
using BBCustomControls;
using BBLogLibraryCore;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    public class SoundListItem
    {
        public string Path { get; set; }
        public string Title { get; set; }
        public bool CanRemove { get; set; }
        public bool IsHeader { get; set; }
    }
    public class SideDialogSoundItemData
    {
        public string path;
        public string title;
    }
}
