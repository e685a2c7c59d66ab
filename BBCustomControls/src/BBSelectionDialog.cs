/*
 * Holds plain option types for a selection dialog. Each item names a style, its text and an
 * optional image with width and height. The options gather those items with their orientation,
 * owner, topmost flags, message text and caption.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PrideVex;
using Syncfusion.Windows.Shared;
using BBCustomControls.Properties;
using BBLogLibraryCore;

namespace BBCustomControls
{
    public class BBSelectionDialogItem
    {
        public string Style = "BBDialogBtnOutlined";
        public string Text = "";

        public string ImageSource = "";
        public double ImageWidth = double.NaN;
        public double ImageHeight = double.NaN;

    }

    public class BBSelectionDialogOptions
    {
        public Window Owner=null;
        public bool BringToFront = true;
        public bool Topmost = false;

        public Orientation Orientation = Orientation.Vertical;

        public List<BBSelectionDialogItem> Items = new List<BBSelectionDialogItem>();

        public string Text = "";
        public string Caption = "";
    }


}
