/*
 * Shows the sound library as one flat list in which header items group the sounds. Built-in sounds
 * are grouped by the text before the first hyphen in their name, and user-added files go under the
 * Custom header. UpdateList rebuilds the list, AddSound places each entry under its header, and
 * MoveHeaderToTop lifts a whole group to the front. Button handlers preview sounds through one
 * shared MediaPlayer and report adds, removals and picks to the host as FormCustom side-dialog
 * events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BBLogLibraryCore;
using Microsoft.Win32;
using PelnoRo.Sound;

namespace PelnoRo
{
    public partial class SideDialogSoundList : SideDialogWithButtons
    {
        /// <summary>
        /// Created lazily by InitMediaPlayer and used both for previews and for checking newly
        /// chosen files.
        /// </summary>
        MediaPlayer mediaPlayer;

        public SideDialogSoundList()
             : base(SideDialogButtons.Close, null, false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void MoveHeaderToTop(ObservableCollection<SoundListItem> list, string headerTitle)
        {
            // Header titles are stored upper-case, so the argument is upper-cased for the lookup.
            // If there is no such header, the list is left as is.
            var header = list.FirstOrDefault(x => x.IsHeader && x.Title == headerTitle.ToUpper());
            if (header == null) return;
            var items = new List<SoundListItem>();
            int index = list.IndexOf(header);
            // Takes out the header and the items after it, up to the next header or the end of the
            // list. It then reinserts them from index 0 in their old order, so the group becomes
            // the first one.
            while (index < list.Count && (list[index] == header || !list[index].IsHeader))
            {
                items.Add(list[index]);
                list.RemoveAt(index);
            }
            index = 0;
            foreach (var item in items)
            {
                list.Insert(index, item);
                index++;
            }
        }

        private SoundListItem AddSound(bool addToEnd, string path, bool canRemove, ObservableCollection<SoundListItem> list)
        {
            var title = Path.GetFileNameWithoutExtension(path).Trim();
            var headerTitle = Properties.Resources.Custom;
            // Built-in names are split at the first hyphen, so "Rock - Drums" gives header ROCK
            // and title Drums. With no hyphen, p is -1, the header is empty and becomes Others,
            // and the title is the whole name.
            if (!canRemove)
            {
                var fn = Path.GetFileNameWithoutExtension(path);
                var p = fn.IndexOf('-');
                headerTitle = fn.Substring(0, Math.Max(0, p)).Trim();
                if (string.IsNullOrEmpty(headerTitle))
                {
                    headerTitle = Properties.Resources.Others;
                }
                title = fn.Substring(p + 1).Trim();
            }
            headerTitle = headerTitle.ToUpper();
            var hi = list.FirstOrDefault(x => x.IsHeader && x.Title == headerTitle);
            // A missing header is appended, so groups appear in the order their first sound
            // arrives.
            if (hi == null)
            {
                hi = new SoundListItem() { IsHeader = true, Title = headerTitle };
                list.Add(hi);
            }
            // Without addToEnd the item goes straight after its header, so the newest custom file
            // is listed first in its group.
            int index = list.IndexOf(hi) + 1;
            if (addToEnd) //для новых таблица берётся за конец списка: надо пропустить весь список сэмплов данного жанра
                while (index < list.Count && !list[index].IsHeader)
                    index++;
            var item = new SoundListItem() { Path = path, Title = title, CanRemove = canRemove };
            list.Insert(index, item);
            return item;
        }

        public void UpdateList(List<string> sounds, List<string> customSounds)
        {
            lbSounds.ItemsSource = null;
            var list = new ObservableCollection<SoundListItem>();
            foreach (var path in sounds)
            {
                // Built-in sounds are passed without folder or extension, so their Path is a bare
                // name. Custom files keep their full path.
                AddSound(true, Path.GetFileNameWithoutExtension(path), false, list);
            }
            foreach (var path in customSounds)
            {
                AddSound(true, path, true, list);
            }
            lbSounds.ItemsSource = list;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e) //DeleteButtonClick
        {
            var item = (sender as Button).DataContext as SoundListItem;
            // Built-in items are never removed. For a custom item the host gets a Remove event
            // carrying its path.
            if (!item.CanRemove) return;
            (lbSounds.ItemsSource as ObservableCollection<SoundListItem>).Remove(item);
            SideDialogSoundItemData sdata = new SideDialogSoundItemData() { path = item.Path };
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.Remove, sdata);
        }

        private void InitMediaPlayer()
        {
            if (mediaPlayer == null)
                mediaPlayer = new MediaPlayer();
            // Any current media is stopped and closed even when the player is reused, so the next
            // Open starts from an idle player.
            CloseMediaPlayer();
        }

        private void CloseMediaPlayer()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Close();
            }
        }

        private void btnAddCustom_Click(object sender, RoutedEventArgs e) //AddCustomButtonClick
        {
            CloseMediaPlayer();
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Properties.Resources.Open_File;
            dlg.Filter = Properties.Resources.Dialog_sound_filter;
            dlg.Multiselect = true;
            if (dlg.ShowDialog() == true)
            {
                foreach (var fn in dlg.FileNames)
                {
                    // A file is skipped if SoundSettings.IsAllowed rejects it or if opening it
                    // throws, which is only logged. Each accepted file raises an Add event before
                    // it appears in the list.
                    if (SoundSettings.IsAllowed(fn))
                    {
                        bool isAllowed = false;
                        try
                        {
                            InitMediaPlayer();
                            mediaPlayer.Open(new Uri(fn));
                            isAllowed = true;
                        }
                        catch (Exception ex)
                        {
                            BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block for file {0}", fn);
                            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                        }
                        if (isAllowed)
                        {
                            SideDialogSoundItemData sdata = new SideDialogSoundItemData() { path = fn };
                            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.Add, sdata);
                            // The new item goes to the front of the Custom group. That group is
                            // then moved to the top, and the list scrolls to the item.
                            var item = AddSound(false, sdata.path, true, lbSounds.ItemsSource as ObservableCollection<SoundListItem>);
                            MoveHeaderToTop(lbSounds.ItemsSource as ObservableCollection<SoundListItem>, Properties.Resources.Custom);
                            lbSounds.ScrollIntoView(item);
                        }
                    }
                }
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e) //PlayButtonClick
        {
            InitMediaPlayer();
            try
            {
                var path = ((sender as Button).DataContext as SoundListItem).Path;
                // The path is passed by reference so SoundManager.UpdateSourcePath can replace it
                // before opening, which matters for built-in items whose Path is only a name. A
                // failure here is only logged.
                SoundManager.UpdateSourcePath(ref path);
                mediaPlayer.Open(new Uri(path));
                mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e) //AddButtonClick
        {
            // Playback stops first. The host then learns which sound was picked through a DragItem
            // event carrying its path and title.
            CloseMediaPlayer();
            var item = (sender as Button).DataContext as SoundListItem;
            SideDialogSoundItemData sdata = new SideDialogSoundItemData() { path = item.Path, title = item.Title };
            RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.DragItem, sdata);
        }

        private void SideDialogWithButtons_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Playback stops whenever the dialog is shown or hidden.
            CloseMediaPlayer();
        }
    }
}
