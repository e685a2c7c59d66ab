// Description : Feedback window

using System;
using System.Windows.Controls;
using System.Reflection;
using System.Windows;
using BBLogLibraryCore;
using BBCustomControls;

namespace IxdeRix
{
    /// <summary>
    /// Interaction logic for Feedback.xaml
    /// </summary>
    public partial class Feedback : Syncfusion.Windows.Shared.ChromelessWindow
    {
        /// <summary>
        /// Cached once as App so the handlers below can reach its shared settings and web client;
        /// the cast fails if the running application is not App.
        /// </summary>
        private App app;
        /// <summary>
        /// Set only by the Submit handler; the Closing handler reads it, so closing through Not now
        /// or the window frame sends nothing.
        /// </summary>
        private bool sendFeedbackOnClose;

        /// <summary>
        /// Initializes a new instance of <see cref="Feedback"/> window.
        /// </summary>
        public Feedback()
        {
            InitializeComponent();

            app = (App)Application.Current;
            AllowsTransparency = true;
            btnSubmit.Focus();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            try
            {
                // Runs the radio handler once, with no sender, so edtComment.Tag holds the prompt
                // for the initially checked option; any exception here is swallowed so template
                // application still completes.
                radio_Click(null, null);
            }
            catch
            {
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            sendFeedbackOnClose = true;
            Close();
        }

        private void btnNotNow_Click(object sender, RoutedEventArgs e)
        {
            // When "don't show again" is ticked, the preference is written before the window
            // closes; otherwise nothing is saved.
            if (cbDontShowAgain.IsChecked.Value)
                SetShowFeedback(false);

            Close();
        }

        private void SetShowFeedback(bool value)
        {
            // Updates the shared settings object and saves it at once, so the choice persists
            // beyond this window.
            app.commonSettings.ShowFeedback = value;
            app.commonSettings.Save(true);
        }

        private void radio_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in a fixed order and the first checked radio wins; if none is checked,
            // the generic prompt is used.
            if (rbHowToRecord.IsChecked.Value)
                edtComment.Tag = Properties.Resources.Was_something_confusing;
            else if (rbOverlay.IsChecked.Value)
                edtComment.Tag = Properties.Resources.What_was_the_game;
            else if (rbNotNow.IsChecked.Value)
                edtComment.Tag = Properties.Resources.Ok_maybe_next_time;
            else
                edtComment.Tag = Properties.Resources.Can_you_tell_us_about;
        }

        private void ChromelessWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            if (sendFeedbackOnClose)
            {
                // Other is the fallback when no radio is checked; the checks follow the same order
                // as radio_Click, so the kind sent matches the prompt shown.
                FBX_FeedbackKind kind = FBX_FeedbackKind.Other;
                if (rbHowToRecord.IsChecked.Value)
                    kind = FBX_FeedbackKind.RecordProblem;
                else if (rbOverlay.IsChecked.Value)
                    kind = FBX_FeedbackKind.OverlayProblem;
                else if (rbNotNow.IsChecked.Value)
                    kind = FBX_FeedbackKind.DontRecordNow;

                // The text is read here on the UI thread because the continuation below may run on
                // another thread.
                var comment = edtComment.Text;

                // show infinite progress dialog
                var dlg = BBProgressDialog.Create(new BBProgressDialogOptions
                {
                    Text = Properties.Resources.Sending_feedback,
                    Caption = Properties.Resources.Feedback,
                    InfiniteProgress = true,
                    BringToFront = false,
                    DisableCancel = true,
                });

                // Starts as true and is overwritten by the continuation before Close is
                // dispatched, so the dialog's Closing handler sees the real send result.
                bool result = true;
                // A successful send turns off future feedback prompts; a failure leaves them on
                // and shows an error dialog instead.
                dlg.Closing += (object d, System.ComponentModel.CancelEventArgs s) =>
                {
                    if (result)
                        SetShowFeedback(false);
                    else
                    {
                        BBDialog alert = BBDialog.Create(Properties.Resources.Failed_sending_feedback, Properties.Resources.Feedback, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
                        // The alert becomes the application's main window, replacing the progress
                        // dialog.
                        app.MainWindow = alert;
                        app.MainWindow.Show();
                    }
                };

                // The progress dialog is made the main window and shown before the send starts.
                app.MainWindow = dlg;
                app.MainWindow.Show();

                // let it rolling
                app.fbxWeb.SendFeedback(kind, comment).ContinueWith(task =>
                {
                    // Runs only after SendFeedback completes, and not necessarily on the UI
                    // thread.
                    result = task.Result;

                    // Close is queued on the dialog's own dispatcher because a WPF window may only
                    // be touched from its owning thread.
                    dlg.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        dlg.Close();
                    }));
                });
            }

            // Logged right away; the send is still running, and this window's close is never
            // cancelled.
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }
    }
}
