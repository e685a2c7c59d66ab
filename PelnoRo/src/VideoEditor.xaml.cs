/*
 * Runs a WPF video editing panel that ties a video player, a timeline and a set of side dialogs to
 * an editor core holding markers, visual objects (text boxes, stickers), sound objects and speed
 * effects. Dialog, menu and mouse handlers turn user actions into calls to ExecuteCommand. That
 * method stops and holds playback, asks the core to create a project when the editor is not on one
 * yet, records an undo step and runs the edit. It then reloads markers, objects and timeline
 * state, or rolls the step back when the edit does not succeed. Only one visual object is edited
 * at a time, through the VisualManager's edit control; SaveVisualObject commits it as its own
 * undoable command and is called before play, fullscreen, exports, sharing and close. The undo
 * count at the last full render, lastMP4ExportUndoStep, decides whether the output MP4 is stale.
 * Results leave the control as bubbling VideoEditorAction and CaptureAction routed events, whose
 * handlers can hand a Result back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Threading;
using PelnoRo.Visual;
using PelnoRo.Sound;
using FBXPlayerCore;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using BBCustomControls;
using PrideVex;
using System.Windows.Automation;

namespace PelnoRo
{
    /// <summary>
    /// Interaction logic for VideoEditor.xaml
    /// </summary>
    public partial class VideoEditor : System.Windows.Controls.UserControl
    {
        //dependency properties
        public static readonly System.Windows.DependencyProperty DevModeProperty =
            System.Windows.DependencyProperty.Register("DevMode", typeof(bool), typeof(VideoEditor),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnDevModeChanged)) );
        /// <summary>
        /// Wrapper over the DevMode dependency property, which defaults to false.
        /// </summary>
        public bool DevMode
        {
            get { return (bool)GetValue(DevModeProperty); }
            set { SetValue(DevModeProperty, value); }
        }
        /// <summary>
        /// AddOwner shares VideoPlayer's VolumeLevel property identity and metadata with this
        /// control instead of registering a new property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty VolumeLevelProperty = VideoPlayer.VolumeLevelProperty.AddOwner(typeof(VideoEditor));
        /// <summary>
        /// The routed event is shared the same way, so a VolumeLevelChanged raised by the embedded
        /// player bubbles up and reaches handlers attached to this editor through the event below.
        /// </summary>
        public static readonly System.Windows.RoutedEvent VolumeLevelChangedEvent = VideoPlayer.VolumeLevelChangedEvent.AddOwner(typeof(VideoEditor));
        public double VolumeLevel
        {
            get { return (double)GetValue(VolumeLevelProperty); }
            set { SetValue(VolumeLevelProperty, value); }
        }
        public event System.Windows.RoutedPropertyChangedEventHandler<double> VolumeLevelChanged
        {
            add { AddHandler(VolumeLevelChangedEvent, value); }
            remove { RemoveHandler(VolumeLevelChangedEvent, value); }
        }
        public delegate void VideoEditorEventHandler(System.Object sender, VideoEditorEventArgs e);
        /// <summary>
        /// Bubbling event that carries every request to the host: close, new clip, open another
        /// recording, changed paths, usage statistics, crash-state info and operation start/end.
        /// </summary>
        public static readonly System.Windows.RoutedEvent VideoEditorActionEvent = EventManager.RegisterRoutedEvent(
            "VideoEditorAction",
            System.Windows.RoutingStrategy.Bubble,
            typeof(VideoEditorEventHandler),
            typeof(VideoEditor));
        public event VideoEditorEventHandler VideoEditorAction
        {
            add { AddHandler(VideoEditorActionEvent, value); }
            remove { RemoveHandler(VideoEditorActionEvent, value); }
        }
        /// <summary>
        /// Builds the args, raises them synchronously and returns whatever Result a handler wrote
        /// into them; with no handler the Result is whatever the args start with.
        /// </summary>
        private bool RaiseVideoEditorActionEvent(VideoEditorEventKind kind, object data = null)
        {
            VideoEditorEventArgs newEventArgs = new VideoEditorEventArgs(VideoEditorActionEvent, kind, data);
            RaiseEvent(newEventArgs);
            return newEventArgs.Result;
        }
        //capture event
        public delegate void CaptureEventHandler(System.Object sender, CaptureEventArgs e);
        public static readonly System.Windows.RoutedEvent CaptureActionEvent = EventManager.RegisterRoutedEvent(
            "CaptureAction",
            System.Windows.RoutingStrategy.Bubble,
            typeof(CaptureEventHandler),
            typeof(VideoEditor));
        public event CaptureEventHandler CaptureAction
        {
            add { AddHandler(CaptureActionEvent, value); }
            remove { RemoveHandler(CaptureActionEvent, value); }
        }
        /// <summary>
        /// Same pattern as RaiseVideoEditorActionEvent, used to pass player toolbar actions
        /// (shares, open folder, rename and the like) on to the host together with the recording
        /// item and payload.
        /// </summary>
        private bool RaiseCaptureActionEvent(BBRecording item, CaptureEventKind kind, object data = null)
        {
            CaptureEventArgs newEventArgs = new CaptureEventArgs(CaptureActionEvent, item, kind, data);
            RaiseEvent(newEventArgs);
            return newEventArgs.Result;
        }
        //timeline scale
        public static readonly System.Windows.DependencyProperty TimelineScaleProperty =
            System.Windows.DependencyProperty.Register("TimelineScale", typeof(double), typeof(VideoEditor),
            new FrameworkPropertyMetadata(0.1, new System.Windows.PropertyChangedCallback(OnTimelineScaleChanged)));
        /// <summary>
        /// Reuses RangeBase.ValueChangedEvent as this control's TimelineScaleChanged, so value
        /// changes that bubble up from any child RangeBase, such as the scale slider, reach
        /// handlers attached here.
        /// </summary>
        public static readonly System.Windows.RoutedEvent TimelineScaleChangedEvent = System.Windows.Controls.Primitives.RangeBase.ValueChangedEvent.AddOwner(typeof(VideoEditor));
        public double TimelineScale
        {
            get { return (double)GetValue(TimelineScaleProperty) ;}
            set { SetValue(TimelineScaleProperty, value); }
        }
        public event System.Windows.RoutedPropertyChangedEventHandler<double> TimelineScaleChanged
        {
            add { AddHandler(TimelineScaleChangedEvent, value); }
            remove { RemoveHandler(TimelineScaleChangedEvent, value); }
        }
        /// <summary>
        /// Change callback for TimelineScale: pushes the value into the timeline, shows it as a
        /// whole percent and enables the +/- buttons only while the value is strictly inside the
        /// slider's range. The sender is cast without a check, so the property must only be set on
        /// a VideoEditor.
        /// </summary>
        private static void OnTimelineScaleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            VideoEditor videoEditor = sender as VideoEditor;
            videoEditor.timeline.Scale = (double)e.NewValue;
            // The int cast truncates: a scale of 0.256 gives 25.6 and shows as 25%.
            videoEditor.lblTimelineScale.Text = ((int)(videoEditor.timeline.Scale * 100)).ToString() + "%";
            videoEditor.btnTimelineScaleIncrease.IsEnabled = (double)e.NewValue < videoEditor.timelineScale.Maximum;
            videoEditor.btnTimelineScaleDecrease.IsEnabled = (double)e.NewValue > videoEditor.timelineScale.Minimum;
        }
        //other
        public static readonly System.Windows.DependencyProperty PanelOpacityProperty = System.Windows.DependencyProperty.Register(
            "PanelOpacity", typeof(double), typeof(VideoEditor));
        /// <summary>
        /// Registered without metadata, so its value is 0.0 until something sets it.
        /// </summary>
        public double PanelOpacity
        {
            get { return (double)GetValue(PanelOpacityProperty); }
            set { SetValue(PanelOpacityProperty, value); }
        }

        /// <summary>
        /// Output MP4 path for the open recording: taken from RecInfo.Path on open, moved by
        /// ExportOutFile when it renders to a new name, and set to null by CloseVideo.
        /// </summary>
        public string OutFilePath { get; private set; }
        /// <summary>
        /// Holds the clone made in EditVideo; project creation, output renames and the Rename
        /// action update its ProjectPath, Path and Title.
        /// </summary>
        public BBRecordingInfo RecInfo { get; private set; }
        /// <summary>
        /// While true, CheckVisualObject leaves the edited object open even when the playhead
        /// leaves its time span; SaveVisualObject and CancelVisualObject clear it.
        /// </summary>
        public bool EditObjectLocked { get; set; }
        public BBRecordSettings settings { get; set; }                          //recorder settings
        public BBEditorSettings editorSettings { get; set; }                          //editor settings
        /// <summary>
        /// Set from the result of the player's Opened state and cleared by CloseVideo; gates
        /// isProject and the select-all and clear-selection shortcuts.
        /// </summary>
        public bool IsEditing { get; private set; }
        public bool isProject { get { return IsEditing && EditorCore.IsFBXProject;} }
        public bool isPlaying { get { return videoPlayer.IsPlaying; } }
        public VideoPlayer VideoPlayer { get { return videoPlayer; }}
        /// <summary>
        /// True only for a project with at least one undo step; a recording that has not become a
        /// project reports no changes.
        /// </summary>
        public bool Modified
        {
            get
            {
                if (isProject && UndoManager.GetUndoSteps() > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Scans every undo step and reports true if any carries UndoEditorParams with IsVisual
        /// set, so steps created as non-visual, such as markers, exports and clips, do not count as
        /// visual changes.
        /// </summary>
        public bool VisualModified
        {
            get
            {
                if (Modified)
                {
                    int count = UndoManager.GetUndoSteps();
                    for (uint i = 0; i < count; ++i)
                    {
                        UndoEditorParams prm = UndoManager.GetUndoStepCustomParams(i) as UndoEditorParams;
                        if (prm != null && prm.IsVisual)
                            return true;
                    }
                    return false;
                }
                return false;
            }
        }
        public bool isEditAllowed { get { return true; } }
        /// <summary>
        /// True while the clip-complete item is selected in the main menu; UpdateForm then disables
        /// the menu, undo/redo and most actions.
        /// </summary>
        public bool isPopupOperation { get { return lbMainMenuClipComplete.IsSelected; } }
        /// <summary>
        /// Selecting all frames is allowed only when the freeze-frame dialog is hidden, and the MP4
        /// and GIF export dialogs are each hidden or set to save selected frames.
        /// </summary>
        public bool isSelectionEnabled
        {
            get
            {
                return (dlgFreezeFrame.IsVisible == false) && (dlgExportMP4.IsVisible == false || dlgExportMP4.cbxSaveSelectedFrames.IsSelected) &&
                       (dlgExportGIF.IsVisible == false || dlgExportGIF.rbSaveSelectedFrames.IsChecked == true);
            }
        }
        public int VisualObjectsCount { get { return VisualManager == null ? 0 : VisualManager.Objects.Count; } }
        /// <summary>
        /// True for the span of ExecuteCommand; SelectAllFrames and ClearSelection do nothing while
        /// it is set.
        /// </summary>
        public bool ExecutingCommand { get; private set; }
        public VisualSettings visualSettings { get; private set; }
        public SoundSettings soundSettings { get; private set; }
        /// <summary>
        /// Each of these accessors returns null until videoPlayer and its Editor exist; methods
        /// that use them without a null check rely on a video being open.
        /// </summary>
        public VideoEditorCore EditorCore { get { return videoPlayer == null ? null : videoPlayer.Editor; } }
        public TFBXUndoRedoManager UndoManager { get { return EditorCore == null ? null : EditorCore.undoRedoManager; } }
        public VisualManager VisualManager { get { return EditorCore == null ? null : EditorCore.VisualManager; } }
        public SoundManager SoundManager { get { return EditorCore == null ? null : EditorCore.SoundManager; } }

        /// <summary>
        /// Markers passed to EditVideo, kept so ExecuteCommand can reopen the video with the same
        /// defaults after a failed project update.
        /// </summary>
        List<BBRecordMarker> DefaultMarkers = new List<BBRecordMarker>();
        // Keep track of all objects that we can give a reliable stat for.
        List<KeyValuePair<uint, string>> AddedStickers = new List<KeyValuePair<uint, string>>();
        /// <summary>
        /// Same bookkeeping as AddedStickers, pairing a sound object id with its source path or
        /// "Custom".
        /// </summary>
        List<KeyValuePair<uint, string>> AddedSounds = new List<KeyValuePair<uint, string>>();
        /// <summary>
        /// Undo step count at the moment ExportOutFile last rendered OutFilePath. A value of 0
        /// means no render this session, or one that a later visual change made stale.
        /// IsLastMP4ExportOutOfDate and CreateUndoRedoStep compare it with the undo manager's
        /// current count.
        /// </summary>
        int lastMP4ExportUndoStep;
        /// <summary>
        /// Guards LazyInit so that settings and the dialog lists are loaded only once per control.
        /// </summary>
        bool bLoaded = false;
        /// <summary>
        /// Old output paths replaced by a re-render to a new name; CloseVideo deletes those that no
        /// saved recording still points at.
        /// </summary>
        List<string> DeleteOnCloseFiles = new List<string>();
        /// <summary>
        /// Set when DeleteOutFile throws and cleared when a deletion succeeds. While set,
        /// ExportOutFile re-renders to a fresh name and CloseVideo tries the deletion again.
        /// </summary>
        bool failedDeleteOutFile = false;

        public VideoEditor()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            InitializeComponent();
            // The dialogs find the editor through their DataContext (PlayFxDialog.UpdateMargins).
            DataContext = this;
            ExecutingCommand = false;
			timeline.videoEditor = this;
            IsEditing = false;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Loads the visual and sound settings and fills the text box, sticker and sound dialogs
        /// from them. visualSettings and soundSettings stay null until this has run, so it must
        /// come before any handler that uses them; calls after the first return at once.
        /// </summary>
        public void LazyInit()
        {
            if (bLoaded)
                return;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            visualSettings = VisualSettings.Load();
            soundSettings = SoundSettings.Load();

            dlgTextBoxList.UpdateList(visualSettings.DefaultTextBoxList);
            dlgTextBox.VisualSettings = visualSettings;
            dlgTextBox.UpdateFontList();

            dlgStickerList.VisualSettings = visualSettings;
            dlgStickerList.UpdateList(visualSettings.DefaultStickerList, visualSettings.CustomStickerList, visualSettings.FavouriteStickerList, visualSettings.RecentStickerList);
            // The sticker dialog is given the sound lists too, and the sound list handlers below
            // refresh it whenever a custom sound is added or removed.
            dlgSticker.UpdateSoundList(soundSettings.DefaultSoundList, soundSettings.CustomSoundList);

            dlgSoundList.UpdateList(soundSettings.DefaultSoundList, soundSettings.CustomSoundList);

            bLoaded = true;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        static void OnDevModeChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens a recording for editing. It resets the per-session lists and the render counter,
        /// clones the recording info and empties the timeline. It then awaits the player opening
        /// the video with its project and seeks both player and timeline to position. IsEditing
        /// becomes true only later, when the player raises Opened with a success result.
        /// </summary>
        public async Task EditVideo(BBRecordingInfo recInfo, double position, List<BBRecordMarker> defaultMarkers = null)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, recInfo = {0}", recInfo);
            // Reports the editing state for crash statistics; the Opened handler clears it again
            // by sending null.
            RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditing);

            AddedStickers.Clear();
            AddedSounds.Clear();

            timeline.KeepSelection = false;
            // A new session starts with no rendered output, so staleness falls back to
            // VisualModified.
            lastMP4ExportUndoStep = 0;
            RecInfo = (BBRecordingInfo)recInfo.Clone();
            string path = RecInfo.Path;
            OutFilePath = path;
            // ExecuteCommand reopens with DefaultMarkers itself; when the same list comes back in,
            // clearing it first would also empty the argument, so the copy is made only for a
            // different list.
            if (defaultMarkers != DefaultMarkers)
            {
                DefaultMarkers.Clear();
                if (defaultMarkers != null) DefaultMarkers.AddRange(defaultMarkers);
            }
            // Dispatcher.Invoke waits until the callback has run even at Background priority, so
            // the timeline is empty before the open starts.
            Dispatcher.Invoke(() =>
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "EditVideo, async part, before timeline.SetVideoProps");
                timeline.SetVideoProps(0, 0.0);
                BBLog.Info(MethodBase.GetCurrentMethod(), "EditVideo, async part, after timeline.SetVideoProps");
            }, DispatcherPriority.Background);
            // IsClip is set when the recording's path is not its source path.
            await videoPlayer.OpenVideo(path, RecInfo.ProjectPath, new VideoPlayerOpenParams()
            {
                Title = RecInfo.Title,
                CreationTime = RecInfo.CreationTime,
                DefaultMarkers = DefaultMarkers,
                IsClip = !RecInfo.Path.Equals(RecInfo.SourcePath),
            });
            // The player and the timeline are set separately; the timeline does not follow the
            // player here because the position is written to both.
            videoPlayer.Position = position;
            timeline.Position = position;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Ends the session. It commits any open visual edit, saves the undo state and the project,
        /// and clears objects, timeline and player. It then deletes the output MP4 when it is stale
        /// or an earlier deletion failed, and deletes replaced output files that no saved recording
        /// still uses.
        /// </summary>
        public void CloseVideo()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            //save visual before closing
            SaveVisualObject(true);

            // Computed before anything is cleared, because the staleness check reads the undo
            // manager; the path is saved because OutFilePath is set to null a few steps later.
            bool needDeleteOutFile = IsLastMP4ExportOutOfDate() || failedDeleteOutFile;
            string curOutFilePath = OutFilePath;
            if (UndoManager != null)
                UndoManager.SaveFinalState(String.Empty);
            // EditorCore is used without a null check here and below, so CloseVideo relies on a
            // video having been opened.
            if (EditorCore.fbxProject != null)
                EditorCore.fbxProject.Save();

            OutFilePath = null;
            IsEditing = false;

            lbMainMenu.SelectedIndex = -1;

            VisualManager.ClearObjects();
            SoundManager.ClearObjects();
            timeline.SetVideoProps(0, 0.0);
            videoPlayer.CloseVideo();
            AddedStickers.Clear();
            AddedSounds.Clear();

            if (needDeleteOutFile)
                DeleteOutFile(curOutFilePath);

            //delete files on close
            if (DeleteOnCloseFiles.Count > 0)
            {
                BBRecordsList RecordsList = BBRecordsList.Load();
                foreach (string path in DeleteOnCloseFiles)
                {
                    // A replaced file is removed only when no entry in the saved records list
                    // still points at it, so a file taken over by another recording stays on disk.
                    if (!RecordsList.files.Any<BBRecordingInfo>(x => x.Path.PathsEqual(path)))
                    {
                        DeleteOutFile(path);
                    }
                }
                DeleteOnCloseFiles.Clear();
            }
            // Reset after the deletions above, so a failed deletion in this session does not carry
            // over into the next one.
            failedDeleteOutFile = false;

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Maps the time to a video frame, seeks the core there and returns that frame as a bitmap;
        /// the core's current frame is left at that frame afterwards.
        /// </summary>
        public BitmapSource GetImageByTime(double time)
        {
            uint frame = EditorCore.GetVideoFrameByTime(time);
            EditorCore.SeekFrame(frame);
            return EditorCore.FBXEditorCore.GetCurrentFrameAsBitmapSource(true);
        }

        /// <summary>
        /// Lists the names of stickers added this session whose objects still exist, so stickers
        /// later deleted or undone drop out; a name repeats once for each live sticker that uses
        /// it.
        /// </summary>
        public List<string> GetAddedStickers()
        {
            List<string> addedStickers = new List<string>();
            foreach (KeyValuePair<uint, string> obj in AddedStickers)
            {
                if (VisualManager.GetObjectById(obj.Key) != null)
                {
                    addedStickers.Add(obj.Value);
                }
            }
            return addedStickers;
        }
        /// <summary>
        /// Same filter for sounds: only ids the SoundManager still knows are reported.
        /// </summary>
        public List<string> GetAddedSounds()
        {
            List<string> addedSounds = new List<string>();
            foreach (KeyValuePair<uint, string> obj in AddedSounds)
            {
                if (SoundManager.GetObjectById(obj.Key) != null)
                {
                    addedSounds.Add(obj.Value);
                }
            }
            return addedSounds;
        }



        /// <summary>
        /// Opens the sticker panel without counting a usage statistic, because menuItemAutoSelected
        /// makes the next SelectionChanged skip it.
        /// </summary>
        public void InitUIOnOpen()
        {
            menuItemAutoSelected = true;
            lbMainMenuAddSticker.IsSelected = true;
        }

        /// <summary>
        /// Decides whether OutFilePath no longer matches the project by looking only at visual
        /// steps between the undo count at the last render and the current count; with no render it
        /// falls back to VisualModified. Example: a render at count 3 followed by two edits (count
        /// 5) checks undo steps 3 and 4. Two undos instead (count 1) check redo steps 0 and 1,
        /// capped at the redo count, since the render contained those changes.
        /// </summary>
        bool IsLastMP4ExportOutOfDate()
        {
            if (lastMP4ExportUndoStep == 0)
                return VisualModified;

            if (lastMP4ExportUndoStep < UndoManager.GetUndoSteps())
            {
                int count = UndoManager.GetUndoSteps();
                // Undo steps from the render's count up to the current count are the changes made
                // since the render.
                for (uint i = (uint)lastMP4ExportUndoStep; i < count; ++i)
                {
                    UndoEditorParams prm = UndoManager.GetUndoStepCustomParams(i) as UndoEditorParams;
                    if (prm != null && prm.IsVisual)
                        return true;
                }
            }
            else if (lastMP4ExportUndoStep > UndoManager.GetUndoSteps())
            {
                int count = lastMP4ExportUndoStep - UndoManager.GetUndoSteps();
                // When undo has gone below the render's count, the difference is looked up among
                // the redo steps, and the loop stops early if fewer redo steps exist.
                for (uint i = 0; i < count && i < UndoManager.GetRedoSteps(); ++i)
                {
                    UndoEditorParams prm = UndoManager.GetRedoStepCustomParams(i) as UndoEditorParams;
                    if (prm != null && prm.IsVisual)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the file if it exists and records in failedDeleteOutFile whether this attempt
        /// threw; a missing file counts as a successful deletion.
        /// </summary>
        void DeleteOutFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                failedDeleteOutFile = false;
            }
            catch (Exception e)
            {
                failedDeleteOutFile = true;
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed deleting out MP4 video file");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
        }

        #region video

        /// <summary>
        /// Reacts to player state. A successful open sizes the timeline to the video's fps and
        /// duration and sets IsEditing. Before play the edited visual object is committed. Stop and
        /// complete turn markers dropped during playback into real ones. The form is refreshed for
        /// every kind.
        /// </summary>
        private void videoPlayer_VideoState(object sender, VideoStateEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case VideoStateKind.Opened:
                    if (e.Result)
                        timeline.SetVideoProps(videoPlayer.VideoFPS, videoPlayer.VideoDuration, true);
                    // A failed open leaves IsEditing false, which keeps isProject and the
                    // selection shortcuts off.
                    IsEditing = e.Result;
                    // Clears the crash-state info set in EditVideo.
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                    break;
                case VideoStateKind.BeforePlay:
                    SaveVisualObject(true);
                    break;
                case VideoStateKind.Stop:
                case VideoStateKind.Complete:
                    ProcessRawMarkers();
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Set just before the code selects a menu item itself, so the next SelectionChanged skips
        /// the statistic meant for user clicks; the handler always clears it.
        /// </summary>
        bool menuItemAutoSelected = false;

        /// <summary>
        /// Counts a usage statistic only for the three effect items and only when a user picked
        /// them; every change refreshes the enabled state first.
        /// </summary>
        private void lbMainMenu_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            UpdateForm();
            if (menuItemAutoSelected == false)
            {
                if (lbMainMenuEffectsBulletTime.IsSelected)
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.EffectSlowMo);
                else if (lbMainMenuEffectsFreezeFrame.IsSelected)
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.EffectFreeze);
                else if (lbMainMenuEffectsTimelapse.IsSelected)
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.EffectTimelapse);
            }
            menuItemAutoSelected = false;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Info of the clip made by the last successful save-clip; the clip-complete panel's Ok
        /// asks the host to open it.
        /// </summary>
        BBRecordingInfo LastClipRecInfo;
        /// <summary>
        /// While set, SaveVisualObject returns true without doing anything, so saves fired while
        /// the settings dialogs are being swapped are ignored.
        /// </summary>
        bool updatingEditControlSettings = false;

        /// <summary>
        /// Recomputes the enabled state of the toolbar, menu and player actions from the play
        /// state, popup state and undo/redo counts. Exceptions are logged and swallowed, so a
        /// failed refresh does not reach the caller.
        /// </summary>
        private void UpdateForm()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            try
            {
                timeline.UpdateState();

                btnClose.IsEnabled = isEditAllowed;
                lbMainMenu.IsEnabled = isEditAllowed && !isPlaying && !isPopupOperation;
                // Undo and redo work only for projects, so both stay disabled for a recording that
                // has not been converted yet.
                btnUndo.IsEnabled = isProject && !isPopupOperation && !isPlaying && UndoManager.GetUndoSteps() > 0;
                btnRedo.IsEnabled = isProject && !isPopupOperation && !isPlaying && UndoManager.GetRedoSteps() > 0;
                btnSaveClip.IsEnabled = isEditAllowed && !isPlaying && !isPopupOperation;
                // Markers and screenshots stay available during playback, while the menu, clip
                // saving and player actions need playback stopped.
                btnAddMarker.IsEnabled = isEditAllowed && !isPopupOperation;
                btnSaveScreenshot.IsEnabled = isEditAllowed && !isPopupOperation;
                videoPlayer.ActionsEnabled = isEditAllowed && !isPlaying && !isPopupOperation;
            }
            catch (Exception e)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exception");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            RaiseVideoEditorActionEvent(VideoEditorEventKind.Close);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region timeline

        /// <summary>
        /// Per-frame time from the player. The timeline follows unless the timeline itself caused
        /// the seek, and the edited visual object is closed once time leaves its span.
        /// </summary>
        private void videoPlayer_VideoTime(object sender, VideoTimeEventArgs e)
        {
            if (updateTimelinePos)
                timeline.Position = e.Time;
            CheckVisualObject(e.Time);
            // Any time update ends the add mode set by InsertVisualControlInternal, so
            // DeleteVisualObject reopens the add menu only when no time update has come since the
            // object was added.
            addVOMode = VOType.Undefined;
        }

        /// <summary>
        /// When an unlocked object is being edited, commits it once position leaves its span;
        /// otherwise refreshes its snapping grid for that time.
        /// </summary>
        private void CheckVisualObject(double position)
        {
            if (VisualManager != null && VisualManager.EditObject != null && EditObjectLocked == false)
            {
                // Both ends count as inside: an object at 10 s lasting 3 s stays open from 10.0 to
                // 13.0 and is saved at 13.01.
                if (position < VisualManager.EditObject.Position || position > (VisualManager.EditObject.Position + VisualManager.EditObject.Duration))
                {
                    SaveVisualObject();
                }
                else
                {
                    // The snapping grid depends on the time, so it is rebuilt for each position
                    // while the edit stays open.
                    VisualSnappingGrid snappingGrid = VisualManager.GetSnappingGrid(position, VisualManager.EditObject);
                    VisualManager.EditControl.SetSnappingGrid(snappingGrid);
                }
            }
        }

        /// <summary>
        /// Type of the visual object just added from a list dialog, or Undefined;
        /// DeleteVisualObject reads it to reopen the matching add menu.
        /// </summary>
        VOType addVOMode = VOType.Undefined;
        /// <summary>
        /// False only while the timeline's own seek runs, so the player's time callback does not
        /// write the position back into the timeline.
        /// </summary>
        bool updateTimelinePos = true;

        /// <summary>
        /// Timeline callbacks: a position change seeks the player and checks the edited object, and
        /// a selection change updates which dialogs see a selection.
        /// </summary>
        private void timeline_TimelineTime(object sender, TimelineTimeEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case TimelineTimeKind.PosChanged:
                    // Blocks the echo through videoPlayer_VideoTime for the duration of the seek,
                    // then restores it.
                    updateTimelinePos = false;
                    videoPlayer.Seek(e.Time);
                    updateTimelinePos = true;
                    CheckVisualObject(e.Time);
                    break;
                case TimelineTimeKind.SelectionChanged:
                    CheckSelectionForDialogs();
                    break;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Context popups are refused during playback; only marker popups are handled here.
        /// </summary>
        private void timeline_TimelinePopup(object sender, TimelinePopupEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            if (isEditAllowed == false || isPlaying)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, !isEditAllowed || isPlaying");
                return;
            }
            if (e.Kind == TimelinePopupKind.Marker)
            {
                VOMarker marker = e.Object as VOMarker;
                MarkerPopup(marker);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// A selection exists only when its end is strictly after its start; a zero-length
        /// selection at the playhead counts as none.
        /// </summary>
        private void CheckSelectionForDialogs()
        {
            bool isSelectionExists = (timeline.SelectionEnd > timeline.SelectionStart);
            dlgBulletTime.IsSelectionExists = isSelectionExists;
            dlgTimelapse.IsSelectionExists = isSelectionExists;
            dlgSaveClip.IsSelectionExists = isSelectionExists;
            dlgExportMP4.IsSelectionExists = isSelectionExists;
            dlgExportGIF.IsSelectionExists = isSelectionExists;
        }

        /// <summary>
        /// Moves the slider straight to the clicked spot. The click x is mapped over the track
        /// width minus a 5 px margin on each side, scaled to Maximum and rounded to a whole value.
        /// Example: width 210, Maximum 10 and a click at x 105 give round(100 / 200 × 10) = 5.
        /// Clicks inside the margins clamp to 0 or Maximum.
        /// </summary>
        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Slider slider = sender as System.Windows.Controls.Slider;
            double doTick = Math.Round((e.GetPosition(slider).X - 5.0) / (slider.ActualWidth - 10.0) * slider.Maximum);
            slider.Value = Math.Max(0.0, Math.Min(doTick, slider.Maximum));
        }

        #endregion

        #region effects and controls

        /// <summary>
        /// If the edited visual object has unsaved changes, undo only discards them. Otherwise the
        /// last step is undone after a redo step is recorded, and for slow-mo, freeze and timelapse
        /// steps the matching effect menu is reopened without counting a statistic.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Unsaved edits live only in the edit control, so cancelling them is the whole undo
            // here.
            if (VisualManager.HasEditObjectChanged())
            {
                CancelVisualObject();
            }
            else
            {
                lbMainMenu.SelectedIndex = -1;
                // UndoRedoStep returns the operation tag stored with the undone step, which picks
                // the menu item to reopen.
                switch (UndoRedoStep(true, true))
                {
                    case UndoEditorOperation.SlowMo:
                        menuItemAutoSelected = true;
                        lbMainMenuEffectsBulletTime.IsSelected = true;
                        break;
                    case UndoEditorOperation.FreezeFrames:
                        menuItemAutoSelected = true;
                        lbMainMenuEffectsFreezeFrame.IsSelected = true;
                        break;
                    case UndoEditorOperation.Timelapse:
                        menuItemAutoSelected = true;
                        lbMainMenuEffectsTimelapse.IsSelected = true;
                        break;
                }
            }
            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.EditorUndo);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Unlike undo, discarding unsaved visual changes here does not stop the redo step from
        /// being applied afterwards.
        /// </summary>
        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (VisualManager.HasEditObjectChanged())
            {
                CancelVisualObject();
            }
            lbMainMenu.SelectedIndex = -1;
            UndoRedoStep(false, true);
            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.EditorRedo);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void btnSaveClip_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            lbMainMenuClip.IsSelected = true;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Makes sure a selection exists for an effect or export dialog and pins it. With no
        /// selection, selectLength seconds from the playhead are selected, moved back if they would
        /// pass the end, and the view is zoomed, centered and shown with hints. Example: 30 s
        /// requested at 110 s of a 120 s video gives 90 to 120. Finally the timeline's
        /// KeepSelection is set, and ClearSelection then leaves the selection alone.
        /// </summary>
        private void KeepSelection(double selectLength, bool showSelectionHints)
        {
            if (timeline.SelectionEnd == timeline.SelectionStart)
            {
                // A video shorter than the request gets half its length: 20 s of video and a 30 s
                // request select 10 s.
                if (timeline.VideoDuration < selectLength)
                {
                    selectLength = timeline.VideoDuration / 2.0;
                }
                double selStart = timeline.Position;
                double selEnd = timeline.Position + selectLength;
                if (selEnd > timeline.VideoDuration)
                {
                    selEnd = timeline.VideoDuration;
                    selStart = selEnd - selectLength;
                }

                // Width of the selection in pixels at the current zoom, which decides whether to
                // rescale.
                double width = selectLength * timeline.PixelsPerSecond;
                // Rescales only when the selection would be narrower than a third or wider than
                // half the timeline, and then to exactly that bound. Example: a 900 px timeline
                // and a 2 s selection at 100 px/s is 200 px, under 300, so 150 px/s is requested.
                if (width < timeline.ActualWidth / 3 || width > timeline.ActualWidth / 2)
                {
                    double scale;
                    if (width < timeline.ActualWidth / 3)
                        scale = (timeline.ActualWidth / 3) / selectLength;
                    else
                        scale = (timeline.ActualWidth / 2) / selectLength;
                    TimelineScale = timeline.GetScaleFromPixelsPerSecond(scale);
                }

                // Visible length in seconds, capped at the video length; half of what is left over
                // goes before the selection so that it sits centered.
                double shownLen = Math.Min(timeline.ActualWidth / timeline.PixelsPerSecond, timeline.VideoDuration);
                timeline.ScrollPosition = selStart - (shownLen - selectLength ) / 2;
                timeline.SetSelection(selStart, selEnd);
                timeline.ShowSelectionHints(showSelectionHints);
            }
            timeline.KeepSelection = true;
        }

        /// <summary>
        /// Zooms in so that selectLength seconds cover at least minWidth pixels, and leaves the
        /// zoom alone when they already do. Example: 3 s at 50 px/s is 150 px, under 230, so 230 /
        /// 3 ≈ 76.7 px/s is requested.
        /// </summary>
        private void ZoomTimeline(double selectLength, double minWidth)
        {
            if (selectLength * timeline.PixelsPerSecond < minWidth)
            {
                double scale = minWidth / selectLength;
                TimelineScale = timeline.GetScaleFromPixelsPerSecond(scale);
            }
        }

        /// <summary>
        /// Selection saved when an effect or export dialog opens and restored on cancel; all those
        /// dialogs share these two fields.
        /// </summary>
        double lastSelStart, lastSelEnd;

        /// <summary>
        /// Slow-motion dialog. Show saves the selection and ensures a 2 s one. Ok slows the
        /// selected range by the chosen ratio as a visual command tagged SlowMo, so undo can reopen
        /// this dialog. Success shows the undo hint, errors get a message, a cancelled command
        /// restores the old selection, and every Ok unpins the selection.
        /// </summary>
        private void dlgBulletTime_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    lastSelStart = timeline.SelectionStart;
                    lastSelEnd = timeline.SelectionEnd;
                    // Called before UpdateMargins, so the dialog lays out against the selection
                    // that KeepSelection has just set.
                    KeepSelection(2, true);
                    (sender as PlayFxDialog).UpdateMargins();
                    break;
                case PlayFxDialogEventKind.Cancel:
                    timeline.SetSelection(lastSelStart, lastSelEnd);
                    timeline.KeepSelection = false;
                    break;
                case PlayFxDialogEventKind.Ok:
                    {
                        double start = timeline.SelectionStart;
                        double end = timeline.SelectionEnd;
                        double ratio = 2.0;
                        try { Double.TryParse(dlgBulletTime.cbxRatio.SelectedValue as string, out ratio); } catch { }
                        Point pt = (sender as PlayFxDialog).GetCenterBottomPoint();
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditSlomo);
                        // Start and end were read before the command; isVisual marks the step as
                        // changing the output, and needUpdateObjects reloads objects and effects
                        // after the speed change.
                        CommandResult res = ExecuteCommand(() =>
                        {
                            return EditorCore.ChangeSpeed(null, start, end, ratio);
                        }, Properties.Resources.Slow_mo, Properties.Resources.Preparing_slow_mo, true, UndoEditorOperation.SlowMo, true);
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                        if (res == CommandResult.Failed)
                        {
                            BBCustomControls.BBDialog.Show(
                                Properties.Resources.Failed_performing_operation,
                                Properties.Resources.Slow_mo,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.NotEnoughSpace)
                        {
                            BBCustomControls.BBDialog.Show(
                                string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                                Properties.Resources.Slow_mo,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.Success)
                        {
                            OpenUndoPopup();
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlSlowMo);
                        }
                        else if (res == CommandResult.Cancelled)
                        {
                            timeline.SetSelection(lastSelStart, lastSelEnd);
                        }
                        timeline.KeepSelection = false;
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Timelapse dialog: the same flow as slow motion with a 30 s default selection, the
        /// Timelapse tag, and the ratio inverted before the call.
        /// </summary>
        private void dlgTimelapse_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    lastSelStart = timeline.SelectionStart;
                    lastSelEnd = timeline.SelectionEnd;
                    KeepSelection(30, true);
                    (sender as PlayFxDialog).UpdateMargins();
                    break;
                case PlayFxDialogEventKind.Cancel:
                    timeline.SetSelection(lastSelStart, lastSelEnd);
                    timeline.KeepSelection = false;
                    break;
                case PlayFxDialogEventKind.Ok:
                    {
                        double ratio = 2.0;
                        try { Double.TryParse(dlgTimelapse.cbxRatio.SelectedValue as string, out ratio); } catch { }
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditTimelapse);
                        CommandResult res = ExecuteCommand(() =>
                        {
                            // The reciprocal of the chosen ratio goes to the same ChangeSpeed call
                            // used by slow motion: a ratio of 4 is passed as 0.25.
                            return EditorCore.ChangeSpeed(null, timeline.SelectionStart, timeline.SelectionEnd, 1.0 / ratio);
                        }, Properties.Resources.Timelapse, Properties.Resources.Preparing_timelapse, true, UndoEditorOperation.Timelapse, true);
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                        if (res == CommandResult.Failed)
                        {
                            BBCustomControls.BBDialog.Show(
                                Properties.Resources.Failed_performing_operation,
                                Properties.Resources.Timelapse,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.NotEnoughSpace)
                        {
                            BBCustomControls.BBDialog.Show(
                                string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                                Properties.Resources.Timelapse,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.Success)
                        {
                            OpenUndoPopup();
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlTimelapse);
                        }
                        else if (res == CommandResult.Cancelled)
                        {
                            timeline.SetSelection(lastSelStart, lastSelEnd);
                        }
                        timeline.KeepSelection = false;
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Freeze-frame dialog. Show collapses the selection to the playhead. Ok freezes the frame
        /// at the playhead for the chosen number of seconds as a visual command tagged
        /// FreezeFrames. The collapsed selection is not saved for restoring.
        /// </summary>
        private void dlgFreezeFrame_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    // A zero-length selection also makes isSelectionEnabled refuse select-all
                    // while this dialog is visible.
                    timeline.SetSelection(timeline.Position, timeline.Position);
                    break;
                case PlayFxDialogEventKind.Ok:
                    {
                        // The editor value is nullable and is read through .Value, so the dialog
                        // must hold a number when Ok fires.
                        double sec = dlgFreezeFrame.edtSeconds.Value.Value;
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditFreeze);
                        CommandResult res = ExecuteCommand(() =>
                        {
                            return EditorCore.Freeze(timeline.Position, sec);
                        }, Properties.Resources.Freeze_Frame, Properties.Resources.Preparing_freeze_frame, true, UndoEditorOperation.FreezeFrames, true);
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                        if (res == CommandResult.Failed)
                        {
                            BBCustomControls.BBDialog.Show(
                                Properties.Resources.Failed_performing_operation,
                                Properties.Resources.Freeze_Frame,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.NotEnoughSpace)
                        {
                            BBCustomControls.BBDialog.Show(
                                string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                                Properties.Resources.Freeze_Frame,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.Success)
                        {
                            OpenUndoPopup();
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlFreeze);
                        }
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Make-clip dialog. Ok writes the selected range as a new video and project under the save
        /// and projects folders. The command runs with undoOnSuccess, so the undo step it takes is
        /// rolled back even on success and the open project keeps no trace of it. The new clip is
        /// then reported as NewClip and the clip-complete panel opens.
        /// </summary>
        private void dlgSaveClip_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    lastSelStart = timeline.SelectionStart;
                    lastSelEnd = timeline.SelectionEnd;
                    KeepSelection(30, false);
                    (sender as PlayFxDialog).UpdateMargins();
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlSelect);
                    break;
                case PlayFxDialogEventKind.Cancel:
                    timeline.SetSelection(lastSelStart, lastSelEnd);
                    timeline.KeepSelection = false;
                    break;
                case PlayFxDialogEventKind.Ok:
                    {
                        BBMP4Info MP4Info = null;
                        string videoPath = null;
                        string projectPath = null;
                        // Name of the new clip, built from the recording's title through a
                        // resource format string.
                        string clipTitle = String.Format(Properties.Resources.Default_clip_name, RecInfo.Title);
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditTrim);
                        // Not visual and with no object reload; SaveClip returns the new paths and
                        // MP4 info through out parameters captured by the lambda.
                        CommandResult res = ExecuteCommand(() =>
                        {
                            return EditorCore.SaveClip(timeline.SelectionStart, timeline.SelectionEnd, settings.SavePath, editorSettings.ProjectsFolder, out videoPath, out projectPath, out MP4Info);
                        }, Properties.Resources.Make_Clip, Properties.Resources.Preparing_to_save_clip, false, UndoEditorOperation.Undefined, false, true);
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                        // The completion text is set before the result is known; the panel is
                        // shown only on success.
                        dlgSaveClipComplete.lblSaveClipDone.Text = String.Format(Properties.Resources.Saved_prm, clipTitle);
                        if (res == CommandResult.Success)
                        {

                            // Duration is stored in whole milliseconds: a 12.5 s clip gives 12500.
                            // A new stat id is generated, while the origin id is inherited from
                            // the source recording.
                            LastClipRecInfo = new BBRecordingInfo(videoPath, RecInfo.SourcePath)
                            {
                                GameName = RecInfo.GameName,
                                Title = clipTitle,
                                Duration = (int)(MP4Info.Duration * 1000),
                                ProjectPath = projectPath,
                                StatId = System.Guid.NewGuid().ToString(),
                                OriginStatId = RecInfo.OriginStatId
                            };
                        }
                        else if (res == CommandResult.Failed)
                        {
                            BBCustomControls.BBDialog.Show(
                                Properties.Resources.Failed_performing_operation,
                                Properties.Resources.Make_Clip,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        else if (res == CommandResult.NotEnoughSpace)
                        {
                            BBCustomControls.BBDialog.Show(
                                string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                                Properties.Resources.Make_Clip,
                                BBMessageBoxButtons.OK,
                                BBMessageBoxIcon.Error);
                        }
                        // A cancelled command brings the earlier selection back; every other
                        // outcome clears it.
                        if (res == CommandResult.Cancelled)
                        {
                            timeline.SetSelection(lastSelStart, lastSelEnd);
                        }
                        else
                        {
                            timeline.ClearSelection();
                        }
                        timeline.KeepSelection = false;
                        // Selecting the clip-complete item turns isPopupOperation on, which
                        // disables most of the form until the panel is left.
                        if (res == CommandResult.Success)
                        {
                            NewRecordingInfo data = new NewRecordingInfo()
                            {
                                RecInfo = LastClipRecInfo,
                                CreatedBy = EditStatCreateAction.Trim,
                                MP4Info = MP4Info
                            };
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.NewClip, data);
                            lbMainMenuClipComplete.IsSelected = true;
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlSaveClip);
                        }
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Clip-complete panel: Ok asks the host to open the clip saved last; if none was saved
        /// this session, nothing is raised.
        /// </summary>
        private void dlgSaveClipComplete_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    (sender as PlayFxDialog).UpdateMargins(dlgSaveClip, false);
                    break;
                case PlayFxDialogEventKind.Ok:
                    if (LastClipRecInfo != null)
                    {
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.EditRecording, LastClipRecInfo.Path);
                    }
                    break;
            }

            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region scale controls

        /// <summary>
        /// Steps the scale slider down by a fifth of its maximum and snaps results under 0.01 to 0.
        /// Example: Maximum 1 takes 0.3 to about 0.1, and the next step lands under 0.01 and
        /// becomes 0.
        /// </summary>
        private void btnTimelineScaleDecrease_Click(object sender, RoutedEventArgs e)
        {
            timelineScale.Value -= timelineScale.Maximum / 5.0;
            if (timelineScale.Value < 0.01)
            {
                timelineScale.Value = 0.0;
            }
        }

        /// <summary>
        /// Steps up by a fifth of the maximum and snaps anything within 0.01 of it to the maximum,
        /// which absorbs rounding left by repeated additions.
        /// </summary>
        private void btnTimelineScaleIncrease_Click(object sender, RoutedEventArgs e)
        {
            timelineScale.Value += timelineScale.Maximum / 5.0;
            if (timelineScale.Value > timelineScale.Maximum - 0.01)
            {
                timelineScale.Value = timelineScale.Maximum;
            }
        }

        #endregion

        #region markers

        /// <summary>
        /// Returns EditorCore.Markers as it stands; during playback it can include raw markers
        /// whose ObjectId is UInt32.MaxValue.
        /// </summary>
        public List<VOMarker> GetMarkers()
        {
            return EditorCore.Markers;
        }

        /// <summary>
        /// During playback a raw marker is dropped at the playhead without a command, which avoids
        /// ExecuteCommand stopping playback; ProcessRawMarkers turns these into real markers on
        /// stop. When stopped, the marker is added as a non-visual command, so it does not make the
        /// output MP4 stale.
        /// </summary>
        private void btnAddMarker_Click(object sender, RoutedEventArgs e)
        {
            if (isPlaying)
            {
                EditorCore.AddRawMarker(timeline.Position);
                videoPlayer.RedrawMarkers();
                timeline.Redraw();
            }
            else
            {
                // Redraws happen inside the command, only when AddMarker succeeded;
                // needUpdateObjects is false because markers are reloaded by ExecuteCommand
                // anyway.
                CommandResult res = ExecuteCommand(() =>
                {
                    CommandResult rc = EditorCore.AddMarker(timeline.Position);
                    if (rc == CommandResult.Success)
                    {
                        videoPlayer.RedrawMarkers();
                        timeline.Redraw();
                    }
                    return rc;
                }, Properties.Resources.Add_Marker, Properties.Resources.Preparing_to_add_marker, false, UndoEditorOperation.Undefined, false);
                if (res == CommandResult.Success)
                {
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlAddMarker);
                }
                if (res == CommandResult.Failed)
                {
                    BBCustomControls.BBDialog.Show(
                        Properties.Resources.Failed_performing_operation,
                        Properties.Resources.Add_Marker,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                if (res == CommandResult.NotEnoughSpace)
                    BBCustomControls.BBDialog.Show(
                        string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                        Properties.Resources.Add_Marker,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
            }
        }

        // This function scans every single raw marker and adds it to the official list of 
        // markers. 
        private void ProcessRawMarkers()
        {
            // Extract all raw Markers into a list of Markers,
            // and deletes those raw markers from the collection at the same time.
            List<VOMarker> RawMarkers = EditorCore.Markers.Where(x => x.ObjectId == UInt32.MaxValue).ToList();
            // Raw markers are removed before the command so that AddMarker can re-add each one at
            // its time as a real marker instead of leaving duplicates.
            EditorCore.Markers.RemoveAll(x => x.ObjectId == UInt32.MaxValue);


            // All markers from one playback go into a single command, so they share one undo step
            // and one statistic.
            if (RawMarkers.Count > 0)
            {
                // Process all the leftover raw markers into actual markers:
                ExecuteCommand(() =>
                {
                    foreach (VOMarker marker in RawMarkers)
                    {
                        EditorCore.AddMarker(marker.Time);
                    }
                    videoPlayer.RedrawMarkers();
                    timeline.Redraw();
                    return CommandResult.Success;
                }, Properties.Resources.Add_Marker, Properties.Resources.Preparing_to_add_marker, false, UndoEditorOperation.Undefined, false);

                RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlAddMarker);

            }

        }


        /// <summary>
        /// Opens the XAML marker menu at the mouse with the marker as its DataContext;
        /// MarkerMenuDelete_Click reads the marker back from there.
        /// </summary>
        private void MarkerPopup(VOMarker m)
        {
            ContextMenu cm = this.Resources["markerContextMenu"] as ContextMenu;
            if (cm != null)
            {
                cm.DataContext = m;
                cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                cm.IsOpen = true;
            }
        }

        /// <summary>
        /// Deletes the marker bound to the context menu as a non-visual command, redrawing player
        /// and timeline only when the deletion succeeded.
        /// </summary>
        private void MarkerMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            VOMarker m = (mi.Parent as ContextMenu).DataContext as VOMarker;
            if (m != null)
            {
                CommandResult res = ExecuteCommand(() =>
                {
                    CommandResult rc = EditorCore.DeleteMarker(m);
                    if (rc == CommandResult.Success)
                    {
                        videoPlayer.RedrawMarkers();
                        timeline.Redraw();
                    }
                    return rc;
                }, Properties.Resources.Delete_Marker, Properties.Resources.Preparing_to_delete_marker, false, UndoEditorOperation.Undefined, false);
                if (res == CommandResult.Failed)
                {
                    BBCustomControls.BBDialog.Show(
                        Properties.Resources.Failed_performing_operation,
                        Properties.Resources.Delete_Marker,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                if (res == CommandResult.NotEnoughSpace)
                {
                    BBCustomControls.BBDialog.Show(
                        string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                        Properties.Resources.Delete_Marker,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
            }
        }

        #endregion

        #region export

        private void menuExportMP4_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            lbMainMenuExportMP4.IsSelected = true;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void menuExportGIF_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            lbMainMenuExportGIF.IsSelected = true;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Export MP4 dialog. Show passes the video size and fps and preselects selected frames
        /// when a selection exists (pinning it), or the whole movie otherwise. Switching the option
        /// pins a 30 s selection or collapses it to the playhead. Ok prompts for a file, exports,
        /// and clears the selection.
        /// </summary>
        private void dlgExportMP4_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    dlgExportMP4.SetMovieProps(videoPlayer.VideoWidth, videoPlayer.VideoHeight, videoPlayer.VideoFPS);
                    lastSelStart = timeline.SelectionStart;
                    lastSelEnd = timeline.SelectionEnd;
                    // Only an existing selection chooses the selected-frames option, so
                    // KeepSelection here keeps it and only adjusts the zoom.
                    if (timeline.SelectionEnd > timeline.SelectionStart)
                    {
                        dlgExportMP4.cbxSaveSelectedFrames.IsSelected = true;
                        KeepSelection(30, true);
                    }
                    else
                    {
                        dlgExportMP4.cbxSaveWholeMovie.IsSelected = true;
                    }
                    break;
                case PlayFxDialogEventKind.Cancel:
                    timeline.SetSelection(lastSelStart, lastSelEnd);
                    timeline.KeepSelection = false;
                    break;
                // The dialog's custom event value is cast to the export event kind; only
                // SelectionSwitch is handled.
                case PlayFxDialogEventKind.FormCustom:
                    switch ((PlayFxDialogExportEventKind)e.CustomFormEvent)
                    {
                        case PlayFxDialogExportEventKind.SelectionSwitch:
                            if (dlgExportMP4.cbxSaveSelectedFrames.IsSelected)
                                KeepSelection(30, true);
                            else
                            {
                                timeline.SetSelection(timeline.Position, timeline.Position);
                                timeline.KeepSelection = false;
                            }
                            break;
                    }
                    break;
                case PlayFxDialogEventKind.Ok:
                    VideoEditorExportMP4Options exportMP4Options = dlgExportMP4.GetOptions();
                    PromptAndExportMP4(exportMP4Options);
                    timeline.ClearSelection();
                    timeline.KeepSelection = false;
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Asks for a target file, starting in the export folder and named after the recording
        /// title, exports through ExportMP4 and reports failures. On success it raises statistics,
        /// with an extra one when the core has a watermark, and offers to open the folder. Returns
        /// true only after a successful export.
        /// </summary>
        bool PromptAndExportMP4(VideoEditorExportMP4Options opt)
        {
            Microsoft.Win32.SaveFileDialog sd = new Microsoft.Win32.SaveFileDialog();
            sd.Title = Properties.Resources.Save_As;
            sd.Filter = Properties.Resources.Dialog_mp4_filter;
            sd.InitialDirectory = settings.ExportPath;
            // The title is passed through GetSafeFileName before being used as a file name.
            sd.FileName = PrideVex.BBUtils.GetSafeFileName(RecInfo.Title, false);
            sd.OverwritePrompt = true;
            if (sd.ShowDialog() == true)
            {
                RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditExport);
                CommandResult res = ExportMP4(sd.FileName, opt);
                RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                if (res == CommandResult.Failed)
                {
                    BBCustomControls.BBDialog.Show(
                        Properties.Resources.Failed_performing_operation,
                        Properties.Resources.Export_to_MP4,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                else if (res == CommandResult.NotEnoughSpace)
                {
                    BBCustomControls.BBDialog.Show(
                        string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                        Properties.Resources.Export_to_MP4,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                if (res == CommandResult.Success)
                {
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.ExportSaveAsMp4);
                    if (EditorCore.HasWatermark())
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.ExportSaveAsWatermarkedMp4);
                    BBDialogOptions options = new BBDialogOptions()
                    {
                        Icon = BBMessageBoxIcon.Success,
                        Text = Properties.Resources.MP4_saved,
                        Caption = Properties.Resources.Export_to_MP4,
                        Buttons = BBMessageBoxButtons.OKCancel,
                        ButtonNames = new string[]{Properties.Resources.OPEN_IN_FOLDER_U, Properties.Resources.CLOSE_U},
                    };
                    BBDialog dlgSaved = BBDialog.Create(options);
                    // OK carries the open-in-folder label, so it opens the saved file's folder and
                    // sets cancelAction; the close button leaves cancelAction false.
                    dlgSaved.BeforeActionEvent += (BBDialogResult kind, out bool cancelAction) =>
                    {
                        cancelAction = true;
                        if (kind == BBDialogResult.OK)
                        {
                            BBUtils.OpenFileFolder(System.IO.Path.GetFullPath(sd.FileName));
                        }
                        else
                        {
                            cancelAction = false;
                        }
                    };
                    //finally show OK dialog
                    dlgSaved.ShowDialog();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// GIF export dialog. Show always preselects selected frames and ensures a 5 s selection.
        /// Switching options pins a 5 s selection or collapses it. Ok asks for confirmation before
        /// exporting anything long, then prompts and exports like the MP4 path.
        /// </summary>
        private void dlgExportGIF_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    dlgExportGIF.SetMovieProps(videoPlayer.VideoWidth, videoPlayer.VideoHeight, videoPlayer.VideoFPS);
                    dlgExportGIF.rbSaveSelectedFrames.IsChecked = true;
                    lastSelStart = timeline.SelectionStart;
                    lastSelEnd = timeline.SelectionEnd;
                    KeepSelection(5, true);
                    break;
                case PlayFxDialogEventKind.Cancel:
                    timeline.SetSelection(lastSelStart, lastSelEnd);
                    timeline.KeepSelection = false;
                    break;
                case PlayFxDialogEventKind.FormCustom:
                    switch ((PlayFxDialogExportEventKind)e.CustomFormEvent)
                    {
                        case PlayFxDialogExportEventKind.SelectionSwitch:
                            if (dlgExportGIF.rbSaveSelectedFrames.IsChecked == true)
                                KeepSelection(5, true);
                            else
                            {
                                timeline.SetSelection(timeline.Position, timeline.Position);
                                timeline.KeepSelection = false;
                            }
                            break;
                    }
                    break;
                case PlayFxDialogEventKind.Ok:
                    {
                        // The length to export is the selection, or the whole video when no
                        // selection exists.
                        double duration = timeline.SelectionEnd - timeline.SelectionStart;
                        if (duration == 0)
                            duration = videoPlayer.VideoDuration;
                        // Only whole seconds count: 7.9 s passes without a question because
                        // (int)7.9 is 7, while 8.0 s asks.
                        if ((int)duration > 7)
                        {
                            BBDialogOptions opt = new BBDialogOptions() { 
                                Icon = BBMessageBoxIcon.Warning,
                                Text = string.Format(Properties.Resources.Export_to_gif_warning, (int)duration),
                                Caption = Properties.Resources.Export_to_GIF,
                                Buttons = BBMessageBoxButtons.Yes_No,
                                ButtonNames = new string[] { Properties.Resources.Yes_I_know_what_Im_doing, Properties.Resources.No }
                            };
                            if (BBDialog.Show(opt) == BBDialogResult.No)
                            {
                                menuItemAutoSelected = true;
                                lbMainMenuExportGIF.IsSelected = true;
                                // Leaves the switch early: no export and no selection clearing,
                                // but UpdateForm still runs.
                                break;
                            }
                        }
                        PromptAndExportGIF(dlgExportGIF.GetOptions());
                        timeline.ClearSelection();
                        timeline.KeepSelection = false;
                        break;
                    }
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Same flow as PromptAndExportMP4 with the GIF filter, export call, messages and
        /// statistics.
        /// </summary>
        bool PromptAndExportGIF(VideoEditorExportGIFOptions opt)
        {
            Microsoft.Win32.SaveFileDialog sd = new Microsoft.Win32.SaveFileDialog();
            sd.Title = Properties.Resources.Save_As;
            sd.Filter = Properties.Resources.Dialog_gif_filter;
            sd.InitialDirectory = settings.ExportPath;
            sd.FileName = BBUtils.GetSafeFileName(RecInfo.Title, false);
            sd.OverwritePrompt = true;
            if (sd.ShowDialog() == true)
            {
                RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, BBGamesRecorderState.VideoEditExportGif);
                CommandResult res = ExportGIF(sd.FileName, opt);
                RaiseVideoEditorActionEvent(VideoEditorEventKind.CrashStatInfo, null);
                if (res == CommandResult.Failed)
                {
                    BBCustomControls.BBDialog.Show(
                        Properties.Resources.Failed_performing_operation,
                        Properties.Resources.Export_to_GIF,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                else if (res == CommandResult.NotEnoughSpace)
                {
                    BBCustomControls.BBDialog.Show(
                        string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                        Properties.Resources.Export_to_GIF,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                if (res == CommandResult.Success)
                {
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.ExportSaveAsGif);
                    if (EditorCore.HasWatermark())
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.ExportSaveAsWatermarkedGif);
                    BBDialogOptions options = new BBDialogOptions()
                    {
                        Icon = BBMessageBoxIcon.Success,
                        Text = Properties.Resources.GIF_saved,
                        Caption = Properties.Resources.Export_to_GIF,
                        Buttons = BBMessageBoxButtons.OKCancel,
                        ButtonNames = new string[] { Properties.Resources.OPEN_IN_FOLDER_U, Properties.Resources.CLOSE_U },
                    };
                    BBDialog dlgSaved = BBDialog.Create(options);
                    dlgSaved.BeforeActionEvent += (BBDialogResult kind, out bool cancelAction) =>
                    {
                        cancelAction = true;
                        if (kind == BBDialogResult.OK)
                        {
                            BBUtils.OpenFileFolder(System.IO.Path.GetFullPath(sd.FileName));
                        }
                        else
                        {
                            cancelAction = false;
                        }
                    };
                    //finally show OK dialog
                    dlgSaved.ShowDialog();
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region fullscreen

        /// <summary>
        /// Toggles fullscreen. Entering it commits the edited object and detaches the player from
        /// gridVideo before the mode flips; leaving it reinserts the player after the flip.
        /// DataContext is set explicitly on the player because an element taken out of the grid no
        /// longer inherits it.
        /// </summary>
        void SwitchFullscreen()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (videoPlayer.FullscreenMode == false)
            {
                SaveVisualObject();
                // The player must leave gridVideo before FullscreenMode goes on, since an element
                // can have only one logical parent.
                gridVideo.Children.Remove(videoPlayer);
                videoPlayer.DataContext = gridVideo.DataContext;
            }
            videoPlayer.FullscreenMode = !videoPlayer.FullscreenMode;
            if (videoPlayer.FullscreenMode == false)
            {
                // Inserted at index 0 so it sits under the grid's other children, which draw on
                // top of earlier ones.
                gridVideo.Children.Insert(0, videoPlayer);
                videoPlayer.DataContext = gridVideo.DataContext;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region actions

        /// <summary>
        /// Handles player toolbar actions. Fullscreen, back and GIF export are handled here, and
        /// MP4 export renders the whole video at source size with the recorder's quality. Shares
        /// and open-folder first make sure an output file exists; all other kinds are forwarded
        /// unchanged as CaptureAction. A rename also updates the local title.
        /// </summary>
        private void videoPlayer_CaptureAction(object sender, CaptureEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, action kind: {0}", e.Kind);
            switch (e.Kind)
            {
                case CaptureEventKind.FullscreenSwitch:
                    SwitchFullscreen();
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
                    break;
                case CaptureEventKind.Back:
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.Close);
                    break;
                case CaptureEventKind.ExportMP4:
                    SaveVisualObject();
                    timeline.ClearSelection();
                    // The selection was just cleared, so ExportMP4 takes the whole video.
                    VideoEditorExportMP4Options opt = new VideoEditorExportMP4Options();
                    opt.Width = EditorCore.VideoWidth;
                    opt.Height = EditorCore.VideoHeight;
                    opt.FPS = EditorCore.VideoFPS;
                    opt.Quality = settings.Quality;
                    PromptAndExportMP4(opt);
                    break;
                case CaptureEventKind.ExportGIF:
                    lbMainMenuExportGIF.IsSelected = true;
                    break;
                case CaptureEventKind.ShareYoutube:
                case CaptureEventKind.ShareFacebook:
                case CaptureEventKind.ShareTwitch:
                    SaveVisualObject();
                    string url = OutFilePath;
                    //need downscale upload url for twitch
                    bool deleteFileAfterUpload = false;
                    if (e.Kind == CaptureEventKind.ShareTwitch)
                    {
                        // For ShareTwitch, sources wider than 1920, taller than 1080 or above 60
                        // fps are rendered to a temporary file, scaled with their aspect ratio
                        // kept, and that file is deleted once the event has been raised. Example:
                        // 2560x1440 has a ratio of 1.78, and 1920 / 1.78 = 1080 fits, so the
                        // render is 1920x1080. 1440x1440 is capped by height to 1080x1080.
                        if (EditorCore.VideoWidth > 1920 || EditorCore.VideoHeight > 1080 || EditorCore.VideoFPS > 60)
                        {
                            deleteFileAfterUpload = true;
                            url = BBUtils.GetTempFile("fbxupload.mp4");
                            VideoEditorExportMP4Options opt1 = new VideoEditorExportMP4Options();
                            opt1.FPS = Math.Min(EditorCore.VideoFPS, 60);
                            double ratio = (double)EditorCore.VideoWidth / (double)EditorCore.VideoHeight;
                            // Width is capped first only when the resulting height also fits;
                            // otherwise the height is capped to 1080.
                            if (EditorCore.VideoWidth > 1920 && 1920 / ratio <= 1080)
                            {
                                opt1.Width = 1920;
                                opt1.Height = (uint)(opt1.Width / ratio);
                            }
                            else if (EditorCore.VideoHeight > 1080)
                            {
                                opt1.Height = 1080;
                                opt1.Width = (uint)(opt1.Height * ratio);
                            }
                            // A failed render removes any partial temp file and clears url, so
                            // nothing is shared.
                            if (EditorCore.ExportMP4(0,EditorCore.VideoDuration, url, opt1, settings.VideoMSMFEncoder, settings.VideoNvEncAdapterId) != CommandResult.Success)
                            {
                                if (File.Exists(url))
                                    File.Delete(url);
                                url = null;
                            }
                        }
                    }
                    // The temporary render stands in for the usual output, so ExportOutFile runs
                    // only when no temp file is used; if it fails, nothing is shared.
                    if (deleteFileAfterUpload == false && ExportOutFile() == false)
                    {
                        url = null;
                    }
                    if (url != null)
                    {
                        RaiseCaptureActionEvent(null, e.Kind, url);
                    }
                    // File.Exists returns false for a null url, so a failed render skips this
                    // deletion.
                    if (deleteFileAfterUpload && File.Exists(url))
                        File.Delete(url);
                    break;
                case CaptureEventKind.OpenFolder:
                    SaveVisualObject();
                    if (ExportOutFile())
                    {
                        RaiseCaptureActionEvent(e.Item, e.Kind, e.Data);
                    }
                    break;
                default:
                    RaiseCaptureActionEvent(e.Item, e.Kind, e.Data);
                    break;
            }
            // Runs after the event has been forwarded, so the host sees the new name before the
            // local RecInfo changes.
            if (e.Kind == CaptureEventKind.Rename)
            {
                RecInfo.Title = e.Data as string;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region editors

        /// <summary>
        /// Text box list: dragging an item starts a drag-and-drop placement, and clicking one
        /// places a copy at the video center.
        /// </summary>
        private void dlgTextBoxList_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    (sender as SideDialogTextBoxList).Reset();
                    break;
                case PlayFxDialogEventKind.FormCustom:
                    switch ((PlayFxDialogListEventKind)e.CustomFormEvent)
                    {
                        case PlayFxDialogListEventKind.DragItem:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                InsertVisualControl(data, false);
                            }
                            break;
                        case PlayFxDialogListEventKind.ClickItem:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                InsertVisualControl(data, true);
                            }
                            break;
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Cancel detaches the settings dialog from the edit control, then commits the edited
        /// object and ends add mode.
        /// </summary>
        private void dlgTextBox_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            if (e.Kind == PlayFxDialogEventKind.Cancel)
            {
                dlgTextBox.VisualControl = null;
                SaveVisualObject(true);
                addVOMode = VOType.Undefined;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Sticker list: drag and click insert like the text box list; Add stores a custom sticker
        /// with its origin url, Remove deletes one, and StarSwitch toggles it as a favourite
        /// through the visual settings.
        /// </summary>
        private void dlgStickerList_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.Show:
                    (sender as SideDialogStickerList).Reset();
                    break;
                case PlayFxDialogEventKind.FormCustom:
                    switch ((PlayFxDialogListEventKind)e.CustomFormEvent)
                    {
                        case PlayFxDialogListEventKind.DragItem:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                InsertVisualControl(data, false);
                            }
                            break;
                        case PlayFxDialogListEventKind.ClickItem:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                InsertVisualControl(data, true);
                            }
                            break;
                        case PlayFxDialogListEventKind.Add:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                // The item's vObject is cast to VOSticker without a check, so this
                                // list must only send stickers.
                                visualSettings.AddCustomSticker((data.vObject as VOSticker), data.originUrl);
                                RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlCustomStickerAdd);
                            }
                            break;
                        case PlayFxDialogListEventKind.Remove:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                visualSettings.DeleteCustomSticker(data.vObject as VOSticker);
                            }
                            break;
                        case PlayFxDialogListEventKind.StarSwitch:
                            {
                                PlayFxDialogListItemData data = e.CustomFormData as PlayFxDialogListItemData;
                                visualSettings.StickerStarSwitch(data.vObject as VOSticker);
                            }
                            break;
                    }
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Same as dlgTextBox_Action for the sticker settings dialog.
        /// </summary>
        private void dlgSticker_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            if (e.Kind == PlayFxDialogEventKind.Cancel)
            {
                dlgSticker.VisualControl = null;
                SaveVisualObject(true);
                addVOMode = VOType.Undefined;
            }
            UpdateForm();
        }

        #endregion

        #region sound

        /// <summary>
        /// Sound list: a dragged item is inserted at the playhead. Adding or removing a custom
        /// sound updates the sound settings and refreshes the sticker dialog's sound list to match.
        /// </summary>
        private void dlgSoundList_Action(object sender, PlayFxDialogEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", e.Kind);
            switch (e.Kind)
            {
                case PlayFxDialogEventKind.FormCustom:
                    switch ((PlayFxDialogListEventKind)e.CustomFormEvent)
                    {
                        case PlayFxDialogListEventKind.DragItem:
                            {
                                SideDialogSoundItemData data = e.CustomFormData as SideDialogSoundItemData;
                                InsertSound(data);
                            }
                            break;
                        case PlayFxDialogListEventKind.Add:
                            {
                                SideDialogSoundItemData data = e.CustomFormData as SideDialogSoundItemData;
                                // AddCustomSound returns the path where the sound is kept, which
                                // is written back into the item data.
                                data.path = soundSettings.AddCustomSound(data.path);
                                RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlCustomSoundAdd);
                                dlgSticker.UpdateSoundList(soundSettings.DefaultSoundList, soundSettings.CustomSoundList);
                            }
                            break;
                        case PlayFxDialogListEventKind.Remove:
                            {
                                SideDialogSoundItemData data = e.CustomFormData as SideDialogSoundItemData;
                                soundSettings.DeleteCustomSound(data.path);
                                dlgSticker.UpdateSoundList(soundSettings.DefaultSoundList, soundSettings.CustomSoundList);
                            }
                            break;
                    }
                    break;
                case PlayFxDialogEventKind.Show:
                    break;
                case PlayFxDialogEventKind.Cancel:
                    break;
                case PlayFxDialogEventKind.Ok:
                    break;
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion

        #region video editor operations

        /// <summary>
        /// Builds a path in SavePath with OutFilePath's file name, appending _1, _2 and so on to
        /// the original name until the path is used by no saved recording and no existing file.
        /// With AllowReuseOutFilePath, a record pointing at OutFilePath itself does not block the
        /// name, though a file already on disk still does. Example: game.mp4 taken gives
        /// game_1.mp4, then game_2.mp4.
        /// </summary>
        static public string GetNewOutFilePath(string SavePath, string OutFilePath, bool AllowReuseOutFilePath)
        {
            BBRecordsList RecordsList = BBRecordsList.Load();
            string str = Path.Combine(SavePath, Path.GetFileName(OutFilePath));
            string ext = Path.GetExtension(OutFilePath);
            string title = Path.GetFileNameWithoutExtension(OutFilePath);
            int ind = 1;
            // The records list is loaded once before the loop, so the check does not see records
            // saved while it runs.
            while (RecordsList.files.Any<BBRecordingInfo>(x => x.Path.PathsEqual(str) && (!AllowReuseOutFilePath || !x.Path.PathsEqual(OutFilePath))) || File.Exists(str))
            {
                str = Path.Combine(SavePath, title) + "_" + (ind++).ToString() + ext;
            }
            return str;
        }

        /// <summary>
        /// As above for the recording's own output file, whose name may be used again.
        /// </summary>
        static public string GetNewOutFilePath(string SavePath, string OutFilePath)
        {
            return GetNewOutFilePath(SavePath, OutFilePath, true);
        }

        /// <summary>
        /// Makes sure OutFilePath holds a render of the current project. It re-renders when the
        /// file is missing, stale by IsLastMP4ExportOutOfDate, or an earlier deletion failed. A
        /// render under a new path is reported to the host and becomes the output path. Returns
        /// true on success and false after showing an error.
        /// </summary>
        bool ExportOutFile()
        {
            bool needUpdateOutFile = false;
            if (File.Exists(OutFilePath) == false)
                needUpdateOutFile = true;
            if (needUpdateOutFile == false)
                needUpdateOutFile = IsLastMP4ExportOutOfDate();
            needUpdateOutFile |= failedDeleteOutFile;

            CommandResult res = CommandResult.Success;
            if (needUpdateOutFile)
            {
                string path = OutFilePath;
                // A stale file that exists and was deletable is rendered over in place; a missing
                // or undeletable one gets a fresh name instead.
                if (File.Exists(path) == false || failedDeleteOutFile)
                    path = GetNewOutFilePath(settings.SavePath, path, true);
                // The path is passed by reference, so the core may settle on another name; the
                // comparison below detects that.
                res = EditorCore.UpdateSourceVideo(ref path, settings.VideoMSMFEncoder, settings.VideoNvEncAdapterId, settings.Quality);
                if (res == CommandResult.Success)
                {
                    if (OutFilePath != path)
                    {
                        // The host updates its record first. The old file is queued rather than
                        // deleted at once, since CloseVideo only removes it when no saved
                        // recording still uses it.
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.UpdateOutFilePath, new UpdateOutFilePathData()
                        {
                            RecInfo = RecInfo,
                            NewPath = path,
                        });
                        //mark for delete on close
                        if (File.Exists(OutFilePath))
                            DeleteOnCloseFiles.Add(OutFilePath);
                        RecInfo.Path = path;
                        OutFilePath = path;
                        failedDeleteOutFile = false;
                    }
                }
            }
            if (res == CommandResult.Failed)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    Properties.Resources.Export_to_MP4,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (res == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    Properties.Resources.Export_to_MP4,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (res == CommandResult.Success)
            {
                if (needUpdateOutFile)
                {
                    // The undo count is saved only when a render actually happened; an up-to-date
                    // file keeps the count of its own render.
                    lastMP4ExportUndoStep = UndoManager.GetUndoSteps();
                }
                return true;
            }
            return false;
        }
        #endregion

        #region visual helpers

        /// <summary>
        /// For an animated sticker, returns the GIF's total play time by summing the frame delays;
        /// any other object, or any failure while reading, gets
        /// VisualManager.DefaultObjectDuration. The GIF comes from the image's pack resource or
        /// local file, or from the owner's stream when the image has no UriSource.
        /// </summary>
        private double GetVisualObjectDefaultDuration(VOBase obj)
        {
            try
            {
                //only gif for now
                if (obj.VOType == VOType.VOSticker && (obj as VOSticker).IsAnimated == true)
                {
                    //try open gif
                    VOSticker sticker = (obj as VOSticker);
                    Stream srcStream = null;
                    bool dispose = false;
                    //try find source
                    if ((sticker.SourceImage as BitmapImage).UriSource != null)
                    {
                        // Pack URIs are opened as application resource streams and any other URI
                        // as a local file.
                        if ((sticker.SourceImage as BitmapImage).UriSource.Scheme == "pack")
                        {
                            srcStream = System.Windows.Application.GetResourceStream((sticker.SourceImage as BitmapImage).UriSource).Stream;
                        }
                        else
                        {
                            srcStream = new FileStream((sticker.SourceImage as BitmapImage).UriSource.LocalPath, FileMode.Open, FileAccess.Read);
                        }
                        // Marks the stream as opened here so it is disposed after decoding; the
                        // owner's stream is left open.
                        dispose = true;
                    }
                    else if (obj.Owner != null)
                        srcStream = obj.Owner.SourceImageStream;
                    //calc gif duration
                    double sec = 0.0;
                    GifBitmapDecoder gifDecoder = new GifBitmapDecoder(srcStream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                    foreach (var frame in gifDecoder.Frames)
                    {
                        int delay = 100; //100 ms seems default if not set

                        if (frame.Metadata != null)
                        {
                            // GIF frame delays are stored in hundredths of a second, and missing
                            // or zero delays count as 100 ms. Example: 20 frames with delay 5 give
                            // 20 × 50 ms = 1.0 s.
                            var dVal = (((BitmapMetadata)frame.Metadata).GetQuery("/grctlext/Delay"));
                            if (dVal != null && (ushort)dVal > 0)
                                delay = 10 * (ushort)dVal;
                        }
                        sec += delay / 1000.0;
                    }

                    if (dispose)
                        srcStream.Dispose();

                    return sec;
                }
            }
            catch (Exception e)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed getting GIF duration");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            return VisualManager.DefaultObjectDuration;            
        }

        /// <summary>
        /// Adds obj at the playhead with the duration from GetVisualObjectDefaultDuration. On
        /// success it zooms, enters add mode for the type and raises statistics. Stickers are also
        /// added to the recent list, popped up in the sticker list and recorded in AddedStickers
        /// under their file name, or a custom label for custom stickers.
        /// </summary>
        private void InsertVisualControlInternal(VOBase obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Every inserted object gets 0.3 s fade-in and fade-out.
            obj.FadeIn = 0.3;
            obj.FadeOut = 0.3;
            VisualObject newObj = AddVisualObject(timeline.Position, GetVisualObjectDefaultDuration(obj), obj);
            if (newObj != null)
            {
                // Zooms so the default object duration covers at least 230 px; a longer GIF
                // duration does not change the zoom.
                ZoomTimeline(VisualManager.DefaultObjectDuration, 230);
                addVOMode = obj.VOType;
                switch (obj.VOType)
                {
                    case VOType.VOTextBox:
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlTexboxAdd);
                        break;
                    case VOType.VOSticker:
                        {
                            VOSticker vo = (obj as VOSticker);
                            visualSettings.StickerRecentAdd(vo);
                            dlgStickerList.PopupSticker(vo);
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlStickerAdd);
                            string name = Path.GetFileNameWithoutExtension(vo.GetSourceImagePath());
                            if (visualSettings.IsCustomSticker(vo))
                            {
                                if (visualSettings.IsGiphySticker(vo))
                                    name = "CustomGiphy";
                                else
                                    name = "Custom";
                            }
                            AddedStickers.Add(new KeyValuePair<uint, string>(newObj.Id, name));
                            break;

                        }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// A click clones the template and centers it in video coordinates. A drag shows a
        /// semi-transparent preview in gridEdit that follows the mouse. It turns opaque over
        /// gridVisual, and a release there places a clone at the drop point minus the grab offset.
        /// A release elsewhere only removes the preview.
        /// </summary>
        private void InsertVisualControl(PlayFxDialogListItemData data, bool placeInCenterNoMove)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, placeInCenterNoMove {0}", placeInCenterNoMove);
            if (placeInCenterNoMove)
            {
                VisualManager.StopEditObject(false);

                VOBase newVO = data.vObject.Clone() as VOBase;
                // Centered in video pixels: a 1920x1080 video and a 200x100 item give an origin of
                // (860, 490).
                newVO.Origin = new Point((videoPlayer.VideoWidth - data.size.Width) / 2.0, (videoPlayer.VideoHeight - data.size.Height) / 2.0);
                newVO.Size = data.size;

                InsertVisualControlInternal(newVO);
            }
            else
            {
                Point pt = Mouse.GetPosition(gridEdit);
                VOBaseControl voControl = VisualManager.CreateVObjectControl(data.vObject);
                if (voControl != null)
                {
                    voControl.IsEditMode = false;
                    // The margin is in gridEdit pixels, so the grab offset is multiplied by the
                    // player's scale factors, and the render transform scales the preview the same
                    // way the video is scaled.
                    voControl.Margin = new Thickness(pt.X - data.mouseOffset.X * videoPlayer.VideoScaleX, pt.Y - data.mouseOffset.Y * videoPlayer.VideoScaleY, 0, 0);
                    voControl.Width = data.size.Width;
                    voControl.Height = data.size.Height;
                    voControl.RenderTransformOrigin = new Point(0.0, 0.0);
                    voControl.RenderTransform = new ScaleTransform(videoPlayer.VideoScaleX, videoPlayer.VideoScaleY);
                    System.Windows.Controls.Grid.SetColumnSpan(voControl, 2);
                    voControl.Opacity = 0.4;
                    gridEdit.Children.Add(voControl);
                    // Capturing the mouse keeps move and release events coming to the preview
                    // after the pointer leaves it.
                    voControl.CaptureMouse();
                    voControl.MouseMove += delegate (object sender1, MouseEventArgs e1)
                    {
                        pt = Mouse.GetPosition(gridEdit);
                        voControl.Margin = new Thickness(pt.X - data.mouseOffset.X * videoPlayer.VideoScaleX, pt.Y - data.mouseOffset.Y * videoPlayer.VideoScaleY, 0, 0);
                        
                        pt = Mouse.GetPosition(gridVisual);
                        // The preview turns opaque only while the pointer is inside gridVisual's
                        // bounds, the same test used for the drop.
                        voControl.Opacity = (pt.X >= 0 && pt.Y >= 0 && pt.X < gridVisual.ActualWidth && pt.Y < gridVisual.ActualHeight) ? 1.0 : 0.4;
                    };
                    voControl.MouseLeftButtonUp += delegate (object sender1, MouseButtonEventArgs e1)
                    {
                        voControl.ReleaseMouseCapture();
                        gridEdit.Children.Remove(voControl);

                        Point pt1 = Mouse.GetPosition(gridVisual);
                        if (pt1.X >= 0 && pt1.Y >= 0 && pt1.X < gridVisual.ActualWidth && pt1.Y < gridVisual.ActualHeight)
                        {
                            VisualManager.StopEditObject(false);
                            VOBase newVO = data.vObject.Clone() as VOBase;
                            newVO.Origin = new Point(pt1.X - data.mouseOffset.X, pt1.Y - data.mouseOffset.Y);
                            newVO.Size = data.size;

                            InsertVisualControlInternal(newVO);
                        }
                    };
                }

            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Hit-tests visual objects under the mouse in gridVisual at the player's current time;
        /// returns null while playing, while the clip-complete panel is open, or without a manager.
        /// </summary>
        private VisualObject GetVisualObjectAtMouse()
        {
            if (VisualManager == null || isPlaying || isPopupOperation)
                return null;
            Point pt = Mouse.GetPosition(gridVisual);
            return VisualManager.ObjectAtPoint(VideoPlayer.Position, pt);
        }

        /// <summary>
        /// Shows the hovered object's own cursor, and resets to the default cursor elsewhere.
        /// </summary>
        private void brdVisual_MouseMove(object sender, MouseEventArgs e)
        {
            VisualObject obj = GetVisualObjectAtMouse();
            if (obj != null)
            {
                gridVisual.Cursor = obj.voBase.GetCursor();
            }
            else
            {
                gridVisual.Cursor = null;
            }
        }

        /// <summary>
        /// A click on an object starts editing with a drag; a click on empty space commits any
        /// current edit.
        /// </summary>
        private void brdVisual_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VisualObject obj = GetVisualObjectAtMouse();
            if (obj != null)
            {
                //start edit
                EditVisualObject(obj, true, true);
            }
            else
            {
                SaveVisualObject(true);
            }
            // A double click on empty space also toggles fullscreen.
            if (obj == null && e.ClickCount == 2)
                SwitchFullscreen();
        }

        private void brdVisual_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            VisualObject obj = GetVisualObjectAtMouse();
            if (obj != null)
            {
                VisualObjectPopup(obj);
            }
        }

        /// <summary>
        /// Adds a visual object as a visual command without reloading objects. Out-of-space is
        /// reported first. Otherwise each failure result shows its message and re-syncs the
        /// settings dialogs, while success redraws the timeline and opens the object for editing
        /// without a drag.
        /// </summary>
        private VisualObject AddVisualObject(double position, double duration, VOBase obj)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), string.Format("Enter, {0} position: {1}, duration: {2}", obj.TypeName, position, duration));
            string title = string.Format(Properties.Resources.Add_s,
                obj.TypeName.ToLower());
            string titleProjectUpdate = string.Format(Properties.Resources.Preparing_to_add_s,
                obj.TypeName.ToLower());

            // Starts as Failed, so if the command stops before the lambda runs, for example when
            // the undo step cannot be created, the failure message is still shown.
            VisualObjectEditResult result = VisualObjectEditResult.Failed;
            VisualObject visualObj = null;
            if (ExecuteCommand(() =>
            {
                result = VisualManager.AddVisualObject(position, duration, obj, out visualObj);
                if (result != VisualObjectEditResult.Success)
                    return CommandResult.Failed;
                return CommandResult.Success;
            }, title, titleProjectUpdate, true, UndoEditorOperation.Undefined, false) == CommandResult.NotEnoughSpace)
            {
                UpdateEditControlSettings();
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else
            {
                switch (result)
                {
                    case VisualObjectEditResult.Failed:
                        UpdateEditControlSettings();
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Failed_performing_operation,
                            title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Error);
                        break;
                    case VisualObjectEditResult.SoundError:
                        UpdateEditControlSettings();
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Failed_processing_sound,
                            title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Error);
                        break;
                    case VisualObjectEditResult.FreezeFrameIntersect:
                        UpdateEditControlSettings();
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Objects_with_Freeze_Video_cannot_intersect,
                            title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Warning);
                        break;
                    case VisualObjectEditResult.Success:
                        timeline.Redraw();
                        EditVisualObject(visualObj, false, true);
                        break;
                }
            }
            UpdateForm();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return visualObj;
        }

        /// <summary>
        /// Commits any current edit, then makes obj the edited object inside gridVisual. It wires
        /// the edit control's focus, right-click, release and clone/remove handlers and starts the
        /// edit at Render priority. Returns false when the previous edit could not be saved or
        /// editing could not start; in the second case the side menu is closed.
        /// </summary>
        public bool EditVisualObject(VisualObject obj, bool startDrag, bool showSettings)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The previous object must be committed first, since only one object can be edited at
            // a time.
            if (SaveVisualObject(false) == false)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with false");
                return false;
            }
            bool res = false;
            if (VisualManager.StartEditObject(obj, gridVisual))
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Started editing");
                timeline.SetSelectedVisualObject(obj);
                // A drag is started only if the left button is still down; otherwise the settings
                // dialogs open at once.
                if (startDrag && Mouse.LeftButton != MouseButtonState.Pressed)
                    startDrag = false;
                if (showSettings && startDrag == false)
                    UpdateEditControlSettings();
                UpdateVisualControlScale();

                VisualManager.EditControl.LostKeyboardFocus += delegate (object sender, KeyboardFocusChangedEventArgs e)
                {
                    // Focus leaving the edit control commits the object unless it moves to the
                    // main window itself or into the text box or sticker settings dialogs, which
                    // edit this same object.
                    if (Application.Current.MainWindow != e.NewFocus &&
                        !((e.NewFocus as DependencyObject).IsControlPlacedOn(dlgTextBox)) &&
                        !((e.NewFocus as DependencyObject).IsControlPlacedOn(dlgSticker)))
                        SaveVisualObject(true);
                };
                VisualManager.EditControl.MouseRightButtonUp += delegate (object sender, MouseButtonEventArgs e)
                {
                    VisualObjectPopup(VisualManager.EditObject);
                };
                VisualManager.EditControl.MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
                {
                    // When a drag ends, the settings dialogs that were held back during it are
                    // opened.
                    if (startDrag)
                        UpdateEditControlSettings();
                    startDrag = false;
                };
                VisualManager.EditControl.Action += delegate (object sender, VOBaseControlActionEventArgs e)
                {
                    VisualObject obj1 = VisualManager.EditObject;
                    switch (e.Kind)
                    {
                        case VOBaseControlActionKind.Clone:
                            // Clone runs only when committing the current edit succeeds, and it
                            // copies the object that was being edited.
                            if (SaveVisualObject(true))
                            {
                                CloneVisualObject(obj1);
                            }
                            break;
                        case VOBaseControlActionKind.Remove:
                            DeleteVisualObject(obj1);
                            break;
                    }
                };
                BBLog.Info(MethodBase.GetCurrentMethod(), "Invoke editing at DispatcherPriority.Render");
                // Invoke returns only after the callback has run at Render priority; the check
                // inside covers the edit having ended in the meantime.
                this.Dispatcher.Invoke(new System.Action(() => 
                {
                    if (VisualManager.EditObject != null && VisualManager.EditControl != null)
                    {
                        VisualSnappingGrid snappingGrid = VisualManager.GetSnappingGrid(timeline.Position, VisualManager.EditObject);
                        VisualManager.EditControl.SetSnappingGrid(snappingGrid);
                        VisualManager.EditControl.StartEdit(startDrag);
                    }
                    else
                    {
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed editing, object was deselected");
                    }
                }), DispatcherPriority.Render);
                res = true;
            }
            else
            {
                lbMainMenu.SelectedIndex = -1;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), string.Format("Exit with {0}", res));
            return res;
        }

        /// <summary>
        /// Commits the edited visual object. Unchanged objects are just closed; changed ones are
        /// stopped with commit inside a visual command, with objects not reloaded, and failures are
        /// reported. Returns true when nothing was being edited, the save succeeded, or a settings
        /// update is in progress, and false without a manager or after a failed save; hideSettings
        /// also closes the side menu.
        /// </summary>
        public bool SaveVisualObject(bool hideSettings = true)
        {
            // Saves requested while UpdateEditControlSettings swaps dialogs are ignored and
            // reported as successful.
            if (updatingEditControlSettings)
                return true;

            EditObjectLocked = false;
            if (VisualManager == null)
                return false;
            if (VisualManager.EditObject == null)
                return true;
            if (hideSettings)
                lbMainMenu.SelectedIndex = -1;
            bool res = true;
            // Only a changed object costs an undo step; an unchanged one is closed below without a
            // command.
            if (VisualManager.HasEditObjectChanged())
            {
                VOBase vOBase = VisualManager.EditObject.voBase;
                string title = string.Format(Properties.Resources.Change_s, vOBase.TypeName.ToLower());
                VOType oldVOType = VisualManager.EditObject.VOType;
                bool oldVOFixedOverlay = vOBase.FixedOverlay;
                // UpdateVisualObject and ChangeVisualObjectDepth also show the edited object for
                // their command and hide it again afterwards; here it stays visible because
                // editing ends.
                VisualManager.EditObject.Visible = true;
                VisualObjectEditResult result = VisualObjectEditResult.Failed;
                if (ExecuteCommand(() =>
                {
                    result = VisualManager.StopEditObject(true);
                    if (result != VisualObjectEditResult.Success)
                        return CommandResult.Failed;
                    return CommandResult.Success;
                }, title, null, true, UndoEditorOperation.Undefined, false) == CommandResult.NotEnoughSpace)
                {
                    BBCustomControls.BBDialog.Show(
                        string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                        title,
                        BBMessageBoxButtons.OK,
                        BBMessageBoxIcon.Error);
                }
                else
                {
                    switch (result)
                    {
                        case VisualObjectEditResult.Failed:
                            {
                                BBCustomControls.BBDialog.Show(
                                    Properties.Resources.Failed_performing_operation,
                                    title,
                                    BBMessageBoxButtons.OK,
                                    BBMessageBoxIcon.Error);
                            }
                            break;
                        case VisualObjectEditResult.FreezeFrameIntersect:
                            {
                                BBCustomControls.BBDialog.Show(
                                    Properties.Resources.Objects_with_Freeze_Video_cannot_intersect,
                                    title,
                                    BBMessageBoxButtons.OK,
                                    BBMessageBoxIcon.Warning);
                            }
                            break;
                        case VisualObjectEditResult.SoundError:
                            {
                                BBCustomControls.BBDialog.Show(
                                    Properties.Resources.Failed_performing_operation,
                                    title,
                                    BBMessageBoxButtons.OK,
                                    BBMessageBoxIcon.Error);
                            }
                            break;
                    }
                }
                res = result == VisualObjectEditResult.Success;
                // A change of FixedOverlay needs the timeline's object rows rebuilt, not just
                // redrawn.
                if (oldVOFixedOverlay != vOBase.FixedOverlay)
                {
                    timeline.CreateVisualObjects();
                }

                timeline.Redraw();

                // Sound and freeze-video statistics come from flags the manager set during this
                // save, and are raised only on success.
                if (res)
                {
                    if (VisualManager.LastSaveSoundAdded)
                    {
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlSoundAddOrChange);
                    }
                    if (VisualManager.LastSaveFreezeVideo)
                    {
                        if (oldVOType == VOType.VOTextBox)
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlFreezevideoTextboxAdd);
                        else if (oldVOType == VOType.VOSticker)
                            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlFreezevideoStickerAdd);
                    }
                }
            }
            else
            {
                // Unchanged objects are closed without commit, so no undo step is created.
                VisualManager.StopEditObject(false);
            }
            timeline.SetSelectedVisualObject(null);
            UpdateForm();
            return res;
        }

        /// <summary>
        /// Closes the edit without committing, so unsaved changes are dropped, then clears the
        /// timeline's selected object and refreshes.
        /// </summary>
        public void CancelVisualObject()
        {
            EditObjectLocked = false;
            if (VisualManager == null)
                return;
            lbMainMenu.SelectedIndex = -1;
            VisualManager.StopEditObject(false);
            timeline.SetSelectedVisualObject(null);
            UpdateForm();
        }

        /// <summary>
        /// Changes an object's position and duration as a visual command. The edited object is
        /// shown only for the command, and on success it is selected again on the timeline.
        /// </summary>
        public void UpdateVisualObject(VisualObject obj, double position, double duration)
        {
            if (VisualManager == null || obj == null)
                return;

            string title = string.Format(Properties.Resources.Change_s, 
                obj.voBase.TypeName.ToLower());
            // Hidden again after the command, whatever the result.
            if (VisualManager.EditObject != null)
                VisualManager.EditObject.Visible = true;
            VisualObjectEditResult result = VisualObjectEditResult.Failed;
            CommandResult res = ExecuteCommand(() =>
            {
                result = VisualManager.SetPositionAndDuration(obj, position, duration);
                if (result != VisualObjectEditResult.Success)
                    return CommandResult.Failed;
                return CommandResult.Success;
            }, title, null, true, UndoEditorOperation.Undefined, false);
            if (VisualManager.EditObject != null)
                VisualManager.EditObject.Visible = false;
            if (res == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else
            {
                switch (result)
                {
                    case VisualObjectEditResult.Failed:
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Failed_performing_operation,
                            title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Error);
                        break;
                    case VisualObjectEditResult.FreezeFrameIntersect:
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Objects_with_Freeze_Video_cannot_intersect,
                            title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Warning);
                        break;
                    case VisualObjectEditResult.Success:
                        timeline.Redraw();
                        timeline.SetSelectedVisualObject(VisualManager.EditObject);
                        break;
                }                
            }
            UpdateForm();
        }

        /// <summary>
        /// Adds a copy at the playhead with the original's duration, 30 px right of and below it.
        /// If either coordinate then comes within 30 px of the right or bottom edge, both move 30
        /// px up-left of the original instead, clamped at 0. Example: in a 1920x1080 video, an
        /// original at (1880, 100) would go to (1910, 130); 1910 &gt; 1890, so the copy lands at
        /// (1850, 70).
        /// </summary>
        public void CloneVisualObject(VisualObject obj)
        {
            if (VisualManager == null || obj == null)
                return;

            VOBase objNew = obj.voBase.Clone() as VOBase;
            objNew.Origin.X += 30;
            objNew.Origin.Y += 30;
            //if object is outside the video
            if (objNew.Origin.X > videoPlayer.VideoWidth - 30 || objNew.Origin.Y > videoPlayer.VideoHeight - 30)
            {
                objNew.Origin.X = Math.Max(0, obj.voBase.Origin.X - 30);
                objNew.Origin.Y = Math.Max(0, obj.voBase.Origin.Y - 30);
            }
            AddVisualObject(timeline.Position, obj.Duration, objNew);
            switch (objNew.VOType)
            {
                case VOType.VOTextBox:
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlPanelTexboxClone);                        
                    break;
                case VOType.VOSticker:
                    RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlPanelStickerClone);                        
                    break;
            }
        }

        /// <summary>
        /// Deletes obj as a visual command, cancelling its edit first when it is the edited object.
        /// On success, if the object had just been added from a list, the matching add menu is
        /// reopened without a statistic so that another one can be picked.
        /// </summary>
        public void DeleteVisualObject(VisualObject obj)
        {
            if (VisualManager == null || obj == null)
                return;
            // addVOMode is read before CancelVisualObject runs, since the edit cancel and the
            // command can reset it.
            VOType OldVOType = addVOMode;
            if (VisualManager.EditObject == obj)
            {
                CancelVisualObject();
            }

            string title = string.Format(Properties.Resources.Delete_s,
                obj.voBase.TypeName.ToLower());
            CommandResult res = ExecuteCommand(() =>
            {
                return VisualManager.DeleteVisualObject(obj) ? CommandResult.Success : CommandResult.Failed;
            }, title, null, true, UndoEditorOperation.Undefined, false);
            if (res == CommandResult.Success)
            {
                timeline.Redraw();
                timeline.SetSelectedVisualObject(VisualManager.EditObject);
                //if create new one, get param
                switch (OldVOType)
                {
                    case VOType.VOTextBox:
                        menuItemAutoSelected = true;
                        lbMainMenuAddText.IsSelected = true;
                        break;
                    case VOType.VOSticker:
                        menuItemAutoSelected = true;
                        lbMainMenuAddSticker.IsSelected = true;
                        break;
                }
            }
            else if (res == CommandResult.Failed)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (res == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            UpdateForm();
        }
        /// <summary>
        /// Deletes the edited object; DeleteVisualObject ignores null, so nothing happens when no
        /// object is being edited.
        /// </summary>
        public void DeleteSelectedVisualObject()
        {
            if (VisualManager == null)
                return;
            DeleteVisualObject(VisualManager.EditObject);
        }

        /// <summary>
        /// Nudges the edit control by (±1, 0) or (0, ±1) for an arrow direction; without an edit
        /// control the arrow keys do nothing.
        /// </summary>
        public void MoveSelectedVisualObject(MoveVisualObjectDir dir)
        {
            if (VisualManager == null || VisualManager.EditControl == null)
                return;
            Point p = new Point();
            switch (dir)
            {
                case MoveVisualObjectDir.Left:
                    p = new Point(-1, 0);
                    break;
                case MoveVisualObjectDir.Up:
                    p = new Point(0, -1);
                    break;
                case MoveVisualObjectDir.Right:
                    p = new Point(1, 0);
                    break;
                case MoveVisualObjectDir.Down:
                    p = new Point(0, 1);
                    break;
            }
            VisualManager.EditControl.Move(p);
        }
        /// <summary>
        /// Changes obj's stacking order as a visual command, with the edited object shown only for
        /// the command, and redraws the timeline on success.
        /// </summary>
        public void ChangeVisualObjectDepth(VisualObject obj, ChangeDepthMode mode)
        {
            if (VisualManager == null || obj == null)
                return;
            if (VisualManager.EditObject != null) 
                VisualManager.EditObject.Visible = true;
            CommandResult res = ExecuteCommand(() =>
            {
                VisualManager.ChangeDepth(obj, mode);
                return CommandResult.Success;
            }, Properties.Resources.Change_Depth, null, true, UndoEditorOperation.Undefined, false);
            if (VisualManager.EditObject != null)
                VisualManager.EditObject.Visible = false;
            if (res == CommandResult.Success)
            {
                timeline.Redraw();
            }
            else if (res == CommandResult.Failed)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    Properties.Resources.Change_Depth,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (res == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    Properties.Resources.Change_Depth,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            UpdateForm();
        }

        /// <summary>
        /// Binds the edit control's parent-scale properties to the player's VideoScaleX and
        /// VideoScaleY, so the control takes the player's scale through bindings instead of copied
        /// values.
        /// </summary>
        private void UpdateVisualControlScale()
        {
            Binding b;
            b = new Binding();
            b.Source = videoPlayer;
            b.Path = new PropertyPath("VideoScaleX");
            VisualManager.EditControl.SetBinding(PelnoRo.Visual.VOBaseControl.ParentScaleXProperty, b);
            b = new Binding();
            b.Source = videoPlayer;
            b.Path = new PropertyPath("VideoScaleY");
            VisualManager.EditControl.SetBinding(PelnoRo.Visual.VOBaseControl.ParentScaleYProperty, b);
        }

        /// <summary>
        /// Shows the text box or sticker settings dialog that matches the edit control's type and
        /// hands the control to it; the other dialog is collapsed and detached, and with no edit
        /// control both are.
        /// </summary>
        public void UpdateEditControlSettings()
        {
            // Raised around the swap so that SaveVisualObject calls triggered by it are ignored.
            updatingEditControlSettings = true;
            dlgTextBox.Visibility = VisualManager.EditControl is VOTextBoxControl ? Visibility.Visible : Visibility.Collapsed;
            dlgTextBox.VisualControl = VisualManager.EditControl is VOTextBoxControl ? VisualManager.EditControl as VOTextBoxControl : null;
            dlgSticker.Visibility = VisualManager.EditControl is VOStickerControl ? Visibility.Visible : Visibility.Collapsed;
            dlgSticker.VisualControl = VisualManager.EditControl is VOStickerControl ? VisualManager.EditControl as VOStickerControl : null;
            updatingEditControlSettings = false;
        }

        /// <summary>
        /// Enables the depth items from CanChangeDepth, binds obj as the menu's DataContext and
        /// opens the menu at the mouse; the click handlers read obj back from that DataContext.
        /// </summary>
        private void VisualObjectPopup(VisualObject obj)
        {
            ContextMenu cm = this.Resources["visualObjectContextMenu"] as ContextMenu;
            if (cm != null)
            {
                (LogicalTreeHelper.FindLogicalNode(cm, "miSendToBack") as MenuItem).IsEnabled = VisualManager.CanChangeDepth(obj, ChangeDepthMode.SendBackward);
                (LogicalTreeHelper.FindLogicalNode(cm, "miSendBackward") as MenuItem).IsEnabled = VisualManager.CanChangeDepth(obj, ChangeDepthMode.SendBackward);
                (LogicalTreeHelper.FindLogicalNode(cm, "miBringForward") as MenuItem).IsEnabled = VisualManager.CanChangeDepth(obj, ChangeDepthMode.BringForward);
                (LogicalTreeHelper.FindLogicalNode(cm, "miBringToFront") as MenuItem).IsEnabled = VisualManager.CanChangeDepth(obj, ChangeDepthMode.BringToFront);
                cm.DataContext = obj;
                cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
                cm.IsOpen = true;
            }
        }

        /// <summary>
        /// Commits the current edit before the depth command, so the two become separate undo
        /// steps.
        /// </summary>
        private void SetVisualObjectDepth(VisualObject obj, ChangeDepthMode mode)
        {
            SaveVisualObject();
            ChangeVisualObjectDepth(obj, mode);
        }

        private void VisualObjectMenuSendToBack_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            SetVisualObjectDepth(obj, ChangeDepthMode.SendToBack);
        }

        private void VisualObjectMenuSendBackward_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            SetVisualObjectDepth(obj, ChangeDepthMode.SendBackward);
        }

        private void VisualObjectMenuBringForward_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            SetVisualObjectDepth(obj, ChangeDepthMode.BringForward);
        }

        private void VisualObjectMenuBringToFront_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            SetVisualObjectDepth(obj, ChangeDepthMode.BringToFront);
        }

        private void VisualObjectMenuDelete_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            DeleteVisualObject(obj);
        }

        private void VisualObjectMenuClone_Click(object sender, RoutedEventArgs e)
        {
            VisualObject obj = ((sender as MenuItem).Parent as ContextMenu).DataContext as VisualObject;
            CloneVisualObject(obj);
         }

        /// <summary>
        /// Adds a sound at the playhead with its full source length and, on success, records it for
        /// GetAddedSounds under its path, or "Custom" for custom sounds.
        /// </summary>
        private void InsertSound(SideDialogSoundItemData data)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            SoundBase sObj = new SoundBase() { SourcePath = data.path };
            SoundObject newObj = AddSoundObject(timeline.Position, 0, sObj);
            if (newObj != null)
            {
                RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlSoundAdd);
                string name = sObj.SourcePath;
                if (soundSettings.IsCustomSound(sObj.SourcePath))
                {
                    name = "Custom";
                }
                AddedSounds.Add(new KeyValuePair<uint, string>(newObj.Id, name));
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Adds a sound as a visual command, reading from fromStream when one is given (cloning)
        /// and from the source path otherwise. The new sound's span is then set inside the same
        /// command. Returns the new object, or null after showing an error.
        /// </summary>
        private SoundObject AddSoundObject(double position, double duration, SoundBase obj, Stream fromStream = null)
        {
            string title = string.Format(Properties.Resources.Add_s,
                obj.TypeName.ToLower());
            string titleProjectUpdate = string.Format(Properties.Resources.Preparing_to_add_s,
                obj.TypeName.ToLower());
            SoundObject soundObj = null;
            if (ExecuteCommand(() =>
            {
                if (fromStream != null)
                {
                    soundObj = SoundManager.AddSoundObjectFromStream(position, obj, fromStream);
                }
                else
                {
                    soundObj = SoundManager.AddSoundObject(position, obj);
                }
                if (soundObj != null)
                {
                    // A duration of 0 means the whole sound: a 4.2 s source gets 4.2 s.
                    SoundManager.SetPositionAndDuration(soundObj, position, duration == 0 ? obj.SourceDuration : duration);
                }
                if (soundObj == null)
                    return CommandResult.Failed;
                return CommandResult.Success;
            }, title, titleProjectUpdate, true, UndoEditorOperation.Undefined, false) == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (soundObj == null)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else
            {
                timeline.Redraw();
            }
            UpdateForm();
            return soundObj;
        }

        /// <summary>
        /// Moves or resizes a sound as a visual command; success is judged by
        /// SetPositionAndDuration's own result, so a command that stopped before it ran also ends
        /// in an error message.
        /// </summary>
        public void UpdateSoundObject(SoundObject obj, double position, double duration)
        {
            if (SoundManager == null || obj == null)
                return;

            string title = string.Format(Properties.Resources.Change_s,
                obj.soundBase.TypeName.ToLower());
            bool res = false;
            CommandResult commandRes = ExecuteCommand(() =>
            {
                res = SoundManager.SetPositionAndDuration(obj, position, duration);
                if (!res)
                    return CommandResult.Failed;
                return CommandResult.Success;
            }, title, null, true, UndoEditorOperation.Undefined, false);
            // res is only set inside the command; out-of-space gets its own message and any other
            // failure the generic one.
            if (res)
            {
                timeline.Redraw();
                timeline.SetSelectedSoundObject(obj);
            }
            else if (commandRes == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            UpdateForm();
        }

        /// <summary>
        /// Adds a copy at the playhead with the original's duration, reading audio from the
        /// original's SoundStream.
        /// </summary>
        public void CloneSoundObject(SoundObject obj)
        {
            if (SoundManager == null || obj == null)
                return;

            SoundObject newObj = AddSoundObject(timeline.Position, obj.Duration, obj.soundBase.Clone() as SoundBase, obj.SoundStream);
            RaiseVideoEditorActionEvent(VideoEditorEventKind.StatAction, UsageStatAction.FreezeControlPanelSoundClone);
        }

        /// <summary>
        /// Deletes a sound as a visual command and redraws the timeline on success.
        /// </summary>
        public void DeleteSoundObject(SoundObject obj)
        {
            if (SoundManager == null || obj == null)
                return;

            string title = string.Format(Properties.Resources.Delete_s,
                obj.soundBase.TypeName.ToLower());
            CommandResult res = ExecuteCommand(() =>
            {
                return SoundManager.DeleteSoundObject(obj) ? CommandResult.Success : CommandResult.Failed;
            }, title, null, true, UndoEditorOperation.Undefined, false);
            if (res == CommandResult.Success)
            {
                timeline.Redraw();
            }
            else if (res == CommandResult.Failed)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_performing_operation,
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            else if (res == CommandResult.NotEnoughSpace)
            {
                BBCustomControls.BBDialog.Show(
                    string.Format(Properties.Resources.Not_enough_space_on_disk_p, System.IO.Path.GetPathRoot(editorSettings.ProjectsFolder)),
                    title,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            UpdateForm();
        }

        #endregion

        #region popups

        /// <summary>
        /// Shows the undo hint next to the undo button unless the user has switched it off, and
        /// returns whether it was shown.
        /// </summary>
        bool OpenUndoPopup()
        {
            if (editorSettings.DoShowMessage(BBMessageKind.MessageKindUndo))
            {
                System.Windows.Controls.Primitives.Popup popup = this.Resources["popupUndo"] as Popup;
                if (popup != null)
                {
                    popup.PlacementTarget = btnUndo;
                    popup.IsOpen = true;
                    // Focus moves into the popup so that its KeyDown handler receives Escape.
                    popup.Child.Focus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closing through this label also switches the hint off for the future.
        /// </summary>
        private void lblCloseUndoPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            btnCloseUndoPopup_Click(null, null);
            editorSettings.ShowMessage(BBMessageKind.MessageKindUndo, false);
        }

        private void btnCloseUndoPopup_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.Popup popup = this.Resources["popupUndo"] as Popup;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }

        private void PopupUndo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                btnCloseUndoPopup_Click(null, null);
        }

        #endregion

        #region selection

        /// <summary>
        /// Selects from 0 to the video's full duration, only while editing, outside a command and
        /// with selection allowed by the open dialogs.
        /// </summary>
        public void SelectAllFrames()
        {
            if (IsEditing && !ExecutingCommand && isSelectionEnabled)
            {
                timeline.SetSelection(0, EditorCore.VideoDuration);
            }
        }

        /// <summary>
        /// Does nothing while a dialog pins the selection through timeline.KeepSelection.
        /// </summary>
        public void ClearSelection()
        {
            if (IsEditing && !ExecutingCommand && timeline.KeepSelection == false)
            {
                timeline.ClearSelection();
            }
        }




        /// <summary>
        /// Saves the current frame as a PNG in the screenshot folder, named after the output file
        /// plus the first free _N suffix. On success it announces the image to the host as a new
        /// item with Duration -1 and no MP4 info, and shows the screenshot hint.
        /// </summary>
        private void btnSaveScreenshot_Click(object sender, RoutedEventArgs e)
        {
            // ChangeExtension with null strips the extension: game.mp4 becomes game.
            string path = System.IO.Path.Combine(settings.ScreenshotPath, System.IO.Path.ChangeExtension(Path.GetFileName(OutFilePath), null));
            int i = 1;
            // Numbering starts at 1 and stops at the first unused name: with game_1.png present
            // the file becomes game_2.png.
            while (System.IO.File.Exists(path + "_" + i.ToString() + ".png"))
            {
                i++;
            }
            path = path + "_" + i.ToString() + ".png";

            VideoEditorExportScreenshotOptions opt = new VideoEditorExportScreenshotOptions();
            opt.Format = VideoEditorExportScreenshotFormat.PNG;
            CommandResult res = ExportScreenshot(path, opt);
            if (res == CommandResult.Failed)
            {
                BBCustomControls.BBDialog.Show(
                    Properties.Resources.Failed_saving_file,
                    Properties.Resources.Save_Screenshot,
                    BBMessageBoxButtons.OK,
                    BBMessageBoxIcon.Error);
            }
            if (res == CommandResult.Success)
            {
                string title = String.Format(Properties.Resources.Default_screenshot_name, RecInfo.Title);
                // A new stat id is generated while the origin id is inherited, as for saved clips.
                BBRecordingInfo LastScreenshotRecInfo = new BBRecordingInfo(path, RecInfo.SourcePath)
                {
                    GameName = RecInfo.GameName,
                    Title = title,
                    Duration = -1,
                    StatId = System.Guid.NewGuid().ToString(),
                    OriginStatId = RecInfo.OriginStatId
                };

                NewRecordingInfo data = new NewRecordingInfo()
                {
                    RecInfo = LastScreenshotRecInfo,
                    MP4Info = null,
                };

                RaiseVideoEditorActionEvent(VideoEditorEventKind.NewClip, data);
                OpenScreenshotPopup();
            }
        }

        bool OpenScreenshotPopup()
        {
            if (editorSettings.DoShowMessage(BBMessageKind.MessageKindScreenshot))
            {
                System.Windows.Controls.Primitives.Popup popup = this.Resources["popupScreenshot"] as Popup;
                if (popup != null)
                {
                    popup.PlacementTarget = btnSaveScreenshot;
                    popup.IsOpen = true;
                    popup.Child.Focus();
                    return true;
                }
            }
            return false;
        }

        private void btnCloseScreenshotPopup_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.Popup popup = this.Resources["popupScreenshot"] as Popup;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }

        private void PopupScreenshot_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                btnCloseScreenshotPopup_Click(null, null);
        }


        /// <summary>
        /// The checkbox means do-not-show-again, so the stored show flag is its inverse.
        /// </summary>
        private void cbScreenshotPopupDontShowAgain_Click(object sender, RoutedEventArgs e)
        {
            editorSettings.ShowMessage(BBMessageKind.MessageKindScreenshot, !(sender as CheckBox).IsChecked.Value);
        }

        #endregion

        /// <summary>
        /// Shortcuts: Ctrl+A selects all frames, Ctrl+D clears the selection, Delete or Backspace
        /// deletes the edited object, and the arrows nudge it. Ctrl is read from the live keyboard
        /// state, and the event is not marked handled here.
        /// </summary>
        public void HandleKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.A)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    SelectAllFrames();
                }
            }
            if (e.Key == Key.D)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ClearSelection();
                }
            }
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                DeleteSelectedVisualObject();
            }
            if (e.Key == Key.Left)
            {
                MoveSelectedVisualObject(MoveVisualObjectDir.Left);
            }
            if (e.Key == Key.Up)
            {
                MoveSelectedVisualObject(MoveVisualObjectDir.Up);
            }
            if (e.Key == Key.Right)
            {
                MoveSelectedVisualObject(MoveVisualObjectDir.Right);
            }
            if (e.Key == Key.Down)
            {
                MoveSelectedVisualObject(MoveVisualObjectDir.Down);
            }
        }

        /// <summary>
        /// While an object is being edited, keys pressed in the menu list are taken from it and
        /// sent to the shortcuts, so the arrows move the object instead of changing the menu
        /// selection.
        /// </summary>
        private void lbMainMenu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (VisualManager?.EditObject != null)
            {
                e.Handled = true;
                HandleKeyDownEvent(e);
            }
        }

        #region undo/redo

        /// <summary>
        /// Records an undo step with a snapshot of the playhead, selection, scroll, visual flag and
        /// operation tag. When undo has gone below the render's count, that count is checked again:
        /// a visual new step, or a visual step among the redo steps in between, resets it to 0 and
        /// deletes the output file. addRedo also registers a redo operation. Returns false when
        /// there is no undo manager, the step fails or an exception is logged.
        /// </summary>
        bool CreateUndoRedoStep(string Title, bool isVisual, bool addRedo, UndoEditorOperation operation = UndoEditorOperation.Undefined)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter Title = {0}, addRedo = {1}", Title, addRedo);
            bool res = false;
            try
            {
                if (UndoManager == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, UndoManager is null");
                    return false;
                }

                UndoEditorParams EditorParams = null;
                // Send priority runs the snapshot at once on the UI thread, whichever thread
                // calls.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    EditorParams = new UndoEditorParams()
                    {
                        IsVisual = isVisual,
                        Position = timeline.Position,
                        SelectionStart = timeline.SelectionStart,
                        SelectionEnd = timeline.SelectionEnd,
                        ScrollPosition = timeline.ScrollPosition,
                        Operation = operation
                    };
                }), DispatcherPriority.Send);
                // Example: a render at 5 steps and two undos (count 3). A non-visual step checks
                // redo steps 0 and 1, and if either is visual the render no longer matches the
                // project and is dropped.
                if (lastMP4ExportUndoStep > UndoManager.GetUndoSteps())
                {
                    //need recalc Undo count for last MP4
                    if (isVisual)
                    {
                        lastMP4ExportUndoStep = 0;
                    }
                    else
                    {
                        int count = lastMP4ExportUndoStep - UndoManager.GetUndoSteps();
                        for (uint i = 0; i < count && i < UndoManager.GetRedoSteps(); ++i)
                        {
                            UndoEditorParams prm = UndoManager.GetRedoStepCustomParams(i) as UndoEditorParams;
                            if (prm != null && prm.IsVisual)
                            {
                                lastMP4ExportUndoStep = 0;
                                break;
                            }
                        }
                    }
                    if (lastMP4ExportUndoStep == 0)
                        DeleteOutFile(OutFilePath);
                }
                // addRedo is used when undoing, so the state being left can be redone later.
                res = UndoManager.CreateUndoRedoStep(Title, new TFBXEditorParams(EditorParams), addRedo ? TUndoRedoOperations.Create | TUndoRedoOperations.Redo : TUndoRedoOperations.Create);

                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    UpdateForm();
                    if (res == false)
                    {
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed creating undo state");
                        BBCustomControls.BBDialog.Show(
                            Properties.Resources.Failed_creating_undo_state,
                            Application.Current.MainWindow.Title,
                            BBMessageBoxButtons.OK,
                            BBMessageBoxIcon.Error);
                    }
                }), DispatcherPriority.Send);
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Applies one undo or redo and returns the operation tag of the undone step; it returns
        /// Undefined for redo or on failure. With createRedo, playback is stopped and held and a
        /// redo step is recorded from the current state before undoing. Afterwards markers,
        /// objects, effects, sounds and video properties are reloaded, and the timeline and player
        /// go back to the state saved with the applied step.
        /// </summary>
        UndoEditorOperation UndoRedoStep(bool undo, bool createRedo, bool async = true)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, undo = {0}", undo);
            async = false;
            UndoEditorOperation res = UndoEditorOperation.Undefined;
            try
            {
                // ExecuteCommand passes createRedo false, because it already holds the player when
                // it rolls back its own step.
                if (createRedo)
                {
                    videoPlayer.Stop();
                    videoPlayer.HoldState();
                }

                TFBXEditorParams prm = new TFBXEditorParams();
                bool bres = true;
                Func<bool> act = new Func<bool>(() =>
                {
                    if (undo)
                    {
                        // The newest undo step sits at index count − 1.
                        uint index = (uint)(UndoManager.GetUndoSteps() - 1);
                        UndoEditorParams par = UndoManager.GetUndoStepCustomParams(index) as UndoEditorParams;
                        // A step without editor params gets tag 0 and, when its redo is recorded,
                        // counts as visual, so the output-file check treats it as a change.
                        res = par != null ? par.Operation : 0;
                        if (createRedo)
                        {
                            string ttl = UndoManager.GetUndoStepCaption(index);
                            // The redo step takes the caption, visual flag and tag of the step
                            // being undone, so a later redo is labelled and tracked the same way.
                            bres = CreateUndoRedoStep(ttl, par != null ? par.IsVisual : true, true, par != null ? par.Operation : 0);
                        }
                    }
                    if (bres)
                    {
                        bres = undo ? UndoManager.UndoStep(ref prm) : UndoManager.RedoStep(ref prm);
                    }

                    if (!bres)
                        res = UndoEditorOperation.Undefined;
                    return bres;
                });
                if (async)
                {
                    BBProgressDialog dlg = BBProgressDialog.Create(new BBProgressDialogOptions()
                    {
                        Caption = Properties.Resources.Processing_d,
                        InfiniteProgress = true,
                        DisableCancel = true,
                    });
                    Task.Run<bool>(act).ContinueWith(task =>
                    {
                        //prevent dialog from closing, when main thread is busy
                        bres = task.Result;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { dlg.Close(); }), DispatcherPriority.Background);
                    });
                    dlg.ShowDialog();
                }
                else
                {
                    bres = act();
                }
                // Nothing is reloaded when the step failed.
                if (bres)
                {
                    // Autosave runs only for undo and redo by the user, not for rollbacks from
                    // ExecuteCommand.
                    if (createRedo && editorSettings.EditAutoSave)
                    {
                        UndoManager.SaveFinalState(String.Empty);
                    }
                    // Objects, markers and video props all come from the project again, because
                    // the undone step can change any of them.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        UndoEditorParams par = prm.CustomParams as UndoEditorParams;

                        EditorCore.ReloadMarkers();
                        VisualManager.LoadObjects();
                        VisualManager.LoadEffects();
                        SoundManager.LoadObjects();
                        //update project
                        videoPlayer.UpdateVideoProps();
                        timeline.SetVideoProps(videoPlayer.VideoFPS, videoPlayer.VideoDuration, false);
                        timeline.Position = par.Position;
                        timeline.SetSelection(par.SelectionStart, par.SelectionEnd);
                        timeline.ScrollPosition = par.ScrollPosition;
                        timeline.Redraw();
                        videoPlayer.Position = par.Position;
                        videoPlayer.RedrawMarkers();
                        UpdateForm();
                    }), DispatcherPriority.Send);
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            finally
            {
                // Released only when this call held the player.
                if (createRedo)
                {
                    videoPlayer.ReleaseState(false);
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit wit {0}", res);
            return res;
        }
      
        #endregion

        #region execute operations

        /// <summary>
        /// Runs one edit with undo support. The player is stopped and held, and if the editor is
        /// not on a project yet the core is asked to create one; on failure the video may be
        /// reopened and a project-failure result returned. An undo step is then recorded and func
        /// runs; success, unless undoOnSuccess, reloads state and autosaves. Any other result,
        /// undoOnSuccess or an exception rolls the step back, and the player is released in
        /// finally.
        /// </summary>
        CommandResult ExecuteCommand(Func<CommandResult> func, string titleUndo, string titleProjectUpdate, bool isVisual, UndoEditorOperation operation = UndoEditorOperation.Undefined, bool needUpdateObjects = true, bool undoOnSuccess = false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            bool undoStepCreated = false;
            try
            {
                ExecutingCommand = true;
                RaiseVideoEditorActionEvent(VideoEditorEventKind.OperationStart);
                videoPlayer.Stop();
                videoPlayer.HoldState();

                double position = timeline.Position;
                double selStart = timeline.SelectionStart;
                double selEnd = timeline.SelectionEnd;
                double scrollPos = timeline.ScrollPosition;

                // Keeps RecInfo in step with an output path that ExportOutFile may have changed,
                // before it is reported as an updated recording.
                RecInfo.Path = OutFilePath;
                if (EditorCore.IsFBXProject == false)
                {
                    bool isProjectEmpty;
                    // Converting a recording to a project reloads the video, so position,
                    // selection, scroll and panel size are restored afterwards and the host is
                    // told the project path.
                    if (EditorCore.UpdateEditorProject(titleProjectUpdate, editorSettings.ProjectsFolder, out isProjectEmpty) && EditorCore.fbxProject != null)
                    {
                        RecInfo.ProjectPath = EditorCore.fbxProject.ProjectPath;
                        //update position
                        timeline.Position = position;
                        timeline.SetSelection(selStart, selEnd);
                        timeline.ScrollPosition = scrollPos;
                        videoPlayer.UpdateVideoPanelSize(true);
                        videoPlayer.Position = position;
                        videoPlayer.RedrawMarkers();
                        RaiseVideoEditorActionEvent(VideoEditorEventKind.UpdateRecording, RecInfo);
                    }
                    else //if failed - reopen project
                    {
                        // The video is reopened only if the failed update left the core closed;
                        // otherwise the panel is just resized.
                        if (EditorCore.IsOpened == false)
                        {
                            videoPlayer.ReleaseState(false);
                            EditVideo(RecInfo, position, DefaultMarkers);                            
                        }
                        else
                        {
                            videoPlayer.UpdateVideoPanelSize(true);
                        }
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, failed updating project");
                        // isProjectEmpty tells an empty project apart from a corrupt one in the
                        // result.
                        return isProjectEmpty ? CommandResult.FailedProjectIsEmpty : CommandResult.FailedCorruptProject;
                    }
                }
                // The undo step is taken after the project exists and before func changes
                // anything, so rolling it back restores the state from before the edit.
                if (CreateUndoRedoStep(titleUndo, isVisual, false, operation) == false)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false, failed creating undo step");
                    return CommandResult.Failed;
                }
                    
                undoStepCreated = true;

                //store current pos
                double pos = timeline.SelectionEnd > timeline.SelectionStart ? timeline.SelectionStart : timeline.Position;
                // The position stored just above prefers the selection start: a selection of 12–14
                // s with the playhead at 20 s puts the playhead back at 12 after the edit.
                double posScroll = timeline.ScrollPosition;

                BBLog.Info(MethodBase.GetCurrentMethod(), "ExecuteCommand, before func call");
                CommandResult res = func.Invoke();
                if (res == CommandResult.Success && !undoOnSuccess)
                {
                    EditorCore.ReloadMarkers();
                    if (needUpdateObjects)
                    {
                        VisualManager.LoadObjects();
                        VisualManager.LoadEffects();
                        SoundManager.LoadObjects();
                    }
                    // Warns about the watermark only when the core needs one, the
                    // watermark-before-V3 mode is on, no watermark object exists yet and the hint
                    // is not switched off; ticking don't-show-again switches it off.
                    if (editorSettings.DoShowMessage(BBMessageKind.MessageKindWatermark) && VideoEditorCore.AddWatermarkBeforeV3Mode && EditorCore.NeedWatermark() && VisualManager.WatermarkObject == null)
                    {
                        BBDialog dialog = BBDialog.Create(new BBDialogOptions() {
                            Caption = Properties.Resources.Adding_a_Watermark,
                            Text = Properties.Resources.A_watermark_will_be_added,
                            Icon = BBMessageBoxIcon.Warning,
                            Buttons = BBMessageBoxButtons.OK,
                            DontShowAgainVisible = true,
                        });
                        dialog.ShowDialog();
                        if (dialog.IsDontShowAgainSet)
                        {
                            editorSettings.ShowMessage(BBMessageKind.MessageKindWatermark, false);
                        }
                    }
                    // Watermark and video properties are refreshed before the timeline is resized,
                    // since an edit such as a speed change alters the duration.
                    EditorCore.UpdateWatermark();
                    videoPlayer.UpdateVideoProps();
                    EditorCore.Refresh();
                    timeline.SetVideoProps(videoPlayer.VideoFPS, videoPlayer.VideoDuration, true);
                    timeline.Position = pos;
                    timeline.ScrollPosition = posScroll;
                    videoPlayer.Position = pos;
                    videoPlayer.RedrawMarkers();

                    // Autosave writes the final state after every successful edit when enabled.
                    if (editorSettings.EditAutoSave)
                    {
                        UndoManager.SaveFinalState(String.Empty);
                    }
                }
                else
                {
                    // Rolls back through UndoRedoStep without a redo step and without holding the
                    // player again, since it is already held.
                    UndoRedoStep(true, false, false);
                }

                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with res = {0}", res);                
                return res;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                // A step is rolled back only if it was created; an exception before that leaves
                // the undo history as it was.
                if (undoStepCreated)
                {
                    UndoRedoStep(true, false);
                }
            }
            finally
            {
                // Runs on every path, including early returns, so the player is never left held
                // and OperationEnd always pairs with OperationStart.
                videoPlayer.ReleaseState(false);
                ExecutingCommand = false;
                RaiseVideoEditorActionEvent(VideoEditorEventKind.OperationEnd);
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with false");
            return CommandResult.Failed;
        }

        /// <summary>
        /// Exports the selection, or the whole video without one, as a non-visual command that
        /// reloads objects. The undo step the command takes is rolled back after success, so
        /// exporting adds nothing to the undo history.
        /// </summary>
        CommandResult ExportMP4(string path, VideoEditorExportMP4Options options)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
           
            // Times are read before the command, whose project conversion can restore the
            // selection but not change it.
            double startPos = 0, endPos = EditorCore.VideoDuration;
            if(timeline.SelectionEnd > timeline.SelectionStart)
            {
                startPos = timeline.SelectionStart;
                endPos = timeline.SelectionEnd;
            }
            CommandResult res = ExecuteCommand(() =>
            {
                return EditorCore.ExportMP4(startPos, endPos, path, options, settings.VideoMSMFEncoder, settings.VideoNvEncAdapterId);
            }, Properties.Resources.Export_to_MP4, Properties.Resources.Preparing_export_to_MP4, false, UndoEditorOperation.Undefined, true);
            if (res == CommandResult.Success)
            {
                //need to make UndoRedoStep
                UndoRedoStep(true, false);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Same as ExportMP4 for GIF output, including the rollback of the command's undo step
        /// after success.
        /// </summary>
        CommandResult ExportGIF(string path, VideoEditorExportGIFOptions options)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            double startPos = 0, endPos = EditorCore.VideoDuration;
            if (timeline.SelectionEnd > timeline.SelectionStart)
            {
                startPos = timeline.SelectionStart;
                endPos = timeline.SelectionEnd;
            }
            CommandResult res = ExecuteCommand(() =>
            {
                return EditorCore.ExportGIF(startPos, endPos, path, options, settings.VideoMSMFEncoder, settings.VideoNvEncAdapterId);
            }, Properties.Resources.Export_to_GIF, Properties.Resources.Preparing_export_to_GIF, false, UndoEditorOperation.Undefined, true);
            if (res == CommandResult.Success)
            {
                //need to make UndoRedoStep
                UndoRedoStep(true, false);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }

        /// <summary>
        /// Encodes the core's current frame as PNG or JPEG and writes it to path. A null frame, an
        /// encoder error or a file error gives Failed; errors are logged.
        /// </summary>
        CommandResult ExportScreenshot(string path, VideoEditorExportScreenshotOptions options)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            CommandResult res = CommandResult.Failed;
          
            BitmapSource bmp = EditorCore.FBXEditorCore.GetCurrentFrameAsBitmapSource(true);
            if (bmp != null)
            {
                try
                {
                    BitmapEncoder enc = null;
                    switch (options.Format)
                    {
                        case VideoEditorExportScreenshotFormat.PNG:
                            enc = new PngBitmapEncoder();
                            break;
                        case VideoEditorExportScreenshotFormat.JPG:
                            // Quality is taken as 0 to 1 and mapped to JPEG's 1 to 100, clamped:
                            // 0.85 gives 85, and 0 gives 1.
                            enc = new JpegBitmapEncoder() { QualityLevel = Math.Max(1, Math.Min(100, (int)(options.Quality * 100))) };
                            break;
                    }
                    enc.Frames.Add(BitmapFrame.Create(bmp));
                    // FileMode.Create replaces any file already at path.
                    using (FileStream fileStream = new FileStream(path, System.IO.FileMode.Create))
                    {
                        enc.Save(fileStream);
                    }
                    res = CommandResult.Success;
                }
                catch (Exception e)
                {
                    BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                }
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "bmp is null");
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res;
        }
        #endregion
    }
}
