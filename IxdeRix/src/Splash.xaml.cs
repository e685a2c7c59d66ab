// Description : Splash window

using System;
using System.ComponentModel;
using System.Windows;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        private App app;
        /// <summary>
        /// Starts as true, so every close request is cancelled until Close() on this class is
        /// called.
        /// </summary>
        private bool skipClose = true;

        /// <summary>
        /// Initializes a new instance of <see cref="Splash"/>.
        /// </summary>
        public Splash()
        {
            InitializeComponent();

            app = (App)Application.Current;
        }

        /// <summary>
        /// Close the splash window.
        /// </summary>
        public new void Close()
        {
            skipClose = false;
            base.Close();
        }

        /// <summary>
        /// Sets the currenct state of the splash.
        /// </summary>
        public void SetState(SplashState state)
        {
            // An unrecognised state leaves the previous text in place but still flushes the render
            // below.
            switch (state)
            {
                case SplashState.Init: lblStatus.Text = Properties.Resources.Powering_up_reactors_d; break;
                case SplashState.Login: lblStatus.Text = Properties.Resources.Opening_comms_channels_d; break;
                case SplashState.Load: lblStatus.Text = Properties.Resources.Kickstarting_hyperdrive_d; break;
                case SplashState.HomeLoad: lblStatus.Text = Properties.Resources.Jumping_to_lightspeed_d; break;
            }

            // force send message
            lblStatus.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(delegate { }));
        }

        /// <summary>
        /// Sets FBX version number to display on the splash.
        /// </summary>
        /// <param name="version">Version number without "v" prefix.</param>
        public void SetVersion(string version)
        {
            // The caller passes the bare number, for example "1.2" is shown as "v1.2".
            lblVersion.Text = "v" + version;
            lblVersion.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(delegate { }));
        }

        /// <summary>
        /// Cancels every close request, including one from the user, that does not come through
        /// Close().
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (skipClose)
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
