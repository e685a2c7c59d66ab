/*
 * Shows a dialog with two paged grids of animated image tiles, GIFs at index 0 and stickers at
 * index 1, and hands back through ImageUrl, with DialogResult true, the original URL of the tile
 * the user clicks. Search locks the controls and starts an asynchronous trending or text query for
 * one kind. The result is posted back to the dispatcher, where FillPanelWithData rebuilds the
 * tiles and UpdateNav sets the paging controls from the shared counts, offsets and totals arrays.
 * Each tile downloads its own preview into a memory stream, which FreeImage cancels and disposes
 * when the panel is cleared. On closing, the page numbers, selected tab and search text are copied
 * into static fields, so the next dialog instance reopens on the same page.
 */
using BBLogLibraryCore;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using XamlAnimatedGif;

namespace PelnoRo
{
    public partial class DialogGiphy : Syncfusion.Windows.Shared.ChromelessWindow
    {
        // constructor
        public DialogGiphy()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            InitializeComponent();

            AllowsTransparency = true;

            // Each tile takes its size plus the margin, so one page of tiles fits the panel exactly.
            pnlGIFs.Width = ImagesPerH * (ImageWidth + ImageMargin);
            // With the constants below, each panel is 7 × (170 + 8) = 1246 wide and 3 × (155 + 8)
            // = 489 high.
            pnlGIFs.Height = ImagesPerV * (ImageHeight + ImageMargin);
            pnlStickers.Width = ImagesPerH * (ImageWidth + ImageMargin);
            pnlStickers.Height = ImagesPerV * (ImageHeight + ImageMargin);

            // center it on the main window
            Owner = Application.Current.MainWindow;

            // LoadItems returns false when no GIF total was saved, so a fresh search from offset 0
            // runs. Otherwise both kinds rerun with Current, which keeps the restored offsets and
            // refetches the same pages.
            if (LoadItems() == false)
            {
                SearchAll(false);
            }
            else
            {
                Search(false, SearchKind.Current, false);
                // The first call has just disabled btnSearch, so the sticker call must skip the
                // button check or it would return at once.
                Search(true, SearchKind.Current, true);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        private static void OnDevModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        // proptery to control dev mode (testing)
        public static readonly DependencyProperty DevModeProperty = DependencyProperty.Register(nameof(DevMode), typeof(bool), typeof(DialogGiphy), new PropertyMetadata(false, new PropertyChangedCallback(OnDevModeChanged)));
        public bool DevMode
        {
            get { return (bool)GetValue(DevModeProperty); }
            set { SetValue(DevModeProperty, value); }
        }

        // save/load state 
        static long[] savedCounts = new long[2];
        /// <summary>
        /// These statics outlive each dialog instance, carrying page position and search input from
        /// SaveItems on closing to LoadItems in the next constructor; index 0 is GIFs and 1 is
        /// stickers.
        /// </summary>
        static long[] savedOffsets = new long[2];
        static long[] savedTotals = new long[2];
        static bool stickersSelected = false;
        static String searchText = null;

        // load/save window state (search data, which images are showing)
        private bool LoadItems()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            LoadImage(false);
            LoadImage(true);

            rbGIFs.IsChecked = !stickersSelected;
            rbStickers.IsChecked = stickersSelected;
            edtSearch.Text = searchText;

            // Only the GIF total decides whether saved state counts as present; the sticker total
            // is not looked at.
            bool ret = (savedTotals[0] > 0);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", ret);
            return ret;
        }

        // window is closing, save state
        private void ChromelessWindow_Closing(object sender, CancelEventArgs e)
        {
            // Tiles are freed and pagination copied to the static fields before the window goes
            // away.
            SaveItems();
        }

        // window closed (yes, closed not destroyed), do a GC
        private void ChromelessWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Queued at ApplicationIdle so the collection runs only after the dispatcher has
            // finished higher-priority work, once the freed tiles are no longer referenced.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GC.Collect();
            }), DispatcherPriority.ApplicationIdle);
        }

        // search button click start a new search
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchAll();
        }

        private void SearchAll(bool setFocusToSearch = true)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            // While any search is outstanding the button is disabled, so new search requests are
            // dropped rather than queued.
            if (!btnSearch.IsEnabled)
            {
                BBLog.Warning(MethodInfo.GetCurrentMethod(), "Exit, search button disabled");
                return;
            }

            // The counter restarts before two new requests; the loader hides only when both
            // callbacks have brought it back to zero.
            searchCount = 0;
            // The first call checks the button itself; the second skips the check because the
            // first call has disabled it.
            Search(false, SearchKind.Clear, false, setFocusToSearch);
            Search(true, SearchKind.Clear, true, setFocusToSearch);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }
        // prev/next button click
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // Only the sticker Prev button maps to true; any other sender pages the GIFs.
            Search((sender == btnStickerPrev), SearchKind.Prev, false);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            Search((sender == btnStickerNext), SearchKind.Next, false);
        }

        /// <summary>
        /// Seven tiles across and three down give 21 tiles per page.
        /// </summary>
        const int ImagesPerV = 3;
        const int ImagesPerH = 7;
        /// <summary>
        /// Tiles on one page. It is also the offset step for Prev and Next.
        /// </summary>
        const int ImagesPerPage = ImagesPerV * ImagesPerH;
        const double ImageWidth = 170;
        const double ImageHeight = 155;
        const double ImageMargin = 8;

        /// <summary>
        /// Number of search requests still waiting for a result: Search adds one and each callback
        /// removes one. Controls come back only at zero.
        /// </summary>
        private int searchCount = 0;
        enum SearchKind
        {
            Clear = 0,
            Prev,
            Next,
            Current
        }

        /// <summary>
        /// Live pagination per kind, as reported by the last result: number of items on the page,
        /// index of the first item, and total matches.
        /// </summary>
        Int64[] counts = new Int64[2];
        Int64[] offsets = new Int64[2];
        Int64[] totals = new Int64[2];

        // initiate a search, IsSticker true to search for stickers, kind is what to do (use Clear to erase data)
        // skipBtnCheck is used to skip the check if the search button is enabled or not (to be used by startup)
        private void Search(bool IsSticker, SearchKind Kind, bool skipBtnCheck = false, bool setFocusToSearch = false)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter, IsSticker {0}, Kind {1}", IsSticker, Kind);

            var index = IsSticker ? 1 : 0;
            var PanelToUpdate = IsSticker ? pnlStickers : pnlGIFs;
            var BtnPrev = IsSticker ? btnStickerPrev : btnGIFPrev;
            var BtnNext = IsSticker ? btnStickerNext : btnGIFNext;

            // Startup and the second call of a pair pass skipBtnCheck, because btnSearch is
            // disabled by the call before it.
            if ((skipBtnCheck == false) && (btnSearch.IsEnabled == false))
            {
                BBLog.Warning(MethodInfo.GetCurrentMethod(), "Exit, search button disabled");
                return;
            }

            // one more search request
            searchCount++;

            // update offset
            switch (Kind)
            {
                // count is the last answer from server, offset is the end of what we had
                case SearchKind.Next:
                    // Next steps by one page, e.g. 0 → 21 → 42. Prev clamps at 0, so offset 10
                    // goes to 0. Current leaves the offset as is and reloads the same page.
                    offsets[index] = offsets[index] + ImagesPerPage;
                    break;
                case SearchKind.Prev:
                    offsets[index] = Math.Max(0, offsets[index] - ImagesPerPage);
                    break;
                case SearchKind.Clear:
                    offsets[index] = 0;
                    break;
            }

            // disable controls
            BtnPrev.IsEnabled = false;
            // Paging buttons stay off until UpdateNav recomputes them; the search box and button
            // come back only when every outstanding request has finished.
            BtnNext.IsEnabled = false;
            btnSearch.IsEnabled = false;
            edtSearch.IsEnabled = false;
            loaderSearch.Visibility = Visibility.Visible;

            // callback to update UI
            Func<PrideVex.Social.ImageSearch, bool> updateFunc = (res) =>
            {
                // Runs on the dispatcher thread, posted at Background priority by the
                // continuations below.
                FillPanelWithData(IsSticker, PanelToUpdate, res);
                (PanelToUpdate.Parent as ScrollViewer).ScrollToTop();

                // is there still searches in course
                searchCount--;
                if (searchCount == 0)
                {
                    loaderSearch.Visibility = Visibility.Hidden;
                    btnSearch.IsEnabled = true;
                    edtSearch.IsEnabled = true;

                    if (setFocusToSearch)
                    {
                        edtSearch.Focus();
                    }
                }

                // Navigation is refreshed after every result, even while the other kind's search
                // is still running.
                UpdateNav(IsSticker);
                return true;
            };

            // initiate search
            try
            {
                PrideVex.Social.ImageSearchClient c;
                // The check box picks which of the two clients serves this request; the client is
                // disposed once its task completes.
                if (cbUseAzure.IsChecked == true)
                {
                    c = new PrideVex.Social.AzureClient();
                }
                else
                {
                    c = new PrideVex.Social.GiphyClient();
                }

                // A blank or whitespace-only query asks for trending items; otherwise the text is
                // searched. Both ask for 21 items starting at offsets[index].
                if (String.IsNullOrWhiteSpace(edtSearch.Text))
                {
                    c.Trending(IsSticker ? PrideVex.Social.ImageSearchKind.stickers : PrideVex.Social.ImageSearchKind.gifs, ImagesPerPage, offsets[index]).ContinueWith(task =>
                    {
                        c.Dispose();
                        // ContinueWith without a scheduler does not run on the UI thread, so the
                        // result is posted to the dispatcher before any control is touched.
                        Dispatcher.BeginInvoke(new Action(() => { updateFunc(task.Result); }), DispatcherPriority.Background);
                    });
                }
                else
                {
                    c.Search(IsSticker ? PrideVex.Social.ImageSearchKind.stickers : PrideVex.Social.ImageSearchKind.gifs, edtSearch.Text, ImagesPerPage, offsets[index]).ContinueWith(task =>
                    {
                        c.Dispose();
                        Dispatcher.BeginInvoke(new Action(() => { updateFunc(task.Result); }), DispatcherPriority.Background);
                    });
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised while creating the client or starting the request reach
                // this handler; the continuations run later, outside this try.
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        // update navifation buttons and text
        private void UpdateNav(bool IsSticker)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter, IsStiker {0}", IsSticker);

            var index = IsSticker ? 1 : 0;

            var BtnPrev = IsSticker ? btnStickerPrev : btnGIFPrev;
            var BtnNext = IsSticker ? btnStickerNext : btnGIFNext;
            var NavPanel = IsSticker ? pnlStickerNav : pnlGIFNav;

            var tbCount = IsSticker ? runStickerCounterOffset : runGIFCounterOffset;
            var tbTotal = IsSticker ? runStickerCounterTotal : runGIFCounterTotal;
            var tbNoResults = IsSticker ? lblStickerNoResults : lblGIFNoResults;

            // Prev is available once past the first page.
            BtnPrev.IsEnabled = (offsets[index] > 0) ? true : false;
            // Next is enabled while items remain beyond this page, e.g. total 50, offset 21, count
            // 21 leaves 8 (enabled); offset 42, count 8 leaves 0 (disabled).
            BtnNext.IsEnabled = (totals[index] - offsets[index] - counts[index] > 0) ? true : false;

            // With no total, the paging panel collapses and the no-results label shows instead.
            NavPanel.Visibility = (totals[index] > 0) ? Visibility.Visible : Visibility.Collapsed;
            tbNoResults.Visibility = (totals[index] > 0) ? Visibility.Collapsed : Visibility.Visible;
            // Shows a one-based range, e.g. offset 21 and count 21 display as "22-42".
            tbCount.Text = String.Format("{0}-{1}", offsets[index] + 1, offsets[index] + counts[index]);
            tbTotal.Text = String.Format("{0}", totals[index]);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        // fill the panel with the data
        private void FillPanelWithData(bool IsSticker, WrapPanel pnl, PrideVex.Social.ImageSearch res)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            var index = IsSticker ? 1 : 0;
            
            // remove all old children
            foreach (var child in pnl.Children)
            {
                // Each tile is a Grid whose first child is a Border holding the Image, as built by
                // CreateImageContainer. The image is detached from the Border before its stream is
                // released.
                var childAsImage = (((child as Grid).Children[0] as Border).Child as Image);
                (((child as Grid).Children[0] as Border)).Child = null;
                FreeImage(childAsImage);
                (child as Grid).Children.Clear();
            }
            pnl.Children.Clear();

            // did we get results?
            if (res != null)
            {
                // save pagination
                if (res.pagination != null)
                {
                    // The server's pagination replaces the requested offset, so the offset shown
                    // is the one the server reports.
                    offsets[index] = res.pagination.offset;
                    counts[index] = res.pagination.count;
                    totals[index] = res.pagination.total_count;
                }
                else
                {
                    // Missing pagination zeroes everything, which disables both paging buttons and
                    // shows the no-results label.
                    offsets[index] = 0;
                    counts[index] = 0;
                    totals[index] = 0;
                }

                // any results
                if ((res.data != null) && (res.data.Count() > 0))
                {
                    foreach (var i in res.data)
                    {
                        try
                        {
                            // The preview URL is loaded for display, while the second URL is kept
                            // as origUrl and returned when the tile is clicked. A tile that fails
                            // is logged and skipped, and the rest are still added.
                            var image = CreateImage(i.previewUrl, i.url);
                            pnl.Children.Add(CreateImageContainer(image, IsSticker));
                        }
                        catch (Exception ex)
                        {
                            BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
                        }
                    }
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Stored in the Image's Tag and copied to the tile Grid's Tag. The click handler reads
        /// origUrl from it, and FreeImage uses the token to stop a pending download.
        /// </summary>
        class ImageData
        {
            public string url;
            public string origUrl;
            public CancellationTokenSource cancelToken;
        }

        // create an image and source it
        private Image CreateImage(string url, string origUrl)
        {
            Image img = new Image();
            img.Stretch = Stretch.Uniform;

            ImageData imgData = new ImageData()
            {
                url = url,
                origUrl = origUrl,
                cancelToken = new CancellationTokenSource(),
            };

            img.Tag = imgData;

            CancellationToken imgToken = imgData.cancelToken.Token;
            // The Image is returned empty and filled in later when its download finishes.
            GetImageStream(imgData.url, imgToken).ContinueWith(task =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Checked on the UI thread, so a tile freed while its download was in flight
                    // never gets a stream attached.
                    if (imgToken.IsCancellationRequested == false)
                    {
                        AnimationBehavior.SetSourceStream(img, task.Result);
                    }
                }), DispatcherPriority.Send);
            });

            return img;
        }

        // release image memory resources
        private void FreeImage(Image img)
        {
            (img.Tag as ImageData).cancelToken.Cancel();
            // Cancellation happens first so late downloads are ignored; the stream is then
            // detached from the animation and disposed.
            var stream = AnimationBehavior.GetSourceStream(img);
            AnimationBehavior.SetSourceStream(img, null);
            if (stream != null)
            {
                stream.Dispose();
            }
        }

        // grab the stream from the URL
        async Task<Stream> GetImageStream(String url, CancellationToken token)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);

                    // The token aborts the request when the tile is freed; the resulting exception
                    // is caught below and null is returned.
                    HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage, token);
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        var contentLength = httpResponseMessage.Content.Headers.ContentLength;
                        using (Stream stream = await httpResponseMessage.Content.ReadAsStreamAsync())
                        {
                            // The body is copied into a MemoryStream so the returned stream
                            // outlives the response and HttpClient disposed by these using blocks.
                            byte[] bytesInStream = new byte[stream.Length];
                            await stream.ReadAsync(bytesInStream, 0, (int)stream.Length);
                            return new MemoryStream(bytesInStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
            }

            // Reached on a non-success status or any exception, so callers may receive null.
            return null;
        }

        // URL of the image picked by the user
        public string ImageUrl { get; private set; }

        private UIElement CreateImageContainer(Image img, bool isSticker)
        {
            // Half the margin on each side separates neighbouring tiles by the full 8, making each
            // slot 170 + 4 + 4 = 178 wide, as in the panel size.
            Grid container = new Grid()
            {
                Margin = new Thickness(ImageMargin / 2),
                Width = ImageWidth,
                Height = ImageHeight,
                Tag = img.Tag
            };

            container.MouseLeftButtonUp += delegate(Object sender, MouseButtonEventArgs e)
            {
                // Setting DialogResult closes a window shown with ShowDialog; the caller then
                // reads ImageUrl.
                ImageUrl = ((sender as Grid).Tag as ImageData).origUrl;

                DialogResult = true;
            };

            container.MouseEnter += delegate (Object sender, MouseEventArgs e)
            {
                // Hovering dims the image to 30% and reveals the caption. The child counts are
                // checked because freeing a tile clears its children.
                if ((sender as Grid).Children.Count > 0)
                {
                    ((sender as Grid).Children[0] as Border).Opacity = 0.3;
                }
                if ((sender as Grid).Children.Count > 1)
                {
                    ((sender as Grid).Children[1] as TextBlock).Visibility = Visibility.Visible;
                }
            };
            container.MouseLeave += delegate (Object sender, MouseEventArgs e)
            {
                if ((sender as Grid).Children.Count > 0)
                {
                    ((sender as Grid).Children[0] as Border).Opacity = 1.0;
                }
                if ((sender as Grid).Children.Count > 1)
                {
                    ((sender as Grid).Children[1] as TextBlock).Visibility = Visibility.Hidden;
                }
            };

            Border imageBorder = new Border();
            if (isSticker)
            {
                // Stickers sit on an application brush resource, while GIFs get a fixed dark solid
                // colour.
                imageBorder.Background = Application.Current.Resources["BrushForTransparency2"] as Brush;
            }
            else
            {
                imageBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3b3f42"));
            }
            imageBorder.Child = img;
            container.Children.Add(imageBorder);

            TextBlock tb = new TextBlock();
            // The caption text comes from the localized resources and stays hidden until the mouse
            // enters the tile.
            tb.Text = Properties.Resources.Add_to_video;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;
            tb.Visibility = Visibility.Hidden;
            container.Children.Add(tb);

            return container;
        }

        // load tiles from cache
        private void LoadImage(bool isSticker)
        {
            // Only the three pagination numbers are restored; tiles are not cached, so the
            // constructor refetches the page.
            BBLog.Info(MethodInfo.GetCurrentMethod());

            var index = isSticker ? 1 : 0;

            counts[index] = savedCounts[index];
            offsets[index] = savedOffsets[index];
            totals[index] = savedTotals[index];

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        // save tiles to cache
        private void SaveImage(bool isSticker)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            var PanelToUpdate = isSticker ? pnlStickers : pnlGIFs;
            var index = isSticker ? 1 : 0;
            // Tiles are released exactly as in FillPanelWithData, cancelling downloads and
            // disposing streams before the children are cleared.
            foreach (var child in PanelToUpdate.Children)
            {
                var img = ((((child as Grid).Children[0] as Border).Child) as Image);
                (((child as Grid).Children[0] as Border)).Child = null;
                FreeImage(img);

                (child as Grid).Children.Clear();
            }
            PanelToUpdate.Children.Clear();

            // These copies are what LoadItems reads in the next dialog instance.
            savedCounts[index] = counts[index];
            savedOffsets[index] = offsets[index];
            savedTotals[index] = totals[index];

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        private void SaveItems()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            SaveImage(false);
            SaveImage(true);

            // The selected tab and query text are kept for LoadItems to put back into the
            // controls.
            stickersSelected = rbStickers.IsChecked.Value;
            searchText = edtSearch.Text;
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod());

            // An empty box makes both searches fetch trending items.
            edtSearch.Text = "";
            SearchAll();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        private void edtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the search box behaves like the search button, including its
            // disabled-button guard.
            if (e.Key == Key.Return)
            {
                SearchAll();
            }
        }

        private void cbUseAzure_Click(object sender, RoutedEventArgs e)
        {
            // Switching client reruns both kinds from offset 0 without moving focus to the search
            // box.
            SearchAll(false);
        }
    }
}
