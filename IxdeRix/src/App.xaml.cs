/*
 * Runs the desktop app's startup and shutdown. Startup takes a single-instance mutex, hooks
 * unhandled-exception logging, starts the log server and waits for it, and shows a splash screen.
 * It then verifies the installed files, loads the settings and signs in, falling back to a guest
 * account or a login dialog. Last, it offers any newer release and builds the main window, which
 * is shown when the splash closes. The public fields set here hold the settings and service
 * objects. OnExit records the exit, stops the log server and, if asked for, installs the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FBXPlayerCore;
using System.Reflection;
using System.Net;
using System.Diagnostics;
using System.Globalization;
using BBLogLibraryCore;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BBGamesRecorderCore;
using System.Threading;
using System.IO;
using System.Security.Principal;
using System.Security;
using PrideVex;
using BBStyle;
using BBCustomControls;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Serialization;
using static BBGamesRecorderCore.BBConst;
using IxdeRix.Properties;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Named mutex that marks the first running instance. OnStartup creates it, and OnExit
        /// disposes it in every case, including in a second instance.
        /// </summary>
        Mutex runningMutex = null;

        // PLEASE NOTE WHEN ADDING A FILE HERE! Once added, the file will be checked on
        // start up for any missing or corrupted files. This should only include property
        // files included in the release build, NOT created by the software.

        private static readonly string[] packageList = new string[]
        {
            "BradeVan.exe",
            "PelnoRo.dll",
            "FBXPlayerBase.dll",
            "FBXPlayerCore.dll",
            "SydaRia.exe",
            "BBGamesRecorderBase.dll",
            "BBGamesRecorderCore.dll",
            "BBAsio.dll",
            "BBAudioBase.dll",
            "BBAudioCore.dll",
            "BBLogLibraryCore.dll",
            "BBCustomControls.dll",
            "BBStyle.dll",
            "BBUtils.dll",
            "MFCamera.dll",
            "openh264stub.dll",
            "OverlayWithComposition.exe",
            "MSMFStandaloneEncoder.dll",
            "bbrtmp.dll",
            "softdecoder.dll",
            "Helper.exe",
            "BBAllHooks.dll",
            "BBAllHooksC.dll",
            "BBAllHooksS.dll",
            "FBXDllLoader.dll",
            "FBXPreReq.dll",
            "FBXFullscreenCapturer.exe",
            "FullscreenOverlay.exe",
            "ftllib.dll",
            "amflib.dll",
            "RNNoise.dll",
        };

        /// <summary>
        /// Third-party files are only checked for existence, not version. An entry may hold a
        /// subfolder, which Path.Combine resolves under the executable's folder.
        /// </summary>
        private static readonly string[] packageList3rdParty = new string[]
        {
            "Syncfusion.Shared.Wpf.dll",
            "Syncfusion.Tools.Wpf.dll",
            "XamlAnimatedGif.dll",
            "Newtonsoft.Json.dll",
            "Microsoft.Web.WebView2.Core.dll",
            "Microsoft.Web.WebView2.WinForms.dll",
            "Microsoft.Web.WebView2.Wpf.dll",
            "runtimes\\win-x86\\native\\WebView2Loader.dll"
        };

        /// <summary>
        /// Empty, so the Union with it adds nothing to the first check loop.
        /// </summary>
        private static readonly string[] packageListEx = new string[]
        {
            // Place extra filenames here for testing etc
        };

        /// <summary>
        /// Checked by the existence-only loop, the same way as the third-party list.
        /// </summary>
        private static readonly string[] packageList3rdPartyEx = new string[]
        {
            // Place extra filenames here for testing etc
            "libmfxaudiosw32.dll",
            "libmfxsw32.dll",
            "libcrypto-1_1.dll",
            "libssl-1_1.dll"
        };

        /// <summary>
        /// Returns true only when every listed file is present, and the app's own files also match
        /// the running version. needReinstall becomes true if any failed file has no "name.new"
        /// beside it. Example: if one own file is missing but its ".new" exists, the result is
        /// false and needReinstall stays false, so the caller reports an incomplete upgrade rather
        /// than a broken install.
        /// </summary>
        private bool CheckAllModules(out bool needReinstall)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            String currentVersion = BBUtils.GetApplicationVersion();
            // Files are looked up beside the executing assembly, not in the current working
            // directory.
            String rootFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            needReinstall = false; // See If at least one not found, report back from this function
            bool bresult = true; // See If everything intact

            // Union drops duplicates, so a name in both lists is checked only once.
            foreach (string filename in packageList.Union(packageListEx))
            {
                string fullPath = Path.Combine(rootFolder, filename);
                bool found = File.Exists(fullPath);
                if (found == true) // Likely and expected
                {
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(fullPath);
                    if (currentVersion != info.ProductVersion)
                    {
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Incorrect version");
                        found = false;
                    }
                }
                // One failure makes the result false, but the loop goes on so that every failed
                // file gets logged.
                bresult &= found;
                if (!found)
                {
                    // if the file exists, but '.new', don't require re-install
                    bool dotNew = File.Exists(fullPath + ".new");
                    // OR-accumulated: once any failed file lacks a ".new" copy, needReinstall
                    // stays true.
                    needReinstall |= !(dotNew == true);
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed check '{0}', '.new' exists = {1}", fullPath, dotNew);
                }
            }

            foreach (string filename in packageList3rdParty.Union(packageList3rdPartyEx))
            {
                string fullPath = Path.Combine(rootFolder, filename);
                bool found = File.Exists(fullPath);
                bresult &= found;
                if (!found)
                {
                    // if the file exists, but '.new', don't require re-install
                    bool dotNew = File.Exists(fullPath + ".new");
                    needReinstall |= !(dotNew == true);
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Failed check '{0}', '.new' exists = {1}", fullPath, dotNew);
                }
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", bresult);
            return bresult;
        }

        /// <summary>
        /// The order matters. The exception hooks come first so later failures get logged. The
        /// instance check comes before any state is created, and the file check comes before any
        /// settings are loaded. The window-building steps run last.
        /// </summary>
        protected override void OnStartup(StartupEventArgs se)
        {
            // Add the event handler for unhandled exceptions
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // dispather unhandled exceptions
            Application.Current.DispatcherUnhandledException += CurrentDomain_DispatcherUnhandledException;
            base.OnStartup(se);
            // Not initially owned, and WaitOne(0) tries once without waiting. It returns false
            // when another process already holds the mutex.
            runningMutex = new Mutex(false, BBConst.MainRunningMutexName);
            if (!runningMutex.WaitOne(0, false))
            {
                // Already running
                alreadyRunning = true;
                BBLog.Warning("Already running");
                // Restores the already-running window, found by its title, and brings it to the
                // front.
                PrideVex.BBUtils.win32ShowWindow(BBConst.AppNameLong);
                PrideVex.BBUtils.win32SetForegroundWindow(BBConst.AppNameLong);
                BBLog.Warning("Shutdown");
                Application.Current.Shutdown();
                BBLog.Warning("Done");
                return;
            }

            try
            {
                // OR-ing adds TLS 1.2 to the enabled protocols without removing any that are
                // already enabled.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                // initate crash statistic file
                crashStat = new CrashStat();
                // Records the Init state. OnExit later adds Exit and finishes the stat.
                crashStat.AddStat(BBGamesRecorderState.Init);

                // update version
                string versionNumber = BBUtils.GetApplicationVersion();

                Splash splash = new Splash();

                // set init state on splash screen
                splash.SetState(SplashState.Init);
                splash.SetVersion(versionNumber);

                splash.Show();

                BBLog.StartLogger("SydaRia.exe");

                // ждем запуска сервера логгирования 5 сек
                // иногда статус не успевает получить см. GetState перед запуском
                // нужна синхронизация SydaRia.exe <-> BradeVan.exe
                Mutex m = null;
                // 50 tries with 100 ms sleeps cap the wait at about 5 seconds. The loop ends as
                // soon as the log server's mutex exists, and startup goes on even if it never
                // appears.
                var i = 50;
                while (!Mutex.TryOpenExisting(BBConst.LogServerRunningMutexName, out m) && i > 0)
                {
                    i--;
                    System.Threading.Thread.Sleep(100);
                }
                // The opened handle is only a signal, so it is released at once.
                if (m != null)
                    m.Dispose();

                string fullExeDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

                // Naming the main thread
                BBLog.SetThreadName("main");

                BBLog.Info(MethodBase.GetCurrentMethod(), "FBX Game Recorder version {0}", versionNumber);
                // Stays null if InstalledUICulture throws, and is then logged as empty.
                CultureInfo locale = null;
                //try first
                try
                {
                    locale = System.Globalization.CultureInfo.InstalledUICulture;
                }
                catch(Exception e)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block on CultureInfo.InstalledUICulture");
                    BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                }
                // Three integer divisions by 1024 truncate the value. Example: 17,179,869,184
                // gives 16, and 9,663,676,416 gives 9.
                BBLog.Info(MethodBase.GetCurrentMethod(), "OS: {0} {1}, Locale: {2}, Total RAM: {3}Gb",
                        BBUtils.GetOSName(),
                        Environment.Is64BitOperatingSystem ? "x64" : "x86",
                        locale,
                        BBUtils.GetTotalPhysicalMemory() / 1024 / 1024 / 1024);

                BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBStyleHelper.Init()");
                // Runs before the integrity dialogs below are shown.
                BBStyleHelper.Init();

                bool needReinstall;
                // Runs before any settings are loaded, so a broken install shuts down without
                // touching them. A true needReinstall means at least one failed file had no ".new"; false
                // means every failed file was a pending upgrade.
                if (!CheckAllModules(out needReinstall))
                {
                    if (needReinstall)
                    {
                        BBDialog.Show(IxdeRix.Properties.Resources.Your_FBX_installation_is_incomplete, "FBX Game Recorder");
                    }
                    else
                    {
                        BBDialog.Show(IxdeRix.Properties.Resources.Your_FBX_upgrade_is_incomplete, "FBX Game Recorder");
                    }
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Integrity check failed");
                    // Shutdown does not end this method, so the return is needed to stop the
                    // settings from loading.
                    Application.Current.Shutdown();
                    return;
                }

                //settings config 
                BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBRecordSettings.Load()");
                settings = BBRecordSettings.Load();
                BBLog.Info(MethodBase.GetCurrentMethod(), "Before PrideVexSettings.Load()");
                commonSettings = PrideVexSettings.Load();
                BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBHiddenSettings.Load()");
                hiddenSettings = BBHiddenSettings.Load();
                BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBEditorSettings.Load()");
                editorSettings = BBEditorSettings.Load();
                BBLog.Info(MethodBase.GetCurrentMethod(), "Before BBSecureSettings.Load()");
                // Loaded last, keyed with the hardware id's string form.
                secureSettings = BBSecureSettings.Load(BBHardwareId.Value.ToString());

                BBLog.Info(MethodBase.GetCurrentMethod(), "Before new FBXWeb()");
                fbxWeb = new FBXWeb();

                // Log Monitors List
                BBLog.Info(MethodBase.GetCurrentMethod(), "Monitors list");
                foreach (System.Windows.Forms.Screen s in System.Windows.Forms.Screen.AllScreens)
                {
                    var n = ScreenInterrogatory.DeviceFriendlyName(s); ;
                    var scale = ScreenInterrogatory.GetScale(s);
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Device name: {0}, Friendly name: {1}, Bounds: {2}, Type: {3}, Working area: {4}, Extra scale: {5}, Primary: {6}",
                        s.DeviceName, n, s.Bounds, s.GetType(), s.WorkingArea, scale, s.Primary);

                }

                // checking custom brush
                try
                {
                    // An optional StyleBrush.xaml beside the executable is merged into the app
                    // resources. Because it is added after the existing merged dictionaries, its
                    // keys take precedence over the earlier ones. Any load error is swallowed so
                    // that a bad file does not stop startup.
                    if (File.Exists(Path.Combine(fullExeDir, "StyleBrush.xaml")))
                    {
                        var uri = new Uri("pack://siteoforigin:,,,/StyleBrush.xaml", UriKind.RelativeOrAbsolute);
                        var resourceDict = new ResourceDictionary() { Source = uri };
                        Application.Current.Resources.MergedDictionaries.Add(resourceDict);
                    }
                }
                catch { }

                splash.SetState(SplashState.Login);
                // True means the normal load path below runs. It becomes false when the login
                // dialog takes over or the no-slot dialog returns false.
                bool pInvoked = true;
                // && binds tighter than ||, so this is entered when authentication fails, or when
                // it succeeds but the user's licence is blocked.
                if (fbxWeb.Authenticate() != FBXWebResult.Success ||
                    fbxWeb.UserDetails != null && fbxWeb.UserDetails.LicenceState == BBLicenceStates.Blocked)
                {
                    var passInvoke = false;

                    // Blocked user: passInvoke stays false. A true result from the no-slot dialog
                    // leads on to the login dialog, and a false one skips both login and loading,
                    // so only the splash closes.
                    if (fbxWeb.UserDetails != null &&
                        fbxWeb.UserDetails.LicenceState == BBLicenceStates.Blocked)
                    {
                        pInvoked = fbxWeb.ShowNoSlotDialog();
                    }
                    else
                    {
                        // The guest account must be created and the re-authentication must
                        // succeed. Short-circuiting skips Authenticate if creation fails.
                        passInvoke = fbxWeb.CreateGuestAccount() == FBXWebResult.Success && fbxWeb.Authenticate() == FBXWebResult.Success;
                    }

                    if(!passInvoke && pInvoked)
                    {
                        // The login window is only shown once the splash closes. Since pInvoked
                        // turns false, closeSplash stays true and the final Close at the end fires
                        // this handler.
                        var dlg = fbxWeb.Login(false, true);
                        splash.Closing += delegate
                        {
                            BBLog.Info(MethodBase.GetCurrentMethod(), "Splash closing on login");

                            if (dlg != null)
                            {
                                BBLog.Info(MethodBase.GetCurrentMethod(), "Show main window");
                                MainWindow = dlg;
                                MainWindow.Show();
                            }
                        };

                        pInvoked = false;
                    }
                }

                var closeSplash = true;
                if (pInvoked)
                {
                    splash.SetState(SplashState.Load);

                    // update start
                    bool proceed = true;

                    // The update check runs only when the user details are known and the OS is
                    // Windows 10 or higher.
                    if (fbxWeb.UserDetails != null && BBUtils.IsWindows10OrHigher())
                    {
                        BBLog.Info(MethodBase.GetCurrentMethod(), "Before new FBXUpdate()");
                        string availableUpdateNumber;
                        string url;
                        // Takes the newer of the release and force-update versions, and ties go to
                        // force-update. Example: release 2.1.0 against force 2.0.5 picks the
                        // release. A malformed version string throws, and the outer catch then
                        // shuts the app down.
                        if (new Version(fbxWeb.UserDetails.ReleaseVersion) > new Version(fbxWeb.UserDetails.ForceupdateVersion))
                        {
                            availableUpdateNumber = fbxWeb.UserDetails.ReleaseVersion;
                            url = fbxWeb.UserDetails.ReleaseVersionUrl;
                        }
                        else
                        {
                            availableUpdateNumber = fbxWeb.UserDetails.ForceupdateVersion;
                            url = fbxWeb.UserDetails.ForceupdateVersionUrl;
                        }

                        // When the running version is already at least as new, nulls are passed to
                        // FBXUpdate.
                        if (new Version(versionNumber) >= new Version(availableUpdateNumber))
                        {
                            availableUpdateNumber = null;
                            url = null;
                        }
                    

                        fbxUpdate = new FBXUpdate(availableUpdateNumber, url);
                        if (fbxUpdate.IsAvailableUpdate)
                        {
                            proceed = false;

                            BBDialogOptions o;

                            // Example: running 2.0.0 with force-update 2.0.5 gives the Yes/No
                            // dialog offering install or close. Running 2.0.5 with release 2.1.0
                            // gives the OK/Cancel dialog offering install or later.
                            if (new Version(versionNumber) < new Version(fbxWeb.UserDetails.ForceupdateVersion))
                            {
                                o = new BBDialogOptions()
                                {
                                    Text = IxdeRix.Properties.Resources.New_FBX_version_is_available_forceupdate_text,
                                    Caption = IxdeRix.Properties.Resources.New_FBX_version_is_available,
                                    Buttons = BBMessageBoxButtons.YesNo,
                                    ButtonNames = new string[2] { IxdeRix.Properties.Resources.INSTALL_NOW_U, IxdeRix.Properties.Resources.CLOSE_FBX_U }
                                };
                            }
                            else
                            {
                                o = new BBDialogOptions()
                                {
                                    Text = IxdeRix.Properties.Resources.New_FBX_version_is_available_text,
                                    Caption = IxdeRix.Properties.Resources.New_FBX_version_is_available,
                                    Buttons = BBMessageBoxButtons.OkCancel,
                                    ButtonNames = new string[2] { IxdeRix.Properties.Resources.INSTALL_NOW_U, IxdeRix.Properties.Resources.ANOTHER_TIME_U }
                                };
                            }

                            var dlg = BBDialog.Create(o);
                            // The handlers capture the variable splash, not its value. The new
                            // splash assigned here is the one that the Closed handler and the
                            // final closeSplash check see.
                            dlg.Closing += delegate
                            {
                                if (dlg.ModalResult == BBDialogResult.OK)
                                {
                                    splash = new Splash();
                                    splash.SetState(SplashState.HomeLoad);
                                    splash.Show();

                                }
                            };
                            // Closed fires during ShowDialog, before the code after it runs. So
                            // closeSplash = false here keeps the new splash open until the main
                            // window raises HomeLoaded.
                            dlg.Closed += delegate
                            {
                                if (dlg.ModalResult == BBDialogResult.OK)
                                {
                                    var mainWindow = new MainWindow();
                                    mainWindow.HomeLoaded += delegate
                                    {
                                        splash.Close();
                                    };

                                    // users can cancel launching afterupdated by clicking close button on splash window
                                    splash.Closing += delegate
                                    {
                                        BBLog.Info(MethodBase.GetCurrentMethod(), "Splash closing on cancel update install, show main window");
                                        MainWindow = mainWindow;
                                        MainWindow.Show();
                                    };

                                    closeSplash = false;
                                }
                            };


                            // No Closing handler is attached to the first splash on this path, so
                            // closing it shows no window.
                            splash.Close();

                            dlg.ShowDialog();

                            // Yes or Install only marks the update for OnExit. Neither builds a
                            // main window here.
                            if (dlg.ModalResult == BBDialogResult.Yes || dlg.ModalResult == BBDialogResult.Install)
                            {
                                InstallUpdate = true;
                            }
                        }
                    }

                    if (proceed)
                    {
                        // Normal path: the main window is built while the splash shows HomeLoad,
                        // and it is shown from the splash's Closing handler.
                        var mainWindow = new MainWindow();
                        splash.SetState(SplashState.HomeLoad);

                        // add timer to prevent app hanging on the splash screen
                        var timer = new System.Timers.Timer
                        {
                            Interval = 5000
                        };

                        // Whichever comes first, HomeLoaded or the timer, closes the splash, and
                        // that shows the main window.
                        mainWindow.HomeLoaded += delegate
                        {
                            BBLog.Info(MethodBase.GetCurrentMethod(), "HomeLoaded event, close splash");
                            splash.Close();
                            timer.Stop();
                        };
                        splash.Closing += delegate
                        {
                            BBLog.Info(MethodBase.GetCurrentMethod(), "Splash closing, show main window");
                            MainWindow = mainWindow;
                            MainWindow.Show();
                        };

                        // System.Timers.Timer raises Elapsed on a pool thread, so the window is
                        // closed through Dispatcher.BeginInvoke on the UI thread. The 5000 ms
                        // interval lets the main window appear even if HomeLoaded never fires.
                        timer.Elapsed += (s, e) =>
                        {
                            BBLog.Info(MethodBase.GetCurrentMethod(), "10 second timer elapsed");
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                BBLog.Info(MethodBase.GetCurrentMethod(), "Close splash on timer");
                                splash.Close();
                                timer.Stop();
                            }));
                        };
                        timer.Start();

                        // don't close splash if Home view will load
                        closeSplash = false;
                    }

                }

                //splash hide
                if (closeSplash)
                    splash.Close();
            }
            catch (Exception ex)
            {
                // Any startup failure is logged with its inner exception and reported through
                // BBLog.Notify, and the app then shuts down.
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exception occured: {0}", ex.Message);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exception stack: {0}", ex.StackTrace.ToString());
                if (ex.InnerException != null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exception original: {0}", ex.InnerException.Message);
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exception original stack: {0}", ex.InnerException.StackTrace.ToString());
                }
                BBLog.Notify(BBLogNotify.Exception);
                Current.Shutdown();
            }
        }

        //unhandled exception
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs. The handler assumes ExceptionObject is an Exception, and the cast throws
            // otherwise.
            BBLog.Error(MethodBase.GetCurrentMethod(), "UnhandledExceptionEvent: {0}", e.ToString());
            BBLog.Error(MethodBase.GetCurrentMethod(), "UnhandledException: {0}", ((Exception)e.ExceptionObject).Message);
            BBLog.Error(MethodBase.GetCurrentMethod(), "UnhandledException stack: {0}", ((Exception)e.ExceptionObject).StackTrace);
            Exception exception = ((Exception)e.ExceptionObject).InnerException;
            if (exception != null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "UnhandledException original: {0}", exception.Message);
                BBLog.Error(MethodBase.GetCurrentMethod(), "UnhandledException original stack: {0}", exception.StackTrace);
            }
        }

        //dispather unhandled exception
        void CurrentDomain_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left false, so WPF's default handling of the exception goes on after it
            // is logged.
            BBLog.Error(MethodBase.GetCurrentMethod(), "DispatcherExceptionEvent: {0}", e.ToString());
            BBLog.Error(MethodBase.GetCurrentMethod(), "DispatcherException: {0}", e.Exception.Message);
            BBLog.Error(MethodBase.GetCurrentMethod(), "DispatcherException stack: {0}", e.Exception.StackTrace);
            Exception exception = e.Exception.InnerException;
            if (exception != null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "DispatcherException original: {0}", exception.Message);
                BBLog.Error(MethodBase.GetCurrentMethod(), "DispatcherException original stack: {0}", exception.StackTrace);
            }
        }

        /// <summary>
        /// On logoff or shutdown, the main window is closed silently and e.Cancel is set, which
        /// asks for the session ending to be cancelled. Nothing is done when the main window is
        /// another type, such as the login dialog.
        /// </summary>
        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            base.OnSessionEnding(e);
            if (MainWindow != null && MainWindow is MainWindow)
            {
                (MainWindow as MainWindow).closeMode = FBXCloseMode.Silent;
                MainWindow.Close();
                e.Cancel = true;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Stats are written before and after the log server stops, and any update install comes
        /// last. A second instance skips all of this, but every instance disposes the mutex.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (!alreadyRunning)
            {
                // Null-conditional because startup may have ended before these objects were
                // created.
                crashStat?.AddStat(BBGamesRecorderState.Exit);
                fbxUpdate?.StopDownloadUpdate();
                BBLog.StopServerAndWaitForExit();
                crashStat?.FinishStat();
                if (InstallUpdate)
                {
                    fbxUpdate?.InstallUpdate();
                }
            }
            runningMutex.Dispose();

            base.OnExit(e);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// These are assigned in OnStartup and stay null if startup ended early, through another
        /// instance, a failed file check or an exception.
        /// </summary>
        public BBRecordSettings settings;
        public PrideVexSettings commonSettings;
        public BBHiddenSettings hiddenSettings;
        public BBEditorSettings editorSettings;
        public BBSecureSettings secureSettings;
        public FBXWeb fbxWeb;

        public CrashStat crashStat;
        public FBXUpdate fbxUpdate;
        /// <summary>
        /// Set when the update dialog returns Yes or Install, and read in OnExit.
        /// </summary>
        private bool InstallUpdate = false;
        private bool alreadyRunning = false;
    }
}
