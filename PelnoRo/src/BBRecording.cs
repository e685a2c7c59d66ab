/*
 * Holds the state of one list row in plain fields, each exposed through a property whose setter
 * calls Set. Set stores the value and then raises PropertyChanged with that property's own name,
 * which it gets through CallerMemberName. Listeners such as WPF bindings hear of every assignment,
 * including one that stores the same value again. Owner lets a row point to another row, and List
 * points to the ListView that shows it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using BBGamesRecorderCore;

namespace PelnoRo
{
    /// <summary>
    /// One row of the recordings lists: a day or game header, a separator, or a recording. Rows
    /// are changed while they are shown (star, name, header selection, visibility), so every
    /// property tells the list when it changes.
    /// </summary>
    public class BBRecording : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name parameter defaults to the calling member's name, so a property setter that
        /// passes no name raises the event under its own property name.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // The field is written before the event is raised, so a handler that reads the
            // property back sees the new value.
            field = value;
            // The null-conditional call skips raising the event while nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private bool header, headerSelected, headerHasItems, headerSelectable, separator, item, focusable;
        private bool video, clip, screenshot, starred, isNew, timelimitReached;
        private bool isHistoryList, isGameList, isStarredList;
        private string name, path, gameName, time, duration;
        /// <summary>
        /// Until it is set, this field holds DateTime.MinValue.
        /// </summary>
        private DateTime dateSort;
        /// <summary>
        /// Until it is set, this field holds the enum's default, Visibility.Visible.
        /// </summary>
        private Visibility visibility;
        private ListView list;
        private BBRecording owner;
        private BBRecordingInfo recordingInfo;

        public bool Header { get { return header; } set { Set(ref header, value); } }
        public bool HeaderSelected { get { return headerSelected; } set { Set(ref headerSelected, value); } }
        public bool HeaderHasItems { get { return headerHasItems; } set { Set(ref headerHasItems, value); } }
        public bool HeaderSelectable { get { return headerSelectable; } set { Set(ref headerSelectable, value); } }
        public bool Separator { get { return separator; } set { Set(ref separator, value); } }
        public bool Item { get { return item; } set { Set(ref item, value); } }
        public bool Focusable { get { return focusable; } set { Set(ref focusable, value); } }
        public bool Video { get { return video; } set { Set(ref video, value); } }
        public bool Clip { get { return clip; } set { Set(ref clip, value); } }
        public bool Screenshot { get { return screenshot; } set { Set(ref screenshot, value); } }
        public bool Starred { get { return starred; } set { Set(ref starred, value); } }
        /// <summary>
        /// The property is named New, but its field is isNew because new is a C# keyword.
        /// </summary>
        public bool New { get { return isNew; } set { Set(ref isNew, value); } }
        public bool TimelimitReached { get { return timelimitReached; } set { Set(ref timelimitReached, value); } }
        public bool IsHistoryList { get { return isHistoryList; } set { Set(ref isHistoryList, value); } }
        public bool IsGameList { get { return isGameList; } set { Set(ref isGameList, value); } }
        public bool IsStarredList { get { return isStarredList; } set { Set(ref isStarredList, value); } }
        public string Name { get { return name; } set { Set(ref name, value); } }
        public string Path { get { return path; } set { Set(ref path, value); } }
        public string GameName { get { return gameName; } set { Set(ref gameName, value); } }
        public string Time { get { return time; } set { Set(ref time, value); } }
        public string Duration { get { return duration; } set { Set(ref duration, value); } }
        public DateTime DateSort { get { return dateSort; } set { Set(ref dateSort, value); } }
        public Visibility Visibility { get { return visibility; } set { Set(ref visibility, value); } }
        /// <summary>
        /// Holds a reference to the WPF ListView control, so the row keeps that control alive for
        /// as long as the row is referenced.
        /// </summary>
        public ListView List { get { return list; } set { Set(ref list, value); } }
        public BBRecording Owner { get { return owner; } set { Set(ref owner, value); } }
        public BBRecordingInfo RecordingInfo { get { return recordingInfo; } set { Set(ref recordingInfo, value); } }
    }
}
