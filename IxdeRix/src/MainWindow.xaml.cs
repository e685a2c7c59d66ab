/*
 * Builds the recorder's main window: the constructor wires the shared App settings into the video
 * list and editor, creates the recorder and webcam objects, embeds a WebView2 browser, starts the
 * timers and adds a tray icon. Setup runs in a fixed order. Recorder events are subscribed and
 * settings are pushed through OnSettingChanged before recording is enabled. Browser setup finishes
 * asynchronously, and only then does the home tab load. The class is COM-visible so the window can
 * be handed to page scripts as the "external" host object.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Collections.Generic;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;
using System.Net.Http;
using System.Management;
using System.Xml.Xsl;
using System.Media;
using System.Timers;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Syncfusion.Windows.Shared;
using Newtonsoft.Json;

using BBGamesRecorderCore;
using PrideVex;
using BBLogLibraryCore;
using BBAudioCore;
using BBStyle;
using BBCustomControls;
using PelnoRo;

using Microsoft.Web.WebView2.Core;
using winPoint = System.Drawing.Point;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7150C37D-66E8-4943-B728-511215C4E222")]
    [ComVisible(true)]
    public partial class MainWindow : ChromelessWindow, IGUIInteraction, IFBXWebComm
    {
        private ResolveTicketDialog fbxLoginDlg;
        private RadioButton btnHome;
        private RadioButton btnSettings;
        private RadioButton btnRecordings;
        private RadioButton btnSupport;
        private StackPanel pnlGoPro;
        private StackPanel pnlPro;
        private Button btnGoPro;
        private System.Windows.Controls.Image loaderGoPro;
        private Button btnGoPro1;
        private System.Windows.Controls.Image loaderGoPro1;
        private Button btnGoPro2;
        private System.Windows.Controls.Image loaderGoPro2;
        private Button btnGoPro3;
        private System.Windows.Controls.Image loaderGoPro3;
        private StackPanel pnlLowMemory;
        private Popup popupLowMemory;
        private ToggleButton btnAccount;
        private TextBlock lblFBXUserName;
        private System.Windows.Controls.Image imgFBXUserPicture;
        private Viewbox vbFBXUserPicture;

        /// <summary>
        /// Unlike holdUpdatingUI, this flag starts true, so the settings hold is already active
        /// when the constructor begins.
        /// </summary>
        private bool holdUpdatingUI;
        private bool holdUpdatingSettings = true;

        /// <summary>
        /// Starts as Disabled. The constructor subscribes Recorder_StateChanged to the recorder's
        /// state changes.
        /// </summary>
        private BBGamesRecorderState currentState = BBGamesRecorderState.Disabled;
        private BBGamesRecorder recorder;
        private TMFCameraCore webcam;
        private TMFCameraD3D9PreviewCore webcamChromakey;
        private RegionSelection regionSelectionForm;
        private WebCamWindow webcamForm;
        private BBRecordsList recordsList;
        /// <summary>
        /// Unsigned clip counters that start at zero. The constructor subscribes
        /// Recorder_ClipsProgress to the recorder's clip progress.
        /// </summary>
        private ulong ClipsCurrent = 0;
        private ulong ClipsTotal = 0;
        private bool bFPSUpdateFromCode = false;
        // ReSharper disable once InconsistentNaming
        private BitmapImage defaultChromakeyBackground;
        private String ProductVersion = "";

        private Microsoft.Web.WebView2.Wpf.WebView2 webBrowser;

        private BBAudio bbAudio;

        private BBGamesList gamesList;
        private System.Windows.Forms.NotifyIcon trayIcon;
        private ContextMenu contextMenuTrayIcon;
        private MenuItem trayStopRecording;
        private Separator trayStopRecordingSeparator;
        private MenuItem trayShowFBX;
        private MenuItem trayViewCaptures;
        private MenuItem trayExit;

        private string lastHomeTabUrl;

        public bool closeEventCalled = false;
        public FBXCloseMode closeMode;
        private bool recorderCloseAllCalled = false;

        private bool saveSettingsOnRecordStop = false;

        /// <summary>
        /// A field initialiser, so it runs before the constructor body and the body can use it. The
        /// cast throws if the running Application is not App.
        /// </summary>
        private App app = (App)Application.Current;
        /// <summary>
        /// The interval is 10000 ms. A System.Timers.Timer raises Elapsed on a thread-pool thread,
        /// not on the UI thread.
        /// </summary>
        private System.Timers.Timer LowMemoryTimer = new System.Timers.Timer(10000);
        /// <summary>
        /// DispatcherTimers tick on the UI thread. The constructor gives both of them a 100 ms
        /// interval but starts neither.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer LowMemoryUITimer = new System.Windows.Threading.DispatcherTimer();
        private System.Windows.Threading.DispatcherTimer RecordingUITimer = new System.Windows.Threading.DispatcherTimer();

        private string LastRecordedPath = null;
        private DateTime recordStartTime;
        private bool holdUpdateSound = false;
        private bool preventUpdateMarker = false;

        /// <summary>
        /// Display names for the three hardware encoder choices.
        /// </summary>
        private readonly string nVidiaValueAlt = "NVIDIA NVENC";
        private readonly string intelValueAlt = "Intel QuickSync";
        private readonly string amdValueAlt = "AMD VCE";
        /// <summary>
        /// The high list repeats the normal list and adds 80, 100, 120 and 144. The constructor
        /// resets FrameRateType to Normal at every start.
        /// </summary>
        private int[] normalFpsItems = { 20, 30, 40, 50, 60 };
        private int[] highFpsItems = { 20, 30, 40, 50, 60, 80, 100, 120, 144 };

        private bool regionSelectionFormClosing = false;
        private bool fullscreenRecordingStarted = false;
        private bool HoldWebcamFormatSelection = false;
        private TimeSpan lastRecordingTime = TimeSpan.Zero;
        private bool webBrowserNavigated = false;
        private bool webBrowserError = false;
        private bool preventVideoListSelection = false;
        private DateTime startASIOMeterTime = DateTime.Now;
        /// <summary>
        /// These start as NaN rather than 0, because 0 is a valid screen coordinate.
        /// </summary>
        private double lastWindowLeft = Double.NaN;
        private double lastWindowTop = Double.NaN;
        private Thickness playerMargin = new Thickness();
        private WindowState lastWindowState = WindowState.Normal;
        private double lastWindowWidth = 0;
        private double lastWindowHeight = 0;

        private bool btnRecordingsLastChecked = false;
        private bool currentSlider_IsDragging = false;

        private CancellationTokenSource StreamCancelToken;
        private bool streamTwitchEnabled;
        private bool streamYouTubeEnabled;
        /// <summary>
        /// Keyed by string. It starts empty.
        /// </summary>
        private Dictionary<string, StreamParams> StreamingPlatforms = new Dictionary<string, StreamParams>();
        private string[] StreamingProviders = { "Google", "Twitch" };

        private bool InstallHookErrorWarningActive;
        private bool InstallHookErrorWarningNeededOnActivate;
        private BBGameInfo InstallHookErrorGameInfo;
        private bool SpaceOnDiskWarningNeededOnActivate;

        #region Accessors

        /// <summary>
        /// Read once in the constructor and passed to recorder.SetDevMode.
        /// </summary>
        public bool DevMode
        {
            get { return (bool)GetValue(DevModeProperty); }
            set { SetValue(DevModeProperty, value); }
        }

        public FBXAccountState AccountState
        {
            get { return (FBXAccountState)GetValue(AccountStateProperty); }
            set { SetValue(AccountStateProperty, value); }
        }

        public string AccountLicencePastdueLabel
        {
            get { return (string)GetValue(AccountLicencePastdueLabelProperty); }
            set { SetValue(AccountLicencePastdueLabelProperty, value); }
        }

        public bool AccountLicenceRecurringEnabled
        {
            get { return (bool)GetValue(AccountLicenceRecurringEnabledProperty); }
            set { SetValue(AccountLicenceRecurringEnabledProperty, value); }
        }

        public bool AccountSubscriptionNoticeNeeded
        {
            get { return (bool)GetValue(AccountSubscriptionNoticeNeededProperty); }
            set { SetValue(AccountSubscriptionNoticeNeededProperty, value); }
        }

        public bool HasRenewSubscriptionLink
        {
            get { return (bool)GetValue(HasRenewSubscriptionLinkProperty); }
            set { SetValue(HasRenewSubscriptionLinkProperty, value); }
        }

        public event RoutedEventHandler HomeLoaded {
            add { AddHandler(HomeLoadedEvent, value); }
            remove { RemoveHandler(HomeLoadedEvent, value); }
        }
        /// <summary>
        /// Raises HomeLoadedEvent with this window as the source. Handlers attach through the
        /// HomeLoaded accessors above.
        /// </summary>
        void RaiseHomeLoadedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(MainWindow.HomeLoadedEvent);
            RaiseEvent(newEventArgs);
        }

        public double PanelOpacity
        {
            get { return (double)GetValue(PanelOpacityProperty); }
            set { SetValue(PanelOpacityProperty, value); }
        }

        public string StreamEnableLabel
        {
            get { return (string)GetValue(StreamEnableLabelProperty); }
            set { SetValue(StreamEnableLabelProperty, value); }
        }

        #endregion

        public MainWindow()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Records the UIInit state before any UI is built. The parameterless call near the end
            // of the constructor comes after all setup.
            UpdateCrashInfo(BBGamesRecorderState.UIInit);

            InitializeComponent();
            // The tray menu is a resource, not part of the window tree, so its items are looked up
            // by name. Each lookup yields null if no item has that name.
            contextMenuTrayIcon = Resources["contextMenuTrayIcon"] as ContextMenu;
            trayStopRecording = LogicalTreeHelper.FindLogicalNode(contextMenuTrayIcon, "trayStopRecording") as MenuItem;
            trayStopRecordingSeparator = LogicalTreeHelper.FindLogicalNode(contextMenuTrayIcon, "trayStopRecordingSeparator") as Separator;
            trayShowFBX = LogicalTreeHelper.FindLogicalNode(contextMenuTrayIcon, "trayShowFBX") as MenuItem;
            trayViewCaptures = LogicalTreeHelper.FindLogicalNode(contextMenuTrayIcon, "trayViewCaptures") as MenuItem;
            trayExit = LogicalTreeHelper.FindLogicalNode(contextMenuTrayIcon, "trayExit") as MenuItem;
            ConnectLayoutEvents();
            ProductVersion = BBUtils.GetApplicationVersion();

            UpdateUserState();

            // The list and the editor receive the App's own settings objects.
            videoList.settings = app.settings;
            videoList.editorSettings = app.editorSettings;
            videoEditor.settings = app.settings;
            videoEditor.editorSettings = app.editorSettings;

            LoadGameList();

            app.fbxWeb.StartStatThread();

            app.settings.FrameRateType = TFrameRateTypesCore.Normal;

            recordsList = BBRecordsList.Load();
            SetRecordListDefaultTitles();

            // The feedback flag is cleared and saved once any recording exists. With no recordings
            // it stays as it is.
            if (app.commonSettings.ShowFeedback && (recordsList.files.Count > 0))
            {
                app.commonSettings.ShowFeedback = false;
                app.commonSettings.Save(true);
            }

            Title = BBConst.AppNameLong;

            BBLog.SetLevel(app.settings.LogLevel);
            // Handlers are attached here, well before recorder.EnableRecording further down.
            recorder = new BBGamesRecorder();
            recorder.SetDevMode(DevMode);
            recorder.StateChanged += Recorder_StateChanged;
            recorder.FileRecorded += Recorder_FileRecorded;
            recorder.ClipsProgress += Recorder_ClipsProgress;
            recorder.StatReceived += Recorder_StatReceived;
            recorder.UpdateCaptureParameters += Recorder_UpdateCaptureParameters;
            // The warning shows only on Windows 8 or later when the DXGI duplication output cannot
            // be created. For example, Windows 7 gives Collapsed; Windows 10 with a successful
            // create gives Collapsed; Windows 10 with a failed create gives Visible.
            lblFullscreenDualGPUWarning.Visibility = ((!BBUtils.IsWindows8OrHigher() || BBGamesRecorder.TryToCreateDXGIDuplicationOutput()) ? Visibility.Collapsed : Visibility.Visible);

            webcam = new TMFCameraCore();
            webcamChromakey = new TMFCameraD3D9PreviewCore();

            // Every tab is hidden first, and SetupUI(false) then decides what to show.
            foreach (TabItem tabItem in MainTabControl.Items) tabItem.Visibility = Visibility.Collapsed;
            foreach (TabItem tabItem in SettingsTabControl.Items) tabItem.Visibility = Visibility.Collapsed;
            SetupUI(false);

            // The returned task is not awaited, so the constructor carries on while the keys
            // update.
            UpdateStreamingKeys().ConfigureAwait(false);

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Before init web browser");

            // The browser is created in code and added to gridWebView. Both internal and external
            // drops are disabled.
            webBrowser = new Microsoft.Web.WebView2.Wpf.WebView2();
            gridWebView.Children.Add(webBrowser);
            webBrowser.AllowDrop = webBrowser.AllowExternalDrop = false;
            webBrowser.NavigationStarting += WebBrowser_NavigationStarting;
            webBrowser.NavigationCompleted += WebBrowser_NavigationCompleted;

            // Result blocks the UI thread until the environment exists. The browser's user data
            // folder is the settings path "WebView2".
            var env = CoreWebView2Environment.CreateAsync(null, BBSettings.GetPath("WebView2")).Result;
            // The continuation can run off the UI thread, and CoreWebView2 must be used on the
            // thread that owns the control, so the setup is marshalled back with
            // Dispatcher.Invoke.
            webBrowser.EnsureCoreWebView2Async(env).ContinueWith(t =>
            {
                webBrowser.Dispatcher.Invoke(() =>
                {
                    webBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                    webBrowser.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                    webBrowser.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                    webBrowser.CoreWebView2.Settings.IsScriptEnabled = true;
                    webBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;
                    // Exposes this window to page script under the name "external". This relies on
                    // the class's ComVisible attribute.
                    webBrowser.CoreWebView2.AddHostObjectToScript("external", this);
                    webBrowser.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;

                    // Navigation starts only after the settings and handlers above are applied, so
                    // the home page loads with them in force.
                    NavigateHomeTab();
                });
            });

            BBLog.Info(MethodInfo.GetCurrentMethod(), "After init web browser");

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Before base recorder options update and enable recording");

            // The records list and the current settings go to the recorder before EnableRecording.
            UpdateRecordsList(true);
            OnSettingChanged();

            OnChromakeyBackgroundChanged();

            recorder.EnableRecording();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "After base recorder options update and enable recording");

            UpdateCrashInfo();

            // Only the low-memory background timer starts here. The two UI timers are only
            // configured.
            LowMemoryTimer.Elapsed += LowMemoryTimer_Elapsed;
            LowMemoryTimer.Start();

            LowMemoryUITimer.Interval = TimeSpan.FromMilliseconds(100);
            LowMemoryUITimer.Tick += LowMemoryUITimer_Tick;

            RecordingUITimer.Interval = TimeSpan.FromMilliseconds(100);
            RecordingUITimer.Tick += RecordingUITimer_Tick;

            bbAudio = new BBAudio();
            bbAudio.Notify += bbAudio_Notify;

            // Tray Icon
            trayIcon = new System.Windows.Forms.NotifyIcon();
            // The window Icon must be set, because its URI string is what locates the resource
            // stream.
            var iconInfo = Application.GetResourceStream(new Uri(Icon.ToString()));
            trayIcon.Icon = new System.Drawing.Icon(iconInfo.Stream);
            trayIcon.Text = Title;
            trayIcon.MouseClick += TrayIcon_MouseClick;
            trayIcon.Visible = true;

            // The editor's deferred setup runs last, after the tray icon is visible.
            videoEditor.LazyInit();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Opens links that ask for a new window through BBUtils.NavigateWeb. Setting Handled stops
        /// WebView2 from opening its own popup window.
        /// </summary>
        private void CoreWebView2_NewWindowRequested(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs e)
        {
            BBUtils.NavigateWeb(e.Uri);
            e.Handled = true;
        }
    }
}
