/*
 * Shows one set of recordings in three ListViews: a history list grouped under date headers, a
 * per-game list whose groups open one at a time, and a starred list. UpdateRecordsList rebuilds
 * all three from a BBRecordsList and then restores the previous selection by file path. A
 * selection made in any list is copied by path into the other two under a reentrancy flag, and the
 * SelectedItem property follows the history list. User actions (star, delete, edit, rename, add
 * video or project, join) are passed to the host through the bubbling CaptureAction routed event.
 * Renaming swaps a TextBlock for a sibling TextBox and keeps the pre-edit text in a field shared
 * by the focus, key and stop handlers.
 */
namespace PelnoRo
{
    using PrideVex;
    using BBCustomControls;
    using BBGamesRecorderCore;
    using BBLogLibraryCore;
    using FBXPlayerCore;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    #region Main control class

    /// <summary>
    /// Interaction logic for VideoList.xaml
    /// </summary>
    public partial class VideoList : UserControl
    {
        /// <summary>
        /// Bindable flag that is false unless set.
        /// </summary>
        public static readonly DependencyProperty DevModeProperty =
            DependencyProperty.Register("DevMode", typeof(bool), typeof(VideoList), new PropertyMetadata(false));

        public bool DevMode
        {
            get
            {
                return (bool)this.GetValue(VideoList.DevModeProperty);
            }
            set
            {
                this.SetValue(VideoList.DevModeProperty, value);
            }
        }

        /// <summary>
        /// The change callback copies the value into lbRecordings, so selecting from outside goes
        /// through the history list's SelectionChanged handler, which then mirrors it into the
        /// other two lists; WPF calls the callback only when the effective value changes.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(VideoList),
                new PropertyMetadata(new PropertyChangedCallback(SelectedItemChanged)));

        public object SelectedItem
        {
            get
            {
                return this.GetValue(VideoList.SelectedItemProperty);
            }
            set
            {
                this.SetValue(VideoList.SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// Bubbling event raised after a selection has been synced across the lists; it is
        /// suppressed while UpdateRecordsList is rebuilding them.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(VideoList));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        private void RaiseSelectionChangedEvent()
        {
            // The added and removed lists are always empty, so handlers must read SelectedItem
            // rather than the event args.
            var args = new SelectionChangedEventArgs(SelectionChangedEvent, new List<BBRecording>(), new List<BBRecording>());
            RaiseEvent(args);
        }

        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);

        /// <summary>
        /// Bubbling event that carries a recording (or null), a CaptureEventKind and optional data
        /// to whichever ancestor handles it.
        /// </summary>
        public static readonly RoutedEvent CaptureActionEvent =
            EventManager.RegisterRoutedEvent("CaptureAction", RoutingStrategy.Bubble, typeof(CaptureEventHandler), typeof(VideoList));

        public event CaptureEventHandler CaptureAction
        {
            add { AddHandler(CaptureActionEvent, value); }
            remove { RemoveHandler(CaptureActionEvent, value); }
        }

        /// <summary>
        /// Returns the Result a handler left on the args after routing; every caller in this
        /// control ignores it.
        /// </summary>
        private bool RaiseCaptureActionEvent(BBRecording item, CaptureEventKind kind, object data = null)
        {
            var args = new CaptureEventArgs(CaptureActionEvent, item, kind, data);
            RaiseEvent(args);
            return args.Result;
        }

        /// <summary>
        /// Registered without metadata, so the default value is 0.0.
        /// </summary>
        public static readonly DependencyProperty PanelOpacityProperty =
            DependencyProperty.Register("PanelOpacity", typeof(double), typeof(VideoList));

        public double PanelOpacity
        {
            get
            {
                return (double)this.GetValue(VideoList.PanelOpacityProperty);
            }
            set
            {
                this.SetValue(VideoList.PanelOpacityProperty, value);
            }
        }

        /// <summary>
        /// SavePath is the start folder for the video picker and the destination for imported
        /// copies; it must be set before adding videos or projects.
        /// </summary>
        public BBRecordSettings settings { get; set; }
        /// <summary>
        /// ProjectsFolder is the start folder for the project picker and the home for copied
        /// projects; it must be set before a project is imported.
        /// </summary>
        public BBEditorSettings editorSettings { get; set; }

        public VideoList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True only while UpdateRecordsList runs. It stops the selection changes caused by
        /// clearing and refilling the lists from raising SelectionChanged to the host.
        /// </summary>
        private bool updatingList = false;

        /// <summary>
        /// Registered only for VideoList, so the cast always succeeds.
        /// </summary>
        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as VideoList;

            instance.lbRecordings.SelectedItem = instance.SelectedItem;
        }

        /// <summary>
        /// Each list wraps the same BBRecordingInfo objects in its own BBRecording items, so the
        /// union can reach one info through several wrappers. Headers, separators and placeholders
        /// have no RecordingInfo and are skipped. Only the history list's ItemsSource is checked,
        /// so this relies on UpdateRecordsList having filled all three lists together.
        /// </summary>
        public void StopThumbnailGeneration()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (lbRecordings.ItemsSource != null)
            {
                var allItems = lbRecordings.ItemsSource.Cast<BBRecording>()
                    .Union(lbRecordingsByGame.ItemsSource.Cast<BBRecording>())
                    .Union(lbRecordingsByStarred.ItemsSource.Cast<BBRecording>());

                foreach (var rec in allItems)
                {
                    if (rec.RecordingInfo != null)
                    {
                        rec.RecordingInfo.StopThumbGeneration();
                    }
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The selection is read before the rebuild because the lists get brand-new BBRecording
        /// objects. It is restored by path, and the result is null if that path is gone. Clearing
        /// lbRecordings.ItemsSource fires SelectionChanged with nothing selected, which clears the
        /// selection everywhere; updatingList keeps that, and the restore, from reaching the host.
        /// </summary>
        public void UpdateRecordsList(BBRecordsList recordsList)
        {
            updatingList = true;

            var selectedItem = lbRecordings.SelectedItem as BBRecording;

            UpdateRecordsHistoryList(recordsList);
            UpdateRecordsByGameList(recordsList);
            UpdateRecordsStarredList(recordsList);

            if (selectedItem != null)
            {
                SelectItemByPath(selectedItem.Path);
            }

            updatingList = false;
        }

        /// <summary>
        /// A negative Duration marks a screenshot. A Duration of zero or more is a video, and it is
        /// also a clip when Path differs from SourcePath (case-sensitive). Duration is in
        /// milliseconds and is passed to TimeToString in seconds, for example 65000 becomes 65.0.
        /// The item starts Collapsed and callers decide when to show it. Time uses the current
        /// culture, for example "05 March 14:30", and DateSort keeps only the date.
        /// </summary>
        private BBRecording CreateBBRecording(ListView list, BBRecording owner, BBRecordingInfo file)
        {
            var isScreenshot = file.Duration < 0;
            var time = file.CreationTime;

            return new BBRecording()
            {
                Owner = owner,
                Item = true,
                Focusable = true,
                List = list,
                IsHistoryList = list == lbRecordings,
                IsGameList = list == lbRecordingsByGame,
                IsStarredList = list == lbRecordingsByStarred,
                Visibility = Visibility.Collapsed,
                RecordingInfo = file,
                Path = file.Path,                    
                Name = file.Title,            
                GameName = file.GameName,
                Time = time.ToString("dd MMMM HH:mm"),
                DateSort = time.Date,
                Duration = PrideVex.BBUtils.TimeToString(file.Duration / 1000d),
                Screenshot = isScreenshot,
                Clip = (file.Duration >= 0) && (!file.Path.Equals(file.SourcePath)),
                Video = (file.Duration >= 0),
                Starred = file.Starred,
                New = file.New,
                TimelimitReached = file.TimelimitReached
            };
        }

        /// <summary>
        /// Inserts a separator before every header except the first, owned by the previous header,
        /// and appends one owned by the last header. For example [H1, a, H2, b] becomes [H1, a,
        /// S(H1), H2, b, S(H2)]. An empty list is left unchanged.
        /// </summary>
        private void AddSeparators(List<BBRecording> items, ListView list)
        {
            BBRecording owner = null;

            if (items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Header)
                    {
                        if (i > 0)
                        {
                            items.Insert(i, new BBRecording()
                            {
                                Owner = owner,
                                Separator = true,
                                IsHistoryList = list == lbRecordings,
                                IsGameList = list == lbRecordingsByGame,
                                IsStarredList = list == lbRecordingsByStarred,
                                Visibility = Visibility.Collapsed,
                                List = list
                            });
                            // The insert pushed the header to i+1; stepping over it lets the check
                            // below see the header and make it the new owner.
                            i++;                            
                        }
                    }

                    if (items[i].Header)
                    {
                        owner = items[i];
                    }
                }

                items.Add(new BBRecording()
                {
                    Owner = owner,
                    Separator = true,
                    IsHistoryList = list == lbRecordings,
                    IsGameList = list == lbRecordingsByGame,
                    IsStarredList = list == lbRecordingsByStarred,
                    Visibility = Visibility.Collapsed,
                    List = list
                });
            }
        }

        /// <summary>
        /// Works in two passes. The first creates one header per distinct creation date and sorts
        /// the headers newest first. The second inserts each file directly after its header.
        /// </summary>
        private void UpdateRecordsHistoryList(BBRecordsList recordsList)
        {
            // Set to null to prevent the list being repainted on every item added                
            lbRecordings.ItemsSource = null;

            // Gather all the data first
            List<BBRecording> recordsListData = new List<BBRecording>();

            foreach (var file in recordsList.files)
            {
                var videoDate = file.CreationTime.Date;

                // Headers are matched by the date part only, so all recordings from one day share
                // a header whatever their time.
                var header = recordsListData.FirstOrDefault(x => x.Header && x.DateSort == videoDate);
                if (header == null)
                {
                    // History headers start selected and never change that state. Clicking one is
                    // therefore always caught by the preview mouse handler and never stays
                    // selected.
                    header = new BBRecording()
                    {
                        Header = true,
                        HeaderSelected = true,
                        HeaderHasItems = true,
                        IsHistoryList = true,
                        Focusable = true,
                        List = lbRecordings,
                        Name = videoDate.ToString("MMM dd  dddd", CultureInfo.InvariantCulture).ToUpper(),
                        DateSort = videoDate
                    };                    

                    recordsListData.Add(header);
                }
            }

            // At this point only headers are in the list, and their dates are distinct, so the
            // descending order is well defined.
            recordsListData.Sort((x, y) => DateTime.Compare(x.DateSort, y.DateSort) * (-1));

            foreach (var file in recordsList.files)
            {
                var videoDate = file.CreationTime.Date;

                var header = recordsListData.FirstOrDefault(x => x.Header && x.DateSort == videoDate);
                // The index is looked up again for every file because earlier inserts shift the
                // headers down.
                var idx = recordsListData.IndexOf(header);

                // Each file goes straight after its header, so files under one header appear in
                // reverse input order; files f1 then f2 of the same day give H, f2, f1.
                recordsListData.Insert(idx + 1, CreateBBRecording(lbRecordings, recordsListData[idx], file));
            }

            // Recordings are made visible, while headers keep their default visibility.
            foreach (var rec in recordsListData)
            {
                if (!rec.Header)
                {
                    rec.Visibility = Visibility.Visible;
                }
            }

            // With no files, a single header showing the no-recordings text is the only entry.
            if (recordsListData.Count == 0)
            {
                recordsListData.Add(new BBRecording()
                {
                    Header = true,
                    List = lbRecordings,
                    IsHistoryList = true,
                    Name = Properties.Resources.NO_RECORDINGS_U
                });                
            }

            // Update the list in one go
            lbRecordings.ItemsSource = recordsListData;
        }

        /// <summary>
        /// Same two-pass grouping as the history list, keyed on GameName and sorted by
        /// String.Compare (culture-sensitive, with null names first). Recordings stay Collapsed
        /// from CreateBBRecording. They only appear when SelectVideoHeader opens their group, and
        /// no group is open after a rebuild.
        /// </summary>
        private void UpdateRecordsByGameList(BBRecordsList recordsList)
        {
            // Set to null to prevent the list being repainted on every item added           
            lbRecordingsByGame.ItemsSource = null;

            // Gather all the data first
            List<BBRecording> recordsListData = new List<BBRecording>();

            foreach (var file in recordsList.files)
            {
                // Matching uses the header's Name, so a recording whose GameName is null joins a
                // header whose Name is also null.
                var header = recordsListData.FirstOrDefault(x => x.Header && x.Name == file.GameName);
                if (header == null)
                {
                    header = new BBRecording()
                    {
                        Header = true,
                        HeaderHasItems = true,
                        IsGameList = true,
                        HeaderSelectable = true,
                        Focusable = true,
                        List = lbRecordingsByGame,
                        Name = file.GameName
                    };                    

                    recordsListData.Add(header);
                }
            }

            recordsListData.Sort((x, y) => String.Compare(x.Name, y.Name));

            foreach (var file in recordsList.files)
            {
                var header = recordsListData.FirstOrDefault(x => x.Header && x.Name == file.GameName);
                var idx = recordsListData.IndexOf(header);

                var rec = CreateBBRecording(lbRecordingsByGame, recordsListData[idx], file);
                rec.IsGameList = true;
                recordsListData.Insert(idx + 1, rec);
            }

            if (recordsListData.Count == 0)
            {
                recordsListData.Add(new BBRecording()
                {
                    Header = true,
                    List = lbRecordingsByGame,
                    IsGameList = true,
                    Name = Properties.Resources.NO_RECORDINGS_U
                }); 
            }

            // Update the list in one go
            lbRecordingsByGame.ItemsSource = recordsListData;
        }

        /// <summary>
        /// Holds every recording, starred or not, all visible and sorted by date newest first.
        /// Recordings from the same day have no defined order among themselves, because DateSort
        /// has no time part and List.Sort is not stable.
        /// </summary>
        private void UpdateRecordsStarredList(BBRecordsList recordsList)
        {
            // Set to null to prevent the list being repainted on every item added           
            lbRecordingsByStarred.ItemsSource = null;

            // Gather all the data first
            List<BBRecording> recordsListData = new List<BBRecording>();

            foreach (var file in recordsList.files)
            {
                var rec = CreateBBRecording(lbRecordingsByStarred, null, file);
                rec.Visibility = Visibility.Visible;
                recordsListData.Add(rec);
            }

            recordsListData.Sort((x, y) => DateTime.Compare(x.DateSort, y.DateSort) * (-1));

            // The placeholder header is always added last and is visible only when no item is
            // starred; btnStarred_Click recomputes this after each toggle.
            recordsListData.Add(new BBRecording()
            {
                Header = true,
                List = lbRecordingsByStarred,
                IsStarredList = true,
                Name = Properties.Resources.NO_RECORDINGS_U,
                Visibility = recordsListData.Count(x => x.Starred) == 0 ? Visibility.Visible : Visibility.Collapsed
            });

            // Update the list in one go
            lbRecordingsByStarred.ItemsSource = recordsListData;
        }        

        /// <summary>
        /// Returns the first item in the list whose Path equals the given string exactly, or null.
        /// </summary>
        private BBRecording GetItemByPath(ListView list, string path)
        {
            return list.Items.Cast<BBRecording>().FirstOrDefault(x => x.Path == path);
        }

        /// <summary>
        /// Always selects in the history list; the SelectionChanged handler then copies it into the
        /// other lists. A missing path clears the selection.
        /// </summary>
        public void SelectItemByPath(string Path)
        {
            SelectedItem = GetItemByPath(lbRecordings, Path);
        }

        /// <summary>
        /// Each list holds its own wrapper for a path, so the new name is written to the first
        /// match in all three.
        /// </summary>
        public void SetItemNameByPath(string Path, string Name)
        {
            foreach (var list in new[] { lbRecordings, lbRecordingsByGame, lbRecordingsByStarred })
            {
                var item = list.Items.Cast<BBRecording>().FirstOrDefault(x => x.Path == Path);
                if (item != null)
                {
                    item.Name = Name;
                }
            }
        }

        /// <summary>
        /// Updates the first matching wrapper in each of the three lists.
        /// </summary>
        public void SetItemNewByPath(string Path, bool New)
        {
            foreach (var list in new[] { lbRecordings, lbRecordingsByGame, lbRecordingsByStarred })
            {
                var item = list.Items.Cast<BBRecording>().FirstOrDefault(x => x.Path == Path);
                if (item != null)
                {
                    item.New = New;
                }
            }
        }

        /// <summary>
        /// Makes the per-game list behave like an accordion. It returns at once if the header is
        /// already open. Otherwise it marks the header selected, closes every other header, shows
        /// only items owned by this header and collapses the rest. A null header closes all groups.
        /// Any exception, such as a non-BBRecording item, is logged and swallowed.
        /// </summary>
        private void SelectVideoHeader(ListView list, BBRecording header)
        {
            try
            {
                if ((header != null) && header.HeaderSelected)
                {
                    return;
                }

                if (header != null)
                {
                    header.HeaderSelected = true;
                }

                foreach (var item in list.Items)
                {
                    var recording = item as BBRecording;

                    if (recording != header)
                    {
                        if (recording.Header)
                        {
                            recording.HeaderSelected = false;
                        }
                        else
                        {                            
                            recording.Visibility = recording.Owner == header ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
        }
        
        /// <summary>
        /// Runs before the ListView selects the clicked item. Clicking a header that is already
        /// selected clears the list's selection and arms preventListSelection. If the list had a
        /// selection, clearing it fires SelectionChanged at once and uses up the flag. Otherwise
        /// the click's own selection is the change that gets swallowed.
        /// </summary>
        private void lbRecordingsItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {            
            var item = (sender as ListViewItem).Content as BBRecording;

            if ((item != null) && item.Header && (item.HeaderSelected))
            {
                item.List.SelectedItem = null;
                preventListSelection = true;
            }
        }

        /// <summary>
        /// Set by a click on an already-open header; the next SelectionChanged of any list resets
        /// it and clears that list's selection instead of syncing.
        /// </summary>
        bool preventListSelection = false;

        /// <summary>
        /// Applies an item to one list. In the per-game list, it first opens the item's group (the
        /// header itself, or the recording's Owner). A header never stays selected, so selecting
        /// one leaves the list with no selection. The list still scrolls to it.
        /// </summary>
        private void DoSelectionChanged(ListView list, BBRecording item)
        {
            if (list == lbRecordingsByGame)
            {
                if (item != null)
                {
                    if (item.Header)
                    {
                        SelectVideoHeader(list, item);
                    }
                    else
                    {
                        SelectVideoHeader(list, item.Owner);
                    }
                }
                else
                {
                    SelectVideoHeader(list, null);
                }
            }

            if ((item == null) || (item.Header))
            {
                list.SelectedItem = null;
            }
            else
            {
                list.SelectedItem = item;
            }

            list.ScrollIntoView(item);
        }

        /// <summary>
        /// Reentrancy guard: DoSelectionChanged sets SelectedItem on every list, which fires this
        /// handler again for each of them. Those nested calls return at once, and the finally block
        /// resets the flag even if a list throws.
        /// </summary>
        private bool selectionChange = false;
        /// <summary>
        /// Shared by all three lists. The list that changed keeps its item. The other lists get
        /// their own wrapper with the same Path, or nothing when a header was chosen or the path is
        /// absent. The handler then sets SelectedItem to match the history list, and it raises
        /// SelectionChanged only outside a rebuild.
        /// </summary>
        private void lbRecordings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectionChange)
            {
                return;
            }

            var list = sender as ListView;
            var item = list.SelectedItem as BBRecording;

            if (preventListSelection)
            {
                preventListSelection = false;
                list.SelectedItem = null;
                return;
            }

            try
            {
                selectionChange = true;
                foreach (var curList in new[] { lbRecordings, lbRecordingsByGame, lbRecordingsByStarred })
                {
                    var curItem = item;

                    if (curList != list)
                    {
                        if (curItem != null)
                        {
                            if (curItem.Header)
                            {
                                curItem = null;

                            }
                            else
                            {
                                curItem = curList.Items.Cast<BBRecording>().FirstOrDefault(x => x.Path == item.Path);
                            }
                        }
                    }

                    DoSelectionChanged(curList, curItem);
                }
            }
            finally
            {
                selectionChange = false;
            }        

            // The property callback writes the same value back into lbRecordings, which is not a
            // change, so no further selection event follows.
            this.SelectedItem = lbRecordings.SelectedItem;

            if (!updatingList)
            {
                RaiseSelectionChangedEvent();
            }
        }

        /// <summary>
        /// Checked can fire while the XAML is still loading, before the list field is assigned,
        /// hence the null check; it then scrolls the newly shown list to its selection.
        /// </summary>
        private void btnHistory_Checked(object sender, RoutedEventArgs e)
        {            
            if (lbRecordings != null)
            {
                lbRecordings.ScrollIntoView(lbRecordings.SelectedItem);
            }            
        }

        private void btnByGame_Checked(object sender, RoutedEventArgs e)
        {            
            if (lbRecordingsByGame != null)
            {
                lbRecordingsByGame.ScrollIntoView(lbRecordingsByGame.SelectedItem);
            }            
        }            

        private void btnByStarred_Checked(object sender, RoutedEventArgs e)
        {            
            if (lbRecordingsByStarred != null)
            {
                lbRecordingsByStarred.ScrollIntoView(lbRecordingsByStarred.SelectedItem);
            }            
        }

        /// <summary>
        /// True only for an index inside the list whose item is neither a header nor a separator;
        /// in the starred list the item must also be starred. Visibility is not checked.
        /// </summary>
        private bool IsItemSelectable(ListView list, int index)
        {
            if ((index >= 0) && (index < list.Items.Count))
            {
                if (!(list.Items[index] as BBRecording).Header && 
                    !(list.Items[index] as BBRecording).Separator)
                {
                    if (list != lbRecordingsByStarred || (list.Items[index] as BBRecording).Starred)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks what to select once rec is removed. It tries the next item, then the previous one,
        /// then scans forward from idx+2, then backward from idx-2, and returns null if nothing
        /// qualifies. For example, in [H, a, b], removing b (index 2) finds index 3 out of range
        /// and index 1 selectable, so a is returned.
        /// </summary>
        public BBRecording GetItemToSelectAfterRemove(BBRecording rec)
        {
            BBRecording item = null;

            var idx = rec.List.Items.IndexOf(rec);

            if (IsItemSelectable(rec.List, idx + 1))
            {
                item = rec.List.Items[idx + 1] as BBRecording;
            }
            else if (IsItemSelectable(rec.List, idx - 1))
            {
                item = rec.List.Items[idx - 1] as BBRecording;
            }
            
            if (item == null)
            {
                for (int i = idx + 2; i < rec.List.Items.Count; i++)
                {
                    if (IsItemSelectable(rec.List, i))
                    {
                        item = rec.List.Items[i] as BBRecording;
                        break;
                    }
                }
            }

            if (item == null)
            {
                for (int i = idx - 2; i >= 0; i--)
                {
                    if (IsItemSelectable(rec.List, i))
                    {
                        item = rec.List.Items[i] as BBRecording;
                        break;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// The button's DataContext is the wrapper from whichever list was clicked. The toggled
        /// value is copied to the matching wrapper in all three lists so each template updates. The
        /// starred list's only header is its placeholder, so it is shown again when the star count
        /// drops to zero. The host is told last.
        /// </summary>
        private void btnStarred_Click(object sender, RoutedEventArgs e)
        {            
            var item = (sender as Button).DataContext as BBRecording;

            item.Starred = !item.Starred;

            var recItem = GetItemByPath(lbRecordings, item.Path);
            if (recItem != null)
            {
                recItem.Starred = item.Starred;
            }

            recItem = GetItemByPath(lbRecordingsByGame, item.Path);
            if (recItem != null)
            {
                recItem.Starred = item.Starred;
            }

            recItem = GetItemByPath(lbRecordingsByStarred, item.Path);
            if (recItem != null)
            {
                recItem.Starred = item.Starred;
            }

            var header = lbRecordingsByStarred.Items.Cast<BBRecording>().FirstOrDefault(x => x.Header);
            if (header != null)
            {
                var cnt = lbRecordingsByStarred.Items.Cast<BBRecording>().Count(x => x.Starred);
                header.Visibility = (cnt == 0) ? Visibility.Visible : Visibility.Collapsed;
            }

            RaiseCaptureActionEvent(item, CaptureEventKind.StarSwitch);
        }

        /// <summary>
        /// Reached by Shift-clicking Add. If a history item already uses the chosen project file,
        /// that item is selected instead. Otherwise the project is loaded, its output path is made
        /// unique, and its duration is read. It is copied into the projects folder when it lives
        /// elsewhere. Finally it is passed to the host as a one-item AddVideo list.
        /// </summary>
        private void PromptAndAddProject()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Title = Properties.Resources.Open_File;                        
            dialog.Filter = "FBX Project (*.fbxprj)|*.fbxprj";
            dialog.InitialDirectory = editorSettings.ProjectsFolder;
            dialog.Multiselect = false;

            if (dialog.ShowDialog() == true)
            {
                // Only non-header rows are tested, since headers have no RecordingInfo.
                var projectItem = lbRecordings.Items.Cast<BBRecording>().FirstOrDefault(x => !x.Header && !String.IsNullOrEmpty(x.RecordingInfo.ProjectPath) && PrideVex.BBUtils.PathsEqual(x.RecordingInfo.ProjectPath, dialog.FileName));
                if (projectItem == null)
                {
                    var fbxProject = FBXProject.Load(dialog.FileName);
                    if (fbxProject != null)
                    {
                        var originalPath = fbxProject.OutFilePath;
                        var idx = 1;

                        // Each candidate is built from the original name, not the previous
                        // candidate: clip.mp4 taken gives clip_1.mp4, then clip_2.mp4, and so on.
                        while (lbRecordings.Items.Cast<BBRecording>().Any(x => !x.Header && (PrideVex.BBUtils.PathsEqual(x.Path, fbxProject.OutFilePath))))
                        {
                            fbxProject.OutFilePath = Path.Combine(Path.GetDirectoryName(originalPath), Path.GetFileNameWithoutExtension(originalPath) + "_" + idx.ToString() + Path.GetExtension(originalPath));
                            idx++;
                        }

                        BBRecordingInfo recInfo = null;
                        using (var videoEditorCore = new VideoEditorCore())
                        {
                            if (videoEditorCore.OpenVideo(null, fbxProject.ProjectPath, false, null, TVideoRenderersCore.Auto))
                            { 
                                // VideoDuration is in seconds and is rounded up to whole
                                // milliseconds, for example 12.3401 becomes 12341; a result of
                                // zero or less leaves recInfo null and shows the loading error
                                // below.
                                var duration = (int)Math.Ceiling(videoEditorCore.VideoDuration * 1000);                            
                                if (duration > 0)
                                {
                                    recInfo = new BBRecordingInfo(fbxProject.OutFilePath, fbxProject.OutFilePath)
                                    {
                                        GameName = Properties.Resources.Imported_video,
                                        Duration = duration,
                                        CreationTime = File.GetCreationTime(fbxProject.ProjectPath),
                                        ProjectPath = fbxProject.ProjectPath
                                    };
                                }                            
                            }
                        }

                        if (recInfo != null)
                        {
                            // Trimming the trailing backslash makes GetDirectoryName return the
                            // root's parent, for example D:\Projects\P1\ becomes D:\Projects. A
                            // copy is made only when that parent differs from ProjectsFolder.
                            if (!PrideVex.BBUtils.PathsEqual(Path.GetDirectoryName(fbxProject.RootPath.Trim('\\')), editorSettings.ProjectsFolder))
                            {
                                var progressDialog = BBProgressDialog.Create(new BBProgressDialogOptions()
                                {
                                    Text = Properties.Resources.Processing_d,
                                    Caption = Properties.Resources.Add_Video,
                                    Maximum = 100,
                                    InfiniteProgress = true,
                                    DisableCancel = true
                                });

                                string newOutFilePath = VideoEditorCore.GetNewVideoPath(Properties.Resources.Imported_video, settings.SavePath);
                                string newProjectPath;
                                var fbxNewProject = VideoEditorCore.CreateFBXProject(newOutFilePath, editorSettings.ProjectsFolder, out newProjectPath);

                                // Stays false when no new project could be created or there is not
                                // enough disk space, so the fallback branch runs.
                                bool taskOk = false;

                                if (fbxNewProject != null)
                                {
                                    taskOk = false;

                                    if (!PrideVex.BBUtils.CheckPathCopySpace(fbxProject.RootPath, fbxNewProject.RootPath))
                                    {
                                        BBDialog.Show(Properties.Resources.Not_enough_space_on_disk, Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        // The whole project root is copied while an uncancellable
                                        // indefinite progress dialog is shown; the delegate's true
                                        // or false becomes taskOk, and errors are logged rather
                                        // than thrown.
                                        taskOk = progressDialog.ShowWithAsyncTask(delegate ()
                                        {
                                            try
                                            {
                                                PrideVex.BBUtils.CopyDirectory(fbxProject.RootPath, fbxNewProject.RootPath);
                                                return true;
                                            }
                                            catch (Exception ex)
                                            {
                                                BBLog.Error(MethodBase.GetCurrentMethod(), "BBUtils.CopyDirectory in catch block");
                                                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                                            }

                                            return false;
                                        });
                                    }
                                }

                                // On success the recording points at the new output path and the
                                // copied project.
                                if (taskOk)
                                {
                                    recInfo.SourcePath = newOutFilePath;
                                    recInfo.Path = newOutFilePath;
                                    recInfo.ProjectPath = fbxNewProject.ProjectPath;
                                }
                                else
                                {
                                    // Any failure removes the new project folder. Exceptions from
                                    // this, including when no new project object exists, are
                                    // ignored, and the recording keeps its original paths.
                                    try
                                    {
                                        Directory.Delete(fbxNewProject.RootPath, true);
                                    }
                                    catch { }
                                }                                
                            }

                            // The host is notified whether or not the copy succeeded.
                            RaiseCaptureActionEvent(null, CaptureEventKind.AddVideo, new List<BBRecordingInfo> { recInfo });
                        }
                        else
                        {
                            BBDialog.Show("Failed loading FBX project", Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        BBDialog.Show("Failed opening FBX project file", Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    }
                }
                else
                {
                    // When the starred view is shown and the existing item is not starred, the
                    // view switches to history so the selection can be seen.
                    lbRecordings.SelectedItem = projectItem;
                    if (btnByStarred.IsChecked == true && !projectItem.Starred)
                    {
                        btnHistory.IsChecked = true;
                    }
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Lets the user pick several videos. Files already in the history list are skipped and are
        /// only selected when a single file was picked. Each new file is opened to read its
        /// duration, and files outside SavePath are copied in under a new name. Files that fail to
        /// open are reported together, and all files that opened are sent in one AddVideo event.
        /// </summary>
        private void PromptAndAddVideo()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Title = Properties.Resources.Open_File;
            dialog.Filter = Properties.Resources.Dialog_mp4_filter;
            dialog.InitialDirectory = settings.SavePath;
            dialog.Multiselect = true;

            if (dialog.ShowDialog() == true)
            {
                var recInfos = new List<BBRecordingInfo>();
                var filesEx = new List<string>();

                foreach (var file in dialog.FileNames)
                {
                    // Compares with PathsEqual against non-header rows of the history list only.
                    var videoItem = lbRecordings.Items.Cast<BBRecording>().FirstOrDefault(x => !x.Header && PrideVex.BBUtils.PathsEqual(x.Path, file));
                    if (videoItem == null)
                    {
                        using (var videoEditorCore = new VideoEditorCore())
                        {
                            BBRecordingInfo recInfo = null;

                            if (videoEditorCore.OpenVideo(file, null, false, null, TVideoRenderersCore.Auto))
                            {
                                // Seconds become milliseconds rounded up; a zero-length or
                                // unopenable file goes to filesEx instead of recInfos.
                                var duration = (int)Math.Ceiling(videoEditorCore.VideoDuration * 1000);

                                if (duration > 0)
                                {
                                    recInfo = new BBRecordingInfo(file, file)
                                    {
                                        GameName = Properties.Resources.Imported_video,
                                        Duration = duration,
                                        CreationTime = File.GetCreationTime(file)
                                    };
                                }                                                            
                            }

                            if (recInfo != null)
                            {
                                // Copies only files whose folder differs from SavePath; files
                                // already there are used in place.
                                if (!PrideVex.BBUtils.PathsEqual(Path.GetDirectoryName(recInfo.Path), settings.SavePath))
                                {
                                    var progressDialog = BBProgressDialog.Create(new BBProgressDialogOptions()
                                    {
                                        Text = Properties.Resources.Processing_d,
                                        Caption = Properties.Resources.Add_Video,
                                        Maximum = 100,
                                        InfiniteProgress = true,
                                        DisableCancel = true
                                    });

                                    var outVideoPath = VideoEditorCore.GetNewVideoPath(Properties.Resources.Imported_video, settings.SavePath);

                                    bool taskOk = false;

                                    if (!PrideVex.BBUtils.CheckPathCopySpace(recInfo.Path, outVideoPath))
                                    {
                                        BBDialog.Show(Properties.Resources.Not_enough_space_on_disk, Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                                    }
                                    else
                                    {
                                        taskOk = progressDialog.ShowWithAsyncTask(delegate ()
                                        {
                                            try
                                            {
                                                // The copy overwrites any file at the new path. If
                                                // the copy fails or space is short, recInfo keeps
                                                // the original path and is still added.
                                                File.Copy(recInfo.Path, outVideoPath, true);
                                                return true;
                                            }
                                            catch (Exception ex)
                                            {
                                                BBLog.Error(MethodBase.GetCurrentMethod(), "File.Copy in catch block");
                                                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                                            }

                                            return false;
                                        });
                                    }

                                    if (taskOk)
                                    {
                                        recInfo.SourcePath = outVideoPath;
                                        recInfo.Path = outVideoPath;
                                    }                             
                                }

                                recInfos.Add(recInfo);
                            }
                            else
                            {
                                filesEx.Add(Path.GetFileName(file));
                            }                            
                        }
                    }
                    else
                    {
                        // Selecting an existing item only makes sense when one file was picked;
                        // with several, duplicates are skipped silently.
                        if (dialog.FileNames.Count() == 1)
                        {
                            lbRecordings.SelectedItem = videoItem;
                            if (btnByStarred.IsChecked == true && !videoItem.Starred)
                            {
                                btnHistory.IsChecked = true;
                            }
                        }
                    }
                }

                if (filesEx.Count > 0)
                {
                    // One failed file gets a plain message. Several get a list with each name on
                    // its own line, indented by four spaces.
                    if (dialog.FileNames.Count() == 1)
                    {
                        BBDialog.Show(Properties.Resources.Failed_opening_video_file, Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    }
                    else
                    {
                        BBDialog.Show(string.Format(Properties.Resources.Failed_opening_video_files, "    " + String.Join("\r\n    ", filesEx)), Properties.Resources.Add_Video, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                    }
                }

                // Nothing is raised when every file was a duplicate or failed.
                if (recInfos.Count > 0)
                {
                    RaiseCaptureActionEvent(null, CaptureEventKind.AddVideo, recInfos);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Shift held when the click is handled switches from video import to project import.
        /// </summary>
        private void btnAddVideo_Click(object sender, RoutedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                PromptAndAddProject();
            }
            else
            {
                PromptAndAddVideo();
            }  
        }

        /// <summary>
        /// Space is re-raised with the same event args on the control's parent element, so handlers
        /// there see Space pressed on a list item.
        /// </summary>
        private void lbRecordingsItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                (this.Parent as FrameworkElement).RaiseEvent(e);
            }
        }

        /// <summary>
        /// Sends no item, unlike menuEdit_Click which passes the clicked recording.
        /// </summary>
        private void lbRecordingsItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RaiseCaptureActionEvent(null, CaptureEventKind.Edit);
        }

        /// <summary>
        /// A second click closes an open menu. Otherwise the menu opens with Left placement, which
        /// lines its right edge up with the button's left edge. The offsets then shift it right by
        /// the button's width and down by its height, so it opens below the button with their right
        /// edges aligned. PlacementTarget set here is what menuRename_Click later relies on.
        /// </summary>
        private void btnDots_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button.ContextMenu.IsVisible)
            {
                button.ContextMenu.IsOpen = false;
            }
            else
            {
                button.ContextMenu.IsEnabled = true;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.HorizontalOffset = button.ActualWidth;
                button.ContextMenu.VerticalOffset = button.ActualHeight;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The MenuItem's DataContext is the row's recording, which the host receives with the
        /// Delete kind.
        /// </summary>
        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as MenuItem).DataContext as BBRecording;
            RaiseCaptureActionEvent(item, CaptureEventKind.Delete);
        }

        /// <summary>
        /// Walks from the menu item to its ContextMenu, then to the dots button it was placed on,
        /// then to the button's parent. It finds the row's name TextBlock there and starts editing
        /// it.
        /// </summary>
        private void menuRename_Click(object sender, RoutedEventArgs e)
        {
            var parent = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as Button).Parent as UIElement;

            var textBlock = PrideVex.BBUtils.FindChild<TextBlock>(parent, "textBlockVideoName");
            StartEditVideoName(textBlock);            
        }

        private void menuEdit_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as MenuItem).DataContext as BBRecording;
            RaiseCaptureActionEvent(item, CaptureEventKind.Edit);
        }

        /// <summary>
        /// Maps the name TextBlock to its TextBox, or back, by their fixed names under the same
        /// parent; any other element or null gives null.
        /// </summary>
        private FrameworkElement FindVideoNameSibling(FrameworkElement element)
        {
            if (element != null)
            {
                if (element.Name == "textBlockVideoName")
                {
                    return PrideVex.BBUtils.FindChild<TextBox>(element.Parent, "textBoxVideoName");
                }
                else if (element.Name == "textBoxVideoName")
                {
                    return PrideVex.BBUtils.FindChild<TextBlock>(element.Parent, "textBlockVideoName");
                }
            }

            return null;
        }

        /// <summary>
        /// Text when editing began. Escape uses it to restore the name, and StopEditVideoName uses
        /// it to spot a change. It is updated on every rename, so a second stop for the same edit
        /// (for example from LostFocus after Return) finds no change and raises no second Rename.
        /// </summary>
        private string videoNameValue = null;

        /// <summary>
        /// StartEditVideoName fills the TextBox before focusing it, so this captures the current
        /// name.
        /// </summary>
        private void TextBoxVideoName_GotFocus(object sender, RoutedEventArgs e)
        {
            videoNameValue = (sender as TextBox).Text;
        }    
        
        private void TextBoxVideoName_LostFocus(object sender, RoutedEventArgs e)
        {
            StopEditVideoName(sender as TextBox);
        }

        private void TextBoxVideoName_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    StopEditVideoName(sender as TextBox);
                    break;

                // The old text is restored first, so StopEditVideoName sees no change and raises
                // nothing.
                case Key.Escape:
                    (sender as TextBox).Text = videoNameValue;
                    StopEditVideoName(sender as TextBox);
                    break;
            }
        }

        /// <summary>
        /// Copies the shown name into the TextBox and swaps their visibility. Focus and select-all
        /// are queued on the dispatcher so they run after the visibility change has been processed.
        /// </summary>
        private void StartEditVideoName(TextBlock videoName)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");            

            var edtVideoName = FindVideoNameSibling(videoName) as TextBox;
            if (edtVideoName != null)
            {
                edtVideoName.Text = videoName.Text;
                videoName.Visibility = Visibility.Collapsed;
                edtVideoName.Visibility = Visibility.Visible;
                this.Dispatcher.BeginInvoke(new Action(() => { edtVideoName.Focus(); edtVideoName.SelectAll(); }));
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Raises Rename with the row's recording and the new text only when the text changed. The
        /// TextBlock then shows the edited text and replaces the TextBox, whatever Result the host
        /// returned.
        /// </summary>
        private void StopEditVideoName(TextBox edtVideoName)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            if (videoNameValue != edtVideoName.Text)
            {
                videoNameValue = edtVideoName.Text;

                var item = edtVideoName.DataContext as BBRecording;
                RaiseCaptureActionEvent(item, CaptureEventKind.Rename, videoNameValue);
            }

            var videoName = FindVideoNameSibling(edtVideoName) as TextBlock;
            if (videoName != null)
            {
                videoName.Text = edtVideoName.Text;
                videoName.Visibility = Visibility.Visible; 
                edtVideoName.Visibility = Visibility.Collapsed;
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Raises JoinVideoTest with no item and no data.
        /// </summary>
        private void btnJoinVideo_Click(object sender, RoutedEventArgs e)
        {
            RaiseCaptureActionEvent(null, CaptureEventKind.JoinVideoTest);
        }
    }

    #endregion
}
