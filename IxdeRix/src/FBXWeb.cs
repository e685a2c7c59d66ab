using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using Newtonsoft.Json;
using PrideVex;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IxdeRix
{
    /// <summary>
    /// Client of the web service (BBConst.WebServiceUrl): the signed-in account and its details,
    /// guest accounts, the browser login by ticket, auth-provider tokens, feedback and the usage,
    /// movie and edit statistics, which a background thread sends.
    /// </summary>
    public class FBXWeb : RESTClient
    {
        private const int StatInterval = 5 * 60 * 1000;
        private const string UsageStatsFileName = "UsageStats.xml";

        private string userId;
        private string token;

        private readonly object statLock = new object();
        private FBX_UsageStatsStored usageStats;
        private readonly List<FBX_MovieStat> movieStats = new List<FBX_MovieStat>();
        private readonly List<FBX_EditStat> editStats = new List<FBX_EditStat>();
        private readonly List<FBX_UpdateMovieStatBase> movieStatUpdates = new List<FBX_UpdateMovieStatBase>();
        private Thread statThread;
        private readonly AutoResetEvent statEvent = new AutoResetEvent(false);
        private volatile bool statThreadStop;

        /// <summary>
        /// Site of the web service; its pages (token login, forum login) are opened from here.
        /// </summary>
        public string ServerUrl { get; private set; }

        /// <summary>
        /// Details of the signed-in account; null until the service has answered.
        /// </summary>
        public BBUserDetails UserDetails { get; private set; }

        /// <summary>
        /// Uses the account stored in the application's common settings.
        /// </summary>
        public FBXWeb() : this(BBConst.WebServiceUrl, CommonSettings.FBXUserId, CommonSettings.FBXToken)
        {
        }

        public FBXWeb(string webServiceUrl, string userId, string token)
        {
            httpClient.BaseAddress = new Uri(webServiceUrl);
            ServerUrl = httpClient.BaseAddress.GetLeftPart(UriPartial.Authority);
            this.userId = userId;
            this.token = token;
        }

        private static PrideVexSettings CommonSettings
        {
            get { return ((App)Application.Current).commonSettings; }
        }

        private string AccountArgs
        {
            get { return "id=" + Uri.EscapeDataString(userId ?? "") + "&at=" + Uri.EscapeDataString(token ?? ""); }
        }

        /// <summary>
        /// Runs one request: Success with its answer, Failed when the service refused it (or the
        /// answer is unreadable), ConnectionProblem when the service could not be reached.
        /// </summary>
        private FBXWebResult Call<T>(Func<T> request, out T result)
        {
            result = default(T);
            try
            {
                result = request();
                return result != null ? FBXWebResult.Success : FBXWebResult.Failed;
            }
            catch (AggregateException ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Connection problem: {0}", ex.InnerException?.Message);
                return FBXWebResult.ConnectionProblem;
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed: {0}", ex.Message);
                return FBXWebResult.Failed;
            }
        }

        /// <summary>
        /// Signs in with the stored account and fetches its details. Without a stored account
        /// nothing is asked and the result is Failed.
        /// </summary>
        public FBXWebResult Authenticate()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            FBXWebResult ret = FBXWebResult.Failed;
            if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(token))
            {
                ret = Call(() => Get<GetUserDetailsByTokenResult>("userdetails", AccountArgs), out GetUserDetailsByTokenResult res);
                if (ret == FBXWebResult.Success)
                {
                    UserDetails = res.UserDetails;
                    ret = res.Result;
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", ret);
            return ret;
        }

        public void UpdateUserDetails()
        {
            Authenticate();
        }

        /// <summary>
        /// Asks the service for a guest account for this machine and stores it as the account.
        /// </summary>
        public FBXWebResult CreateGuestAccount()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            FBXWebResult ret = Call(() => Post<FBX_CreateGuestAccountResult>("guestaccount", new { HardwareId = BBHardwareId.Value, Version = BBUtils.GetApplicationVersion() }), out FBX_CreateGuestAccountResult res);
            if (ret == FBXWebResult.Success && !res.Success)
                ret = FBXWebResult.Failed;
            if (ret == FBXWebResult.Success)
                SetAccount(res.UserId, res.TokenId);
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", ret);
            return ret;
        }

        /// <summary>
        /// Keeps the account for the next requests and in the common settings, where the web pages
        /// opened by the main window read it.
        /// </summary>
        private void SetAccount(string userId, string token)
        {
            this.userId = userId;
            this.token = token;
            PrideVexSettings settings = CommonSettings;
            settings.FBXUserId = userId;
            settings.FBXToken = token;
            settings.Save(true);
        }

        /// <summary>
        /// The account's licence is used on too many machines. True when the user chooses to sign
        /// in with another account, false to quit.
        /// </summary>
        public bool ShowNoSlotDialog()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            BBDialogResult res = BBDialog.Show(new BBDialogOptions
            {
                Text = Properties.Resources.Youve_used_the_Pro_account,
                Caption = BBConst.AppNameLong,
                Buttons = BBMessageBoxButtons.OKCancel,
                Icon = BBMessageBoxIcon.Warning,
                ButtonNames = new string[] { Properties.Resources.CHANGE_ACCOUNT_U, Properties.Resources.EXIT_FBX_U }
            });
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", res);
            return res == BBDialogResult.OK;
        }

        /// <summary>
        /// Returns the login window, which signs in through the browser with a ticket from the
        /// service. forceLogin asks the login page for an account even when the browser is signed
        /// in. When no ticket can be had, startup still gets the window (which shows the failure),
        /// any other caller gets a message and null.
        /// </summary>
        public ResolveTicketDialog Login(bool forceLogin = false, bool startup = false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, forceLogin {0}, startup {1}", forceLogin, startup);
            FBXTicketResult ticket = GetTicket();
            if (ticket.Result != FBXWebResult.Success && !startup)
            {
                BBDialog.Show(ticket.Result == FBXWebResult.ConnectionProblem ? Properties.Resources.Failed_connecting_server : Properties.Resources.Failed_to_authenticate,
                    Properties.Resources.FBX_Login, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, no ticket");
                return null;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
            return new ResolveTicketDialog(this, ticket, forceLogin);
        }

        public FBXTicketResult GetTicket()
        {
            FBXWebResult ret = Call(() => Get<FBXTicketResult>("ticket"), out FBXTicketResult res);
            return ret == FBXWebResult.Success ? res : new FBXTicketResult { Result = ret };
        }

        /// <summary>
        /// Page where the user signs in for the ticket.
        /// </summary>
        public string GetTicketLoginUrl(string ticket, bool forceLogin)
        {
            return ServerUrl + "/ticketlogin?ticket=" + Uri.EscapeDataString(ticket) + (forceLogin ? "&force=1" : "");
        }

        /// <summary>
        /// Processing until the user has signed in on the login page; on Success the ticket's
        /// account becomes the stored account.
        /// </summary>
        public CheckTicketResult CheckTicket(string ticket)
        {
            FBXWebResult ret = Call(() => Get<FBX_TicketLoginResult>("ticket/check", "ticket=" + Uri.EscapeDataString(ticket)), out FBX_TicketLoginResult res);
            if (ret == FBXWebResult.ConnectionProblem)
                return CheckTicketResult.ConnectionProblem;
            if (ret != FBXWebResult.Success)
                return CheckTicketResult.Failed;
            if (!res.Success)
                return CheckTicketResult.Processing;
            SetAccount(res.UserId, res.TokenId);
            return CheckTicketResult.Success;
        }

        public GetAuthProviderTokenResult GetAuthProviderToken(string provider, string scope)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} {1}", provider, scope);
            FBXWebResult ret = Call(() => Get<FBX_AuthTokenResult>("authprovider/token", AccountArgs + "&provider=" + Uri.EscapeDataString(provider) + "&scope=" + Uri.EscapeDataString(scope)), out FBX_AuthTokenResult res);
            if (ret == FBXWebResult.Success && !res.Result)
                ret = FBXWebResult.Failed;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", ret);
            return new GetAuthProviderTokenResult { Result = ret, AuthToken = res };
        }

        /// <summary>
        /// Opens the service's permission page for the provider in the browser and waits, behind a
        /// progress dialog the user can cancel, until the service holds a token for it.
        /// </summary>
        public bool RequestAuthProviderPermissions(string provider, string scope, bool forceAccountChange)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} {1} {2}", provider, scope, forceAccountChange);
            BBUtils.NavigateWeb(ServerUrl + "/authprovider?" + AccountArgs + "&provider=" + Uri.EscapeDataString(provider) + "&scope=" + Uri.EscapeDataString(scope) + (forceAccountChange ? "&force=1" : ""));
            BBProgressDialog dlg = BBProgressDialog.Create(new BBProgressDialogOptions
            {
                Caption = provider,
                Text = string.Format(Properties.Resources.Getting_permission_from_d, provider),
                InfiniteProgress = true
            });
            bool ret = dlg.ShowWithAsyncTask(() =>
            {
                while (!dlg.CancelToken.IsCancellationRequested)
                {
                    if (GetAuthProviderToken(provider, scope).Result == FBXWebResult.Success)
                        return true;
                    dlg.CancelToken.Token.WaitHandle.WaitOne(2000);
                }
                return false;
            });
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", ret);
            return ret;
        }

        public Task<bool> SendFeedback(FBX_FeedbackKind kind, string comment)
        {
            var feedback = new FBX_Feedback { UserId = userId, Token = token, Kind = kind, Message = comment, Version = BBUtils.GetApplicationVersion() };
            return Task.Run(() => PostStat("feedback", feedback));
        }

        public void AddUsageStat(UsageStatAction action, string param = "", long count = 1)
        {
            lock (statLock)
            {
                UsageStats.Stats.Add(new FBX_UsageStat { Action = string.IsNullOrEmpty(param) ? action.ToString() : action + ":" + param, Count = count });
            }
        }

        /// <summary>
        /// stat is the recorder's movie stat, JSON of FBX_MovieStat.
        /// </summary>
        public void AddMovieStat(string stat)
        {
            FBX_MovieStat movieStat = JsonConvert.DeserializeObject<FBX_MovieStat>(stat);
            lock (statLock)
            {
                movieStats.Add(movieStat);
            }
        }

        public void UpdateMovieStat(FBX_UpdateMovieStatBase stat)
        {
            lock (statLock)
            {
                movieStatUpdates.Add(stat);
            }
        }

        public void AddEditStat(FBX_EditStat stat)
        {
            lock (statLock)
            {
                editStats.Add(stat);
            }
        }

        /// <summary>
        /// Usage statistics not yet sent, kept in a file between sessions.
        /// </summary>
        private FBX_UsageStatsStored UsageStats
        {
            get
            {
                lock (statLock)
                {
                    if (usageStats == null)
                    {
                        usageStats = (FBX_UsageStatsStored)BBSettings.Load(UsageStatsFileName, typeof(FBX_UsageStatsStored));
                        if (usageStats.Stats == null)
                            usageStats.Stats = new List<FBX_UsageStat>();
                        // Statistics left from an older version are sent under that version.
                        if (usageStats.Stats.Count == 0)
                            usageStats.Version = BBUtils.GetApplicationVersion();
                    }
                    return usageStats;
                }
            }
        }

        /// <summary>
        /// Starts the thread that sends the crash statistics once and then the collected
        /// statistics every few minutes, or at once on ForceProcessStat.
        /// </summary>
        public void StartStatThread()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (statThread == null)
            {
                statThreadStop = false;
                statThread = new Thread(StatThreadProc) { IsBackground = true };
                statThread.Start();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Stops the thread; usage statistics not yet sent are kept for the next session.
        /// </summary>
        public void StopStatThread()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (statThread != null)
            {
                statThreadStop = true;
                statEvent.Set();
                statThread.Join();
                statThread = null;
            }
            lock (statLock)
            {
                BBSettings.Save(UsageStatsFileName, UsageStats);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void ForceProcessStat()
        {
            statEvent.Set();
        }

        private void StatThreadProc()
        {
            BBLog.SetThreadName("stat");
            CrashStat crashStat = ((App)Application.Current).crashStat;
            List<BBCrashItem> crashes = crashStat.GetStat();
            if (userId != null && PostStat("commonstat", new FBX_CommonStat
            {
                UserId = userId,
                Token = token,
                HardwareId = BBHardwareId.Value,
                OS = BBUtils.GetOSName(),
                Version = BBUtils.GetApplicationVersion(),
                MonitorsCount = System.Windows.Forms.Screen.AllScreens.Length,
                CrashInfo = JsonConvert.SerializeObject(crashes)
            }))
            {
                crashStat.ClearStat(crashes);
            }

            while (!statThreadStop)
            {
                if (userId != null)
                {
                    SendPending(UsageStats.Stats, "usagestats", items => new FBX_UsageStats { UserId = userId, Token = token, Version = UsageStats.Version, Stats = items });
                    SendPending(movieStats, "moviestats", items => new FBX_UserMovieStats { UserId = userId, Token = token, Stats = items });
                    SendPending(editStats, "editstats", items => new FBX_EditStats { UserId = userId, Token = token, Stats = items });
                    SendPending(movieStatUpdates, "moviestats/update", items => items);
                }
                statEvent.WaitOne(StatInterval);
            }
        }

        /// <summary>
        /// Sends what the list holds now and, once the service has taken it, removes it; items
        /// added meanwhile stay for the next round.
        /// </summary>
        private void SendPending<T>(List<T> pending, string endpoint, Func<T[], object> body)
        {
            T[] items;
            lock (statLock)
            {
                items = pending.ToArray();
            }
            if (items.Length > 0 && PostStat(endpoint, body(items)))
            {
                lock (statLock)
                {
                    pending.RemoveRange(0, items.Length);
                }
            }
        }

        private bool PostStat(string endpoint, object body)
        {
            try
            {
                using (HttpResponseMessage response = Post(endpoint, body, AccountArgs))
                {
                    if (!response.IsSuccessStatusCode)
                        BBLog.Error(MethodBase.GetCurrentMethod(), "{0} returned {1}", endpoint, response.StatusCode);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "{0} failed: {1}", endpoint, ex.Message);
                return false;
            }
        }
    }
}
