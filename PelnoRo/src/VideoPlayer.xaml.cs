/*
 * Wraps a VideoEditorCore in a WPF control with a play/pause button, a position slider, a time
 * label and marker ticks. OpenVideo opens the video on a worker thread, then calls
 * UpdateVideoProps, UpdateVideoPanelSize and RedrawMarkers in that order, because sizing and ticks
 * depend on the values read first. Playback goes through StartPlayback and Stop, while a 40 ms
 * DispatcherTimer reads the engine's current frame and reports it through RaiseVideoTime, which
 * also moves the slider without seeking again. HoldState and ReleaseState count nested holds that
 * block playing, and state changes go out as bubbling routed events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using BBLogLibraryCore;
using FBXPlayerCore;

namespace PelnoRo
{
    /// <summary>
    /// Plays a recording or a project through its own VideoEditorCore. The engine draws into a
    /// window panel sized to the video's aspect; a timer follows the current frame while playing,
    /// reports it as VideoTime and stops at the end of a Play(start, end) range.
    /// </summary>
    public partial class VideoPlayer : UserControl
    {
        /// <summary>
        /// Defaults to 100 and binds two-way by default; OnVolumeLevelChanged divides it by 100 for
        /// the engine, so a level of 50 gives MasterVolume 0.5.
        /// </summary>
        public static readonly DependencyProperty VolumeLevelProperty = DependencyProperty.Register(
            "VolumeLevel", typeof(double), typeof(VideoPlayer),
            new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnVolumeLevelChanged));
        /// <summary>
        /// Raised on every VolumeLevel change, carrying the old and new level.
        /// </summary>
        public static readonly RoutedEvent VolumeLevelChangedEvent = EventManager.RegisterRoutedEvent(
            "VolumeLevelChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(VideoPlayer));
        public double VolumeLevel
        {
            get { return (double)GetValue(VolumeLevelProperty); }
            set { SetValue(VolumeLevelProperty, value); }
        }
        public event RoutedPropertyChangedEventHandler<double> VolumeLevelChanged
        {
            add { AddHandler(VolumeLevelChangedEvent, value); }
            remove { RemoveHandler(VolumeLevelChangedEvent, value); }
        }

        /// <summary>
        /// Handlers get a VideoStateKind and a result flag; in this control only Opened passes a
        /// result that can be false.
        /// </summary>
        public delegate void VideoStateEventHandler(object sender, VideoStateEventArgs e);
        public static readonly RoutedEvent VideoStateEvent = EventManager.RegisterRoutedEvent(
            "VideoState", RoutingStrategy.Bubble, typeof(VideoStateEventHandler), typeof(VideoPlayer));
        public event VideoStateEventHandler VideoState
        {
            add { AddHandler(VideoStateEvent, value); }
            remove { RemoveHandler(VideoStateEvent, value); }
        }

        /// <summary>
        /// Raised on every timer tick while playing, on each Seek and after a successful open.
        /// </summary>
        public delegate void VideoTimeEventHandler(object sender, VideoTimeEventArgs e);
        public static readonly RoutedEvent VideoTimeEvent = EventManager.RegisterRoutedEvent(
            "VideoTime", RoutingStrategy.Bubble, typeof(VideoTimeEventHandler), typeof(VideoPlayer));
        public event VideoTimeEventHandler VideoTime
        {
            add { AddHandler(VideoTimeEvent, value); }
            remove { RemoveHandler(VideoTimeEvent, value); }
        }

        public delegate void CaptureEventHandler(object sender, CaptureEventArgs e);
        public static readonly RoutedEvent CaptureActionEvent = EventManager.RegisterRoutedEvent(
            "CaptureAction", RoutingStrategy.Bubble, typeof(CaptureEventHandler), typeof(VideoPlayer));
        public event CaptureEventHandler CaptureAction
        {
            add { AddHandler(CaptureActionEvent, value); }
            remove { RemoveHandler(CaptureActionEvent, value); }
        }

        /// <summary>
        /// Size and scale are dependency properties with private setters so other controls can bind
        /// to them; UpdateVideoProps sets the size and UpdateVideoPanelSize sets the scale.
        /// </summary>
        public static readonly DependencyProperty VideoWidthProperty = DependencyProperty.Register("VideoWidth", typeof(uint), typeof(VideoPlayer), new PropertyMetadata(0u));
        public static readonly DependencyProperty VideoHeightProperty = DependencyProperty.Register("VideoHeight", typeof(uint), typeof(VideoPlayer), new PropertyMetadata(0u));
        public static readonly DependencyProperty VideoScaleXProperty = DependencyProperty.Register("VideoScaleX", typeof(double), typeof(VideoPlayer), new PropertyMetadata(1.0));
        public static readonly DependencyProperty VideoScaleYProperty = DependencyProperty.Register("VideoScaleY", typeof(double), typeof(VideoPlayer), new PropertyMetadata(1.0));
        public uint VideoWidth { get { return (uint)GetValue(VideoWidthProperty); } private set { SetValue(VideoWidthProperty, value); } }
        public uint VideoHeight { get { return (uint)GetValue(VideoHeightProperty); } private set { SetValue(VideoHeightProperty, value); } }
        public double VideoScaleX { get { return (double)GetValue(VideoScaleXProperty); } private set { SetValue(VideoScaleXProperty, value); } }
        public double VideoScaleY { get { return (double)GetValue(VideoScaleYProperty); } private set { SetValue(VideoScaleYProperty, value); } }
        /// <summary>
        /// Plain properties without change notification, refreshed only by UpdateVideoProps.
        /// </summary>
        public int VideoFPS { get; private set; }
        public double VideoDuration { get; private set; }

        public VideoEditorCore Editor { get; private set; }
        public bool IsOpened { get { return Editor.IsOpened; } }
        /// <summary>
        /// IsOpened is tested first so the engine's playing state is only queried for an open
        /// video.
        /// </summary>
        public bool IsPlaying { get { return Editor.IsOpened && Editor.FBXEditorCore.IsPlaying(); } }

        public double Position
        {
            // Derived on each read from the engine's current frame, and 0 when nothing is open;
            // setting it goes through Seek and its clamping.
            get { return Editor.IsOpened ? Editor.GetVideoFrameTime(Editor.GetCurrentFrame()) : 0; }
            set { Seek(value); }
        }

        public bool ActionsEnabled
        {
            get { return panelActions.IsEnabled; }
            set { panelActions.IsEnabled = value; }
        }

        TVideoPanel videoPanel = new TVideoPanel();
        DispatcherTimer playTimer;
        /// <summary>
        /// End time of a Play(start, end) range; null means play to the end of the video.
        /// </summary>
        double? loopEnd;
        /// <summary>
        /// Depth of nested HoldState calls; Play and SwitchPlayback do nothing while it is above
        /// zero.
        /// </summary>
        int holdCount;
        /// <summary>
        /// Whether playback was running when the outermost hold began, read by the last
        /// ReleaseState.
        /// </summary>
        bool holdWasPlaying;
        /// <summary>
        /// True while RaiseVideoTime moves the slider, so slPosition_ValueChanged does not seek
        /// back to the same time.
        /// </summary>
        bool updatingPosition;
        /// <summary>
        /// Not null exactly while the player is shown fullscreen.
        /// </summary>
        Window fullscreenWindow;

        public VideoPlayer()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            Editor = new VideoEditorCore();
            videoHost.Child = videoPanel;
            // This DispatcherTimer constructor starts the timer at once, so the Stop that follows
            // keeps it idle until StartPlayback; 40 ms gives 25 position updates a second.
            playTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(40), DispatcherPriority.Normal, playTimer_Tick, Dispatcher);
            playTimer.Stop();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private static void OnVolumeLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is shared with VideoEditor (AddOwner), so d is a player or an editor.
            VideoPlayer player = d as VideoPlayer;
            // The engine volume is set only for an open video; OpenVideo applies the current level
            // after opening, so a change made while closed still takes effect.
            if (player != null && player.Editor != null && player.Editor.IsOpened)
                player.Editor.FBXEditorCore.MasterVolume = (double)e.NewValue / 100.0;
            (d as UIElement).RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, VolumeLevelChangedEvent));
        }

        private void RaiseVideoState(VideoStateKind kind, bool result = true)
        {
            RaiseEvent(new VideoStateEventArgs(VideoStateEvent, kind, result));
        }

        private void RaiseVideoTime(double time)
        {
            updatingPosition = true;
            slPosition.Value = time;
            updatingPosition = false;
            // The label shows the current time and the duration, both formatted by TimeToString.
            lblTime.Text = PrideVex.BBUtils.TimeToString(time) + " / " + PrideVex.BBUtils.TimeToString(VideoDuration);
            RaiseEvent(new VideoTimeEventArgs(VideoTimeEvent, time));
        }

        /// <summary>
        /// Opens the video (or its project) in the editor core off the UI thread, then shows it.
        /// The Opened state event carries whether the open worked.
        /// </summary>
        public async Task OpenVideo(string path, string projectPath, VideoPlayerOpenParams prm)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, path = {0}, projectPath = {1}", path, projectPath);
            // Closing first stops and releases any previous video and raises Closed for it before
            // the new open starts.
            CloseVideo();
            SetVideoTitle(prm.Title);
            // Runs on a thread-pool thread so a slow open does not block the UI; after the await
            // the method continues on the UI thread, which the control updates below need.
            bool res = await Task.Run(() => Editor.OpenVideo(path, projectPath, prm.IsClip, prm.DefaultMarkers, TVideoRenderersCore.Auto));
            if (res)
            {
                Editor.FBXEditorCore.MasterVolume = VolumeLevel / 100.0;
                // Order matters: UpdateVideoPanelSize returns early while VideoWidth or
                // VideoHeight is 0, and RedrawMarkers needs VideoDuration, and both are read here.
                UpdateVideoProps();
                UpdateVideoPanelSize(true);
                RedrawMarkers();
            }
            // Opened is raised on success and failure alike; the time is reset to 0 only on
            // success.
            RaiseVideoState(VideoStateKind.Opened, res);
            if (res)
                RaiseVideoTime(0);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
        }

        public void CloseVideo()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (Editor.IsOpened)
            {
                // Stop has to come before Editor.CloseVideo, because Stop returns at once when no
                // video is open.
                Stop();
                Editor.CloseVideo();
                RaiseVideoState(VideoStateKind.Closed);
            }
            // Reset even when nothing was open, so the control is blank after any call.
            loopEnd = null;
            cvMarkers.Children.Clear();
            SetVideoTitle(null);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Plays from start and stops at end.
        /// </summary>
        public void Play(double start, double end)
        {
            // While held, a range request is dropped, not queued.
            if (!Editor.IsOpened || holdCount > 0)
                return;
            Stop();
            // Seek clamps start, but end is kept as given. For Play(2, 5) the tick stops playback
            // on the first reading of 5 or more, which can be up to one 40 ms tick past 5; an end
            // beyond the duration ends through the Complete path instead.
            Seek(start);
            loopEnd = end;
            StartPlayback();
        }

        private void StartPlayback()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // BeforePlay is raised even if the engine refuses to play; the button text, the timer
            // and the Play state change only when Play returns true.
            RaiseVideoState(VideoStateKind.BeforePlay);
            if (Editor.FBXEditorCore.Play())
            {
                btnPlay.Content = "Pause";
                playTimer.Start();
                RaiseVideoState(VideoStateKind.Play);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void Stop()
        {
            if (!Editor.IsOpened)
                return;
            // Timer and button are reset even when the engine is not playing, and the Stop state
            // is raised only when it was; loopEnd is kept, so callers that end a range clear it
            // themselves.
            playTimer.Stop();
            btnPlay.Content = "Play";
            if (IsPlaying)
            {
                Editor.FBXEditorCore.Stop();
                RaiseVideoState(VideoStateKind.Stop);
            }
        }

        public void SwitchPlayback()
        {
            // Toggles between playing and stopped. With 250 frames and the current frame at 249,
            // 249 + 1 >= 250, so playback restarts from time 0.
            if (IsPlaying)
            {
                Stop();
            }
            else if (Editor.IsOpened && holdCount == 0)
            {
                // From the last frame, playback starts again from the beginning.
                if (Editor.GetCurrentFrame() + 1 >= Editor.GetVideoFramesNumber())
                    Seek(0);
                // Playback started here runs to the end, even if a Play range was interrupted
                // before.
                loopEnd = null;
                StartPlayback();
            }
        }

        public void Seek(double time)
        {
            if (!Editor.IsOpened)
                return;
            // With a duration of 120, Seek(130) goes to 120 and Seek(-3) to 0; the reported time
            // is the clamped request, not the time of the frame it lands on.
            time = Math.Max(0, Math.Min(time, VideoDuration));
            Editor.SeekFrame(Editor.GetVideoFrameByTime(time));
            RaiseVideoTime(time);
        }

        public void ResetLoopPlayback()
        {
            loopEnd = null;
        }

        private void playTimer_Tick(object sender, EventArgs e)
        {
            if (!Editor.IsOpened)
            {
                playTimer.Stop();
                return;
            }
            // Read once so the range check and the reported time use the same value.
            double time = Position;
            // The range end is checked before the engine's own end, so a finished range raises
            // Stop but not Complete.
            if (loopEnd.HasValue && time >= loopEnd.Value)
            {
                Stop();
                loopEnd = null;
                RaiseVideoTime(time);
                return;
            }
            // The engine stopped by itself at the video's end, so the timer and button are reset
            // here without calling Stop.
            if (!Editor.FBXEditorCore.IsPlaying())
            {
                playTimer.Stop();
                btnPlay.Content = "Play";
                RaiseVideoTime(time);
                RaiseVideoState(VideoStateKind.Complete);
                return;
            }
            RaiseVideoTime(time);
        }

        /// <summary>
        /// Stops playback and blocks Play until the matching ReleaseState; holds nest.
        /// </summary>
        public void HoldState()
        {
            // The post-increment makes only the outermost hold record the playing state and stop.
            // For Hold, Hold, Release(true), Release(true), only the second release can resume.
            if (holdCount++ == 0)
            {
                holdWasPlaying = IsPlaying;
                Stop();
            }
        }

        /// <summary>
        /// Ends one HoldState; the last one resumes playback when resume is set and it was playing.
        /// </summary>
        public void ReleaseState(bool resume)
        {
            // A release without a hold is ignored. Resuming goes through SwitchPlayback, so it
            // plays to the end rather than to a former range end, and it restarts from 0 if the
            // hold left it on the last frame.
            if (holdCount > 0 && --holdCount == 0 && resume && holdWasPlaying)
                SwitchPlayback();
        }

        /// <summary>
        /// Reads size, rate and duration again from the editor core, after an edit changed them.
        /// </summary>
        public void UpdateVideoProps()
        {
            if (!Editor.IsOpened)
                return;
            VideoWidth = Editor.VideoWidth;
            VideoHeight = Editor.VideoHeight;
            VideoFPS = Editor.VideoFPS;
            VideoDuration = Editor.VideoDuration;
            // The slider runs from 0 to the duration in the same units as Position, so its value
            // goes straight to Seek.
            slPosition.Maximum = VideoDuration;
        }

        /// <summary>
        /// Fits the video panel into the player keeping the video's aspect and hands the panel to
        /// the engine as its output window; the scale is what the editor's overlay uses.
        /// </summary>
        public void UpdateVideoPanelSize(bool updateOutput)
        {
            // Skips the fit until a video with a known size is open and the grid has been laid
            // out, which also keeps the divisions below from dividing by zero.
            if (!Editor.IsOpened || VideoWidth == 0 || VideoHeight == 0 || gridPanel.ActualWidth <= 0 || gridPanel.ActualHeight <= 0)
                return;
            // The smaller ratio makes the video fit both ways: a 1920x1080 video in an 800x600
            // grid gives min(0.4167, 0.5556) = 0.4167 and a host of 800x450.
            double scale = Math.Min(gridPanel.ActualWidth / VideoWidth, gridPanel.ActualHeight / VideoHeight);
            VideoScaleX = scale;
            VideoScaleY = scale;
            videoHost.Width = VideoWidth * scale;
            videoHost.Height = VideoHeight * scale;
            if (updateOutput)
            {
                // The panel is sized in device pixels.
                Matrix m = PresentationSource.FromVisual(this)?.CompositionTarget.TransformToDevice ?? Matrix.Identity;
                // TransformToDevice turns layout units into device pixels; at 150% scaling M11 and
                // M22 are 1.5, so the 800x450 host becomes a 1200x675 output. Identity is used
                // when the control is not shown in a window.
                Editor.FBXEditorCore.SetOutputWindow(videoPanel.Handle, 0, 0, (uint)(videoHost.Width * m.M11), (uint)(videoHost.Height * m.M22));
                Editor.Refresh();
            }
        }

        private void gridPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize refits the panel and hands the new size to the engine.
            UpdateVideoPanelSize(true);
        }

        /// <summary>
        /// Draws the markers as ticks above the position bar.
        /// </summary>
        public void RedrawMarkers()
        {
            // Cleared first so repeated calls do not stack ticks; the duration check keeps the
            // division below from dividing by zero.
            cvMarkers.Children.Clear();
            if (!Editor.IsOpened || VideoDuration <= 0)
                return;
            foreach (var marker in Editor.Markers)
            {
                Rectangle r = new Rectangle() { Width = 2, Height = 6, Fill = Brushes.Orange };
                // A tick sits at the marker's share of the slider width: a marker at 30 of a 120
                // duration on a 400-wide slider is placed at 100.
                Canvas.SetLeft(r, marker.Time / VideoDuration * slPosition.ActualWidth);
                cvMarkers.Children.Add(r);
            }
        }

        public void SetVideoTitle(string title)
        {
            lblTitle.Text = title;
        }

        /// <summary>
        /// In fullscreen the player is the content of a borderless maximized window; the host
        /// takes it out of its own layout before and puts it back after.
        /// </summary>
        public bool FullscreenMode
        {
            get { return fullscreenWindow != null; }
            set
            {
                if (value == FullscreenMode)
                    return;
                if (value)
                {
                    // A WPF element can have only one parent, which is why the host has to release
                    // the player before it becomes this window's content; Owner keeps the window
                    // tied to the main window.
                    fullscreenWindow = new Window()
                    {
                        WindowStyle = WindowStyle.None,
                        WindowState = WindowState.Maximized,
                        ResizeMode = ResizeMode.NoResize,
                        Background = Brushes.Black,
                        Owner = Application.Current.MainWindow,
                        Content = this,
                    };
                    fullscreenWindow.Show();
                }
                else
                {
                    // The field is cleared before closing so FullscreenMode already reads false;
                    // clearing Content frees the player for the host to place back.
                    Window wnd = fullscreenWindow;
                    fullscreenWindow = null;
                    wnd.Content = null;
                    wnd.Close();
                }
                // Deferred to Loaded priority so the panel is refitted after layout has given
                // gridPanel its new size.
                Dispatcher.BeginInvoke(new Action(() => UpdateVideoPanelSize(true)), DispatcherPriority.Loaded);
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            SwitchPlayback();
        }

        private void slPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only user moves of the slider seek; moves made by RaiseVideoTime are skipped through
            // updatingPosition.
            if (!updatingPosition)
                Seek(e.NewValue);
        }

        private void btnAction_Click(object sender, RoutedEventArgs e)
        {
            // Each action button carries its CaptureEventKind in Tag, which is passed on unchanged
            // in CaptureAction.
            CaptureEventKind kind = (CaptureEventKind)(sender as Button).Tag;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, kind = {0}", kind);
            RaiseEvent(new CaptureEventArgs(CaptureActionEvent, null, kind));
        }
    }
}
