/*
 * Shows a progress window configured by BBProgressDialogOptions. Create copies the options onto a
 * new dialog, Show or ShowDialog resolves the owner, and OnApplyTemplate wires the template's
 * labels, bar, loader image and cancel button. Progress values set before the template exists are
 * held in fields and applied at that point. A close the class did not start goes through CanClose,
 * which signals the CancellationTokenSource and allows the close only when HandleCancel is set.
 * ShowWithAsyncTask runs work on the thread pool while the dialog is modal, then closes it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PrideVex;
using Syncfusion.Windows.Shared;
using BBCustomControls.Properties;

using System.Windows.Automation.Peers;

using System.Resources;
using System.Threading;

namespace BBCustomControls
{
    /// <summary>
    /// Caption, BringToFront, Topmost, Minimum and Maximum are copied in Create and Owner is read
    /// on showing. The text and visibility fields are read in OnApplyTemplate, while DisableCancel
    /// and HandleCancel are read again at each close attempt.
    /// </summary>
    public class BBProgressDialogOptions
    {
        public Window Owner;
        public bool BringToFront = true;
        public double Minimum = 0;
        public double Maximum = 100;
        public bool Topmost = false;

        public string Text = "";
        public string TextRight = "";
        public bool TextUnderProgress = false;

        public bool InfiniteProgress = false;

        public bool HideCancel = false;
        public bool DisableCancel = false;
        public bool HandleCancel = true;

        public string Caption = "";

        /// <summary>
        /// Used only when WindowStartupLocation is Manual. The dialog is then centred horizontally
        /// on AlignCenterX with its bottom edge at AlignBottomY.
        /// </summary>
        public double AlignCenterX = 0;
        public double AlignBottomY = 0;

        public bool ShowLoader = false;
    }

    public class BBProgressDialog : ChromelessWindow
    {
        /// <summary>
        /// Null after the public constructor. OnApplyTemplate, CanClose and the text setters
        /// dereference it, so Options must be assigned before the dialog is shown, as Create does.
        /// </summary>
        internal BBProgressDialogOptions Options { get; set; }

        ProgressBar pbProgress;

        double _Min = 0;
        double _Max = 100;
        double _Progress = 0;

        CancellationTokenSource _cancelToken;

        public CancellationTokenSource CancelToken
        {
            get { return _cancelToken; }

        }

        /// <summary>
        /// These setters store the value in a field and push it to the bar only once pbProgress
        /// exists, and OnApplyTemplate copies the fields over. From then on they touch a UI
        /// element, so they need the dispatcher thread.
        /// </summary>
        public double Minimum
        {
            set
            {
                _Min = value;
                if (pbProgress != null)
                    pbProgress.Minimum = value;
            }

            get { return _Min; }
        }

        public double Maximum
        {
            set
            {
                _Max = value;
                if (pbProgress != null)
                    pbProgress.Maximum = value;
            }

            get { return _Max; }
        }

        public double Progress
        {
            set
            {
                _Progress = value;
                if (pbProgress != null)
                    pbProgress.Value = value;
            }

            get { return _Progress; }

        }


        TextBlock lblCaptionTop;
        TextBlock lblCaptionTopRight;
        TextBlock lblCaptionBottom;
        TextBlock lblCaptionBottomRight;

        public BBProgressDialog()
        {
            _cancelToken = new CancellationTokenSource();

            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            SizeChanged += BBProgressDialog_SizeChanged;

        }

        ~BBProgressDialog()
        {
            _cancelToken.Dispose();
        }

        /// <summary>
        /// Set by Close and the cancel button so that OnClosing lets the window go without asking
        /// CanClose.
        /// </summary>
        bool DoClose = false;
        
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // A close not started through this class's Close, such as a system close command, asks
            // CanClose and is cancelled when CanClose refuses.
            if (!DoClose)
            {
                if (!CanClose())
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Hides Window.Close rather than overriding it. A call through a Window-typed reference
        /// therefore leaves DoClose false and goes through the CanClose check.
        /// </summary>
        public void Close()
        {
            DoClose = true;
            base.Close();
        }

        /// <summary>
        /// True once the window has closed; read by workers that close the dialog when they end.
        /// </summary>
        public bool IsClosed { get; private set; }

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// Fills the bar and closes the dialog; may be called from any thread.
        /// </summary>
        public void CompleteAndClose()
        {
            // Posted to the dialog's dispatcher, so a worker thread can call it. The bar is filled
            // first so it shows as complete while the window closes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Progress = Maximum;
                Close();
            }));
        }

        /// <summary>
        /// Whenever cancelling is enabled, the token is cancelled even if the close is then
        /// refused. With HandleCancel false, as ShowWithAsyncTask sets it, a cancel click only
        /// signals the worker, and the window stays until the worker's end closes it.
        /// </summary>
        private bool CanClose()
        {
            if (Options.DisableCancel == false)
            {
                CancelToken.Cancel();
                return Options.HandleCancel;
            }

            return false;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (CanClose())
            {
                this.DoClose = true;
                Close();
            }

        }

        public override void OnApplyTemplate()
        {

            // BringToFront alone keeps the window topmost only until this point; Topmost is
            // cleared here unless Options.Topmost is set.
            if (Options.Topmost == false)
                Topmost = false;

            lblCaptionTop = this.Template.FindName("lblCaptionTop", this) as TextBlock;
            lblCaptionTopRight = this.Template.FindName("lblCaptionTopRight", this) as TextBlock;
            lblCaptionBottom = this.Template.FindName("lblCaptionBottom", this) as TextBlock;
            lblCaptionBottomRight = this.Template.FindName("lblCaptionBottomRight", this) as TextBlock;

            // Text goes either above or below the bar. The unused pair is Hidden, which keeps its
            // layout space, and each used label is Collapsed when its text is empty. For example,
            // Text "Copying" with empty TextRight shows only the top-left label.
            if (Options.TextUnderProgress)
            {
                if (lblCaptionTop != null)

                    lblCaptionTop.Visibility = System.Windows.Visibility.Hidden;

                if (lblCaptionTopRight != null)
                    lblCaptionTopRight.Visibility = System.Windows.Visibility.Hidden;

                if (lblCaptionBottom != null)
                {
                    lblCaptionBottom.Visibility = String.IsNullOrEmpty(Options.Text) ? Visibility.Collapsed : Visibility.Visible;
                    lblCaptionBottom.Text = Options.Text;
                }

                if (lblCaptionBottomRight != null)
                {
                    lblCaptionBottomRight.Visibility = String.IsNullOrEmpty(Options.TextRight) ? Visibility.Collapsed : Visibility.Visible;
                    lblCaptionBottomRight.Text = Options.TextRight;
                }
            }
            else
            {
                if (lblCaptionBottom != null)
                    lblCaptionBottom.Visibility = System.Windows.Visibility.Hidden;
                if (lblCaptionBottomRight != null)
                    lblCaptionBottomRight.Visibility = System.Windows.Visibility.Hidden;

                if (lblCaptionTop != null)
                {
                    lblCaptionTop.Visibility = String.IsNullOrEmpty(Options.Text) ? Visibility.Collapsed : Visibility.Visible;
                    lblCaptionTop.Text = Options.Text;
                }

                if (lblCaptionTopRight != null)
                {
                    lblCaptionTopRight.Visibility = String.IsNullOrEmpty(Options.TextRight) ? Visibility.Collapsed : Visibility.Visible;
                    lblCaptionTopRight.Text = Options.TextRight;
                }
            }

            // pbProgress, loader and btnCancel are dereferenced without a null check, so the
            // template must contain all three under these names; the caption labels are optional.
            pbProgress = this.Template.FindName("pbProgress", this) as ProgressBar;

            pbProgress.Minimum = _Min;
            pbProgress.Maximum = _Max;
            pbProgress.IsIndeterminate = Options.InfiniteProgress;
            pbProgress.Value = _Progress;

            pbProgress.Visibility = Options.ShowLoader ? Visibility.Collapsed : Visibility.Visible;

            var loader = this.Template.FindName("loader", this) as Image;
            loader.Visibility = Options.ShowLoader ? Visibility.Visible : Visibility.Collapsed;


            var btnCancel = this.Template.FindName("btnCancel", this) as Button;

            // A template that leaves the button empty gets the CANCEL string from the project
            // resources.
            if (btnCancel.Content == null)
                btnCancel.Content = BBCustomControls.Properties.Resources.CANCEL;

            btnCancel.Visibility = Options.HideCancel ? Visibility.Collapsed : Visibility.Visible;
            btnCancel.IsEnabled = !Options.DisableCancel;
            // IsCancel lets the Escape key activate this button, which then runs the same CanClose
            // path as a click.
            btnCancel.IsCancel = true;
            btnCancel.Click += new RoutedEventHandler(OnCancelClick);





            base.OnApplyTemplate();

        }

        void BBProgressDialog_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs on every size change, because SizeToContent lets the size follow the content.
            // With AlignCenterX 500 and width 300, Left is 350. With AlignBottomY 400 and height
            // 120, Top is 280. An AlignCenterX of 100 would give -50, which is clamped to 0.
            if (WindowStartupLocation == WindowStartupLocation.Manual)
            {
                Left = Math.Max(0, Options.AlignCenterX - ActualWidth / 2);
                Top = Math.Max(0, Options.AlignBottomY - ActualHeight);
            }
        }

        public void SetText(string text)
        {
            // Invoke is synchronous, so the caller waits until the label has been updated on the
            // UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => SetText(text)));
                return;
            }

            if (Options.TextUnderProgress)
            {
                if (lblCaptionBottom != null)
                    lblCaptionBottom.Text = text;
            }
            else
            {
                if (lblCaptionTop != null)
                    lblCaptionTop.Text = text;
            }
        }

        public void SetTextRight(string text)
        {
            // Unlike SetText this does not marshal to the dispatcher, so it must be called on the
            // UI thread.
            if (Options.TextUnderProgress)
            {


                if (lblCaptionBottomRight != null)
                    lblCaptionBottomRight.Text = text;
            }
            else
            {
                if (lblCaptionTopRight != null)
                    lblCaptionTopRight.Text = text;
            }
        }

        private void CheckOwner()
        {
            Owner = Options.Owner;


            // Without an explicit owner the application's main window is used, except for the main
            // window itself, since a window cannot be its own owner.
            if (Owner == null && this != Application.Current.MainWindow)
                Owner = Application.Current.MainWindow;

            if (Owner != null && WindowStartupLocation != WindowStartupLocation.Manual)
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // When the owner already has a taskbar entry, the dialog gets none of its own.
            if (Owner != null && Owner.ShowInTaskbar == true)
                this.ShowInTaskbar = false;

        }

        /// <summary>
        /// Show and ShowDialog hide the Window methods, so owner resolution runs only when they are
        /// called on a BBProgressDialog reference.
        /// </summary>
        public new void Show()
        {
            CheckOwner();

            base.Show();
        }


        public new bool? ShowDialog()
        {
            CheckOwner();

            return base.ShowDialog();
        }

        public bool ShowWithAsyncTask(Func<bool> func)
        {
            // HandleCancel is turned off, so a user close only cancels CancelToken and the dialog
            // stays open until func returns.
            Options.HandleCancel = false;

            bool success = false;
            // func runs on the thread pool; an exception is logged and counts as false.
            Task.Run<bool>(() =>
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "Func execution failed");
                    BBLogLibraryCore.BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                }
                return false;
            }).ContinueWith((task) =>
            {
                // success is written before the close is posted, and ShowDialog returns only after
                // that close, so the value returned is the task's result. When called on the UI
                // thread, the posted close runs only once ShowDialog pumps messages, so even a
                // func that ends at once closes a window that is already shown.
                success = task.Result;

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                {
                    this.Close();
                }));

            });

            this.ShowDialog();
            return success;

        }

        /// <summary>
        /// Same flow as the overload above, except that func receives this dialog and prm, so it
        /// can call SetText or CompleteAndClose and watch CancelToken.
        /// </summary>
        public bool ShowWithAsyncTask(Func<BBProgressDialog,object,bool> func,object prm=null)
        {
            Options.HandleCancel = false;

            bool success = false;
            Task.Run<bool>(() =>
            {
                try
                {
                    return func(this,prm);
                }
                catch (Exception ex)
                {
                    BBLogLibraryCore.BBLog.Error(MethodBase.GetCurrentMethod(), "Func execution failed");
                    BBLogLibraryCore.BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
                }
                return false;
            }).ContinueWith((task) =>
            {
                success = task.Result;

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
                {
                    this.Close();
                }));

            });

            this.ShowDialog();
            return success;

        }

        public static BBProgressDialog Show(string Text, string Caption = "")
        {
            return Show(new BBProgressDialogOptions() { Text = Text, Caption = Caption });
        }
  
        public static BBProgressDialog Show(BBProgressDialogOptions Options)
        {
            BBProgressDialog dlg = Create(Options);

            dlg.Show();

            return dlg;
        }
      

        public static BBProgressDialog Create(string Text, string Caption = "")
        {
            return Create(new BBProgressDialogOptions() { Text = Text, Caption = Caption });
        }
        public static BBProgressDialog Create(BBProgressDialogOptions Options)
        {
            BBProgressDialog msg = new BBProgressDialog();

            msg.Title = Options.Caption;
            msg.Topmost = Options.BringToFront || Options.Topmost ;
            msg.Options = Options;
  
            // Written to the fields directly because the bar does not exist until the template is
            // applied; initial progress stays at 0.
            msg._Min = Options.Minimum;
            msg._Max= Options.Maximum;
            return msg;

        }
    }
}
