using BBGamesRecorderCore;
using BBLogLibraryCore;
using PrideVex;
using Syncfusion.Windows.Shared;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace IxdeRix
{
    /// <summary>
    /// The login window: opens the service's login page for a ticket in the browser and waits
    /// until the user has signed in there, then opens the main window with the new account. LOGIN
    /// starts again with a new ticket.
    /// </summary>
    public partial class ResolveTicketDialog : ChromelessWindow
    {
        private readonly FBXWeb fbxWeb;
        private FBXTicketResult ticket;
        private bool forceLogin;
        private bool closed;
        private readonly DispatcherTimer checkTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public ResolveTicketDialog(FBXWeb fbxWeb, FBXTicketResult ticket, bool forceLogin)
        {
            InitializeComponent();
            this.fbxWeb = fbxWeb;
            this.ticket = ticket;
            this.forceLogin = forceLogin;
            checkTimer.Tick += CheckTimer_Tick;
        }

        private void ChromelessWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartLogin();
        }

        private void ChromelessWindow_Closed(object sender, EventArgs e)
        {
            closed = true;
            checkTimer.Stop();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            ticket = fbxWeb.GetTicket();
            StartLogin();
        }

        /// <summary>
        /// Opens the login page for the ticket and starts asking the service about it; without a
        /// ticket the failure is shown.
        /// </summary>
        private void StartLogin()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, ticket result {0}", ticket.Result);
            checkTimer.Stop();
            if (ticket.Result != FBXWebResult.Success)
            {
                lblStatus.Text = ticket.Result == FBXWebResult.ConnectionProblem ? Properties.Resources.Failed_connecting_server : Properties.Resources.Failed_to_authenticate;
                return;
            }
            lblStatus.Text = BBUtils.NavigateWeb(fbxWeb.GetTicketLoginUrl(ticket.Ticket, forceLogin)) ? Properties.Resources.Opening_web_browser_waiting : Properties.Resources.Browser_didnt_open;
            checkTimer.Start();
        }

        private async void CheckTimer_Tick(object sender, EventArgs e)
        {
            checkTimer.Stop();
            CheckTicketResult res = await Task.Run(() => fbxWeb.CheckTicket(ticket.Ticket));
            if (closed)
                return;
            switch (res)
            {
                case CheckTicketResult.Processing:
                    checkTimer.Start();
                    break;
                case CheckTicketResult.Success:
                    OpenMainWindow();
                    break;
                case CheckTicketResult.ConnectionProblem:
                    lblStatus.Text = Properties.Resources.Failed_connecting_server;
                    break;
                default:
                    lblStatus.Text = Properties.Resources.Failed_to_authenticate;
                    break;
            }
        }

        /// <summary>
        /// Signs in with the new account. A blocked licence is refused as at start-up: the user may
        /// log in with another account or quit.
        /// </summary>
        private void OpenMainWindow()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (fbxWeb.Authenticate() != FBXWebResult.Success)
            {
                lblStatus.Text = Properties.Resources.Failed_to_authenticate;
                return;
            }
            if (fbxWeb.UserDetails != null && fbxWeb.UserDetails.LicenceState == BBLicenceStates.Blocked)
            {
                if (fbxWeb.ShowNoSlotDialog())
                {
                    forceLogin = true;
                    btnLogin_Click(null, null);
                }
                else
                {
                    Close();
                }
                return;
            }
            var mainWindow = new MainWindow();
            Application.Current.MainWindow = mainWindow;
            mainWindow.Show();
            Close();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
