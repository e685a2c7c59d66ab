/*
 * Shows the sticker picker side panel, reads a press on a sticker as a click or a drag, and lets
 * the user add custom stickers from a local file or from Giphy. UpdateList fills pnlStickers with
 * one Grid per sticker: up to twelve recent stickers first, then the built-in ones, then the
 * custom ones. Each Grid, its VOStickerControl and its optional delete button share one VOSticker
 * as Tag, and the lookups that move, find or remove entries depend on that. Adds, removals, clicks
 * and drags are reported to the host through RaiseSideDialogEvent. Items built by CreateItemData
 * carry a cloned sticker scaled to 400 pixels on its longer side.
 */
using PrideVex;
using BBCustomControls;
using BBLogLibraryCore;
using PelnoRo.Visual;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PelnoRo
{
    public partial class SideDialogStickerList : SideDialogWithButtons
    {
        /// <summary>
        /// Side length in pixels of each list cell, and the target size that
        /// CreateDownsizedStickerImage decodes images down to.
        /// </summary>
        public static readonly double stickerSize = 70;

        /// <summary>
        /// Dependency property, false by default; this class only reads it to pass on to
        /// DialogGiphy.
        /// </summary>
        public bool DevMode
        {
            get { return (bool)GetValue(DevModeProperty); }
            set { SetValue(DevModeProperty, value); }
        }
        // Using a DependencyProperty as the backing store for DevMode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DevModeProperty =
            DependencyProperty.Register("DevMode", typeof(bool), typeof(SideDialogStickerList), new PropertyMetadata(false, OnDevModeChanged));

        /// <summary>
        /// Must be assigned before FindByUrl runs (the Giphy button), because FindByUrl
        /// dereferences it without a check.
        /// </summary>
        public VisualSettings VisualSettings;

        #region Constructor

        public SideDialogStickerList() : base(SideDialogButtons.Close)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion Constructor
        private static void OnDevModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Wraps a sticker control in a fixed 70x70 Grid cell, which is what pnlStickers holds;
        /// only custom stickers get a delete button that shows on hover.
        /// </summary>
        private FrameworkElement CreateStickerItem(VOSticker props, FrameworkElement owner, bool allowDelete = false)
        {
            var item = new VOStickerControl
            {
                IsListMode = true,
                IsEditMode = false,
            };
            item.SetProperties(props);
            // The same props instance is set as Tag on the control, the Grid and the delete
            // button: CreateItemData reads the control's Tag, the list lookups read the Grid's
            // Tag, and btnDelete_Click matches the button's Tag to a Grid by reference.
            item.Tag = props;
            item.image.Stretch = System.Windows.Media.Stretch.Uniform;
            item.HorizontalAlignment = HorizontalAlignment.Center;
            item.VerticalAlignment = VerticalAlignment.Center;
            item.PreviewMouseLeftButtonDown += Sticker_PreviewMouseLeftButtonDown;
            item.PreviewMouseLeftButtonUp += Sticker_PreviewMouseLeftButtonUp;
            item.PreviewMouseMove += Sticker_PreviewMouseMove;

            var grid = new Grid();
            grid.Tag = props;
            // A transparent brush, unlike a null background, is hit-tested, so IsMouseOver stays
            // true over the empty corners of the cell and the delete button does not flicker.
            grid.Background = new SolidColorBrush(Colors.Transparent);
            grid.Width = stickerSize;
            grid.Height = stickerSize;
            grid.Margin = new Thickness(6, 2, 6, 2);
            grid.Children.Add(item);

            if(allowDelete)
            {
                var btnDelete = new Button();
                btnDelete.Tag = props;
                btnDelete.HorizontalAlignment = HorizontalAlignment.Right;
                btnDelete.VerticalAlignment = VerticalAlignment.Bottom;
                btnDelete.Style = Application.Current.Resources["PlayFxStickerDeleteButton"] as Style;
                btnDelete.Click += btnDelete_Click;

                // Delete button visibility follows the Grid's IsMouseOver through the app-wide
                // BoolToVisibility converter.
                Binding bindingShow = new Binding();
                bindingShow.Source = grid;
                bindingShow.Path = new PropertyPath("IsMouseOver");
                bindingShow.Converter = Application.Current.Resources["BoolToVisibility"] as IValueConverter;
                btnDelete.SetBinding(Button.VisibilityProperty, bindingShow);

                grid.Children.Add(btnDelete);
            }
            return grid;
        }

        /// <summary>
        /// Snapshots kept from the last UpdateList call; curRecentItems is the caller's list
        /// itself, so entries pruned below also disappear from that list.
        /// </summary>
        private List<VOSticker> curItems;
        private List<VOSticker> curCustomItems;
        private List<string> curFavouriteItems;
        private List<string> curRecentItems;
        
        /// <summary>
        /// Rebuilds the panel from scratch; all four lists must be non-null. A sticker is matched
        /// to a recent entry by comparing GetSourceImagePath with the stored path string.
        /// </summary>
        public void UpdateList(List<VOSticker> items, List<VOSticker> customItems, List<string> favouriteItems, List<string> recentItems)
        {
            curItems = items;
            curCustomItems = customItems;
            curFavouriteItems = favouriteItems;
            curRecentItems = recentItems;
            pnlStickers.Children.Clear();
            // Math.Min is re-evaluated on each pass, so the bound shrinks as stale entries are
            // removed. Example: recent [a, b, c] with b unknown: at i=1 b is removed, i goes back
            // to 1 and c is examined next.
            for(int i = 0; i < Math.Min(curRecentItems.Count,12); i++)
            {
                bool isCustom = false;
                
                // Built-in stickers are searched first; only a path missing there is looked up
                // among custom ones, and a recent custom sticker gets a delete button.
                var stk = curItems.FirstOrDefault(x => x.GetSourceImagePath() == curRecentItems[i]);
                if( stk == null)
                {
                    stk = curCustomItems.FirstOrDefault(x => x.GetSourceImagePath() == curRecentItems[i]);
                    isCustom = true;
                }
                if (stk != null)
                {
                    pnlStickers.Children.Add(CreateStickerItem(stk, pnlStickers, isCustom));
                }
                else
                {
                    // Recent paths that match no sticker are dropped so they do not take one of
                    // the twelve slots.
                    curRecentItems.RemoveAt(i);
                    i--;
                }
            }

            foreach (var s in curItems)
            {
                // Recent paths shown above (the first 12) are skipped here, so a sticker already
                // shown in the recent block is not added a second time.
                if(!curRecentItems.Take(12).Any(x=>x == s.GetSourceImagePath()))
                    pnlStickers.Children.Add(CreateStickerItem(s, pnlStickers));
            }
            foreach (var s in curCustomItems)
            {
                if (!curRecentItems.Take(12).Any(x => x == s.GetSourceImagePath()))
                    pnlStickers.Children.Add(CreateStickerItem(s, pnlStickers, true));
            }
        }

        /// <summary>
        /// Moves the cell whose sticker has the same source path to the top and scrolls there; if
        /// no cell matches, nothing changes.
        /// </summary>
        public void PopupSticker(VOSticker sticker)
        {
            var el = pnlStickers.Children.Cast<FrameworkElement>().FirstOrDefault(x => (x.Tag as VOSticker).GetSourceImagePath() == sticker.GetSourceImagePath());
            if ( el != null)
            {
                pnlStickers.Children.Remove(el);
                pnlStickers.Children.Insert(0, el);
                svStickers.ScrollToTop();
            }
        }

        /// <summary>
        /// Removes the cell whose Grid Tag is the same object as the button's Tag, then asks the
        /// host to remove the sticker itself.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            var sticker = (sender as Button).Tag as VOSticker;
            var el = pnlStickers.Children.Cast<FrameworkElement>().FirstOrDefault(x => x.Tag == sticker);
            pnlStickers.Children.Remove(el);
            var item = new PlayFxDialogListItemData
            {
                vObject = sticker,
                
            };
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.Remove, item);

        }
        /// <summary>
        /// Loads an image decoded at a size that fits inside stickerSize while keeping its aspect
        /// ratio. Returns null if reading fails; the error is logged.
        /// </summary>
        public static BitmapImage CreateDownsizedStickerImage(string file)
        {
            BitmapImage bmp = null;
            try
            {
                //get original size b4 downsize
                BitmapFrame decoder = BitmapFrame.Create(new Uri(file));
                var decoderSize = new Size(decoder.PixelWidth, decoder.PixelHeight);
                // Example: a 200x100 image is wider, so height becomes 100*70/200 = 35 and width
                // 70. A square 100x100 image goes to the else branch and becomes 70x70.
                if (decoderSize.Width > decoderSize.Height)
                {
                    decoderSize.Height *= SideDialogStickerList.stickerSize / decoderSize.Width;
                    decoderSize.Width = SideDialogStickerList.stickerSize;
                }
                else
                {
                    decoderSize.Width *= SideDialogStickerList.stickerSize / decoderSize.Height;
                    decoderSize.Height = SideDialogStickerList.stickerSize;
                }

                bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(file);
                //smaller memory consumption for each sticker
                bmp.DecodePixelWidth = (int)decoderSize.Width;
                bmp.DecodePixelHeight = (int)decoderSize.Height;
                // IgnoreImageCache forces a fresh decode from the file, and OnLoad reads the whole
                // image during EndInit so the file is not held open afterwards.
                bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();
            }
            catch (Exception err)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), err);
            }
            return bmp;
        }
        /// <summary>
        /// Asks the host to register a file as a custom sticker, then puts its cell at the top of
        /// the list, reusing an existing cell with the same image. Returns the sticker control, or
        /// null for an empty path or an image that did not load.
        /// </summary>
        private VOStickerControl AddCustomFile(string file, string originUrl = null)
        {
            if (string.IsNullOrEmpty(file))
                return null;
            var props = new VOSticker
            {
                Size = new Size(double.NaN, double.NaN),
                SourceImageFilePath = file,
            };
            var vo = new PlayFxDialogListItemData
            {
                vObject = props,
                originUrl = originUrl
            };
            // This method never assigns SourceImage itself; it only checks it after the Add event
            // has been raised.
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.Add, vo);

            if (props.SourceImage != null)
            {
                Grid cntr = null;
                //try to find in existing item
                foreach (var child in pnlStickers.Children)
                {
                    var item = child as Grid;
                    // Cells are matched by the UriSource of their loaded images, so every Tag here
                    // must carry a BitmapImage as SourceImage.
                    if (((item.Tag as VOSticker).SourceImage as BitmapImage).UriSource == (props.SourceImage as BitmapImage).UriSource)
                    {
                        //move it on top
                        cntr = item;
                        pnlStickers.Children.Remove(cntr);
                        pnlStickers.Children.Insert(0, cntr);
                        break;
                    }
                }
                //add new item
                if (cntr == null)
                {
                    cntr = CreateStickerItem(props, pnlStickers, true) as Grid;
                    pnlStickers.Children.Insert(0, cntr);
                }
                // The sticker control is the Grid's first child, because CreateStickerItem adds it
                // before the delete button.
                return cntr.Children[0] as VOStickerControl;
            }
            else
            {
                BBDialog.Show(Properties.Resources.Failed_loading_image, string.Format(Properties.Resources.Add_s, Properties.Resources.Sticker.ToLower()), BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                return null;
            }
        }
        /// <summary>
        /// The picked file is added, selected as if clicked, and the main window is brought back to
        /// the front.
        /// </summary>
        private void btnAddCustom_Click(object sender, RoutedEventArgs e)
        {
            
            string file;

            if (DialogAddImage.ShowDialog(out file))
            {
                var item = AddCustomFile(file);
                if ( item != null)
                {
                    var res = CreateItemData(item);
                    RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.ClickItem, res);
                    if (Application.Current.MainWindow != null)
                    {
                        Application.Current.MainWindow.Activate();
                    }
                }
                // The picked file is deleted whether or not the sticker was added.
                File.Delete(file);
            }
        }

        /// <summary>
        /// Set when a left press starts on a sticker; the first later move or release clears it, so
        /// one press raises exactly one DragItem or ClickItem.
        /// </summary>
        private bool stickerLocked;
        private void Sticker_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            stickerLocked = true;
            e.Handled = true;
        }

        /// <summary>
        /// Lets the host clear a press that never got its move or release here.
        /// </summary>
        public void Reset()
        {
            stickerLocked = false;
        }

        /// <summary>
        /// Builds the data for a click or drag. Example: a 200x100 image gives scale 400/200 = 2
        /// and size 400x200; a pointer at x=35 on a 70-wide control becomes 35*400/70 = 200, the
        /// same relative spot on the enlarged sticker.
        /// </summary>
        private PlayFxDialogListItemData CreateItemData(VOStickerControl sticker)
        {
            Size newSize = sticker.GetImageSize();
            var scale = 400 / Math.Max(newSize.Width, newSize.Height);
            newSize.Width *= scale;
            newSize.Height *= scale;
            var offset = Mouse.GetPosition(sticker);
            offset.X *= newSize.Width / sticker.ActualWidth;
            offset.Y *= newSize.Height / sticker.ActualHeight;
            var item = new PlayFxDialogListItemData
            {
                vObject = (sticker.Tag as VOSticker).Clone() as VOBase,
                mouseOffset = offset,
                size = newSize
            };
            //need to keep source image stored in custom folder
            BitmapImage bmp = new BitmapImage();
            bmp.BeginInit();
            bmp.UriSource = new Uri((item.vObject as VOSticker).GetSourceImagePath());
            bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            // CacheOption.None keeps this bitmap tied to the sticker's source path rather than to
            // a copy in memory.
            bmp.CacheOption = BitmapCacheOption.None;
            bmp.EndInit();
            (item.vObject as VOSticker).SourceImage = bmp;
            return item;
        }

        /// <summary>
        /// The first move after a press turns the press into a drag.
        /// </summary>
        private void Sticker_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (stickerLocked)
            {
                stickerLocked = false;
                var item = CreateItemData(sender as VOStickerControl);
                RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.DragItem, item);
            }
            e.Handled = true;
        }

        private void Sticker_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (stickerLocked)
            {
                stickerLocked = false;
                var item = CreateItemData(sender as VOStickerControl);
                RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.ClickItem, item);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Asks the user for a Giphy image. If a custom sticker from that URL is already listed it
        /// is reused without downloading; otherwise the image is downloaded to a temp file, added
        /// as a custom sticker with its URL, and selected.
        /// </summary>
        private void btnAddFromGiphy_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new DialogGiphy();
            dlg.DevMode = this.DevMode;
            var result = dlg.ShowDialog();
            if( result == true)
            {
                var progress = BBProgressDialog.Create(new BBProgressDialogOptions
                {
                    Caption = Properties.Resources.Giphy,
                    Text = Properties.Resources.Downloading_image_d,
                    ShowLoader = true,
                    HideCancel = true
                });

                var exists = FindByUrl(dlg.ImageUrl);
                if ( exists != null)
                {
                    var res = CreateItemData(exists);
                    RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.ClickItem, res);
                    return;
                }

                string tmpFile = null;
                progress.ShowWithAsyncTask( ()=>
                {
                    // Copies the response in 4096-byte blocks; a final read of 0 writes nothing
                    // and ends the loop.
                    using(Stream responseStream = (WebRequest.Create(dlg.ImageUrl) as HttpWebRequest).GetResponse().GetResponseStream())
                    {
                        tmpFile = BBUtils.GetTempFile("FBXCustomGiphy.gif");
                        using(Stream stream = File.Open(tmpFile, FileMode.OpenOrCreate,FileAccess.Write))
                        {
                            const int bytesLength = 4096;
                            byte[] bytes = new byte[bytesLength];
                            int bytesRead = 0;
                            while(true)
                            {
                                bytesRead = responseStream.Read(bytes, 0, bytesLength);
                                stream.Write(bytes, 0, bytesRead);
                                if (bytesRead <= 0)
                                    break;
                            } //end while read
                        } //dispose output file stream
                    } //dispose input web stream
                    return true;
                });
                // If the download never set tmpFile, AddCustomFile receives null and returns null,
                // so no event is raised.
                var item = AddCustomFile(tmpFile, dlg.ImageUrl);
                if (item != null)
                {
                    var res = CreateItemData(item);
                    RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.ClickItem, res);
                }
                if (tmpFile != null)
                    File.Delete(tmpFile);
            }
        }
        /// <summary>
        /// Looks up the custom sticker stored for a URL, then returns the listed control whose
        /// image has the same UriSource, or null.
        /// </summary>
        private VOStickerControl FindByUrl( string url)
        {
            var vo = VisualSettings.FindCustomStickerByUrl(url);
            if (vo != null)
            {
                foreach (var child in pnlStickers.Children)
                {
                    var item = child as Grid;
                    if (((item.Tag as VOSticker).SourceImage as BitmapImage).UriSource == (vo.SourceImage as BitmapImage).UriSource)
                    {
                        return item.Children[0] as VOStickerControl;
                    }
                }
            }
            return null;
        }
    }
}
