/*
 * Shows a styled message box. BBDialogOptions holds the text, caption, buttons, icon and layout
 * choices. The static Create overloads turn these into a BBDialog, and Show also displays it
 * modally and returns the clicked result. Options must be set before the template is applied,
 * because OnApplyTemplate reads them to fill the named template parts, choose the icon glyph,
 * label the buttons and set focus. A click maps to a BBDialogResult from Options.Buttons and the
 * button's position, and BeforeActionEvent can cancel the close.
 */
using System;
using System.Windows;
using Syncfusion.Windows.Shared;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrideVex;
using System.Reflection;
using BBLogLibraryCore;

namespace BBCustomControls
{
    /// <summary>
    /// Plain settings object read by Create, OnApplyTemplate and CheckOwner. Text and Caption
    /// default to empty strings, and the enum fields default to their zero values.
    /// </summary>
    public class BBDialogOptions
    {
        /// <summary>
        /// Message
        /// </summary>
        public string Text = "";
        /// <summary>
        /// Title
        /// </summary>
        public string Caption = "";
        /// <summary>
        /// Parent window
        /// </summary>
        public Window Owner;
        /// <summary>
        /// Button kind
        /// </summary>
        public BBMessageBoxButtons Buttons;
        /// <summary>
        /// Icon
        /// </summary>
        public BBMessageBoxIcon Icon;
        /// <summary>
        /// Default active button
        /// </summary>
        public BBMessageBoxDefaultButton DefaultButton;
        /// <summary>
        /// Change the buttons names
        /// </summary>
        public string[] ButtonNames;
        /// <summary>
        /// True to bring the dialog to the foreground
        /// </summary>
        public bool BringToFront = true;
        /// <summary>
        /// Set the dialog to topmost
        /// </summary>
        public bool Topmost;

        /// <summary>
        /// Set visibility of the don’t show again checkbox
        /// </summary>
        public bool DontShowAgainVisible;
        /// <summary>
        /// Set text for the don’t show again checkbox
        /// </summary>
        public string DontShowAgainText;
        /// <summary>
        /// Alignment of the buttons section
        /// </summary>
        public HorizontalAlignment ButtonsAlignment = HorizontalAlignment.Right;
    }

    public class BBDialog : ChromelessWindow
    {
        #region Properties
        /// <summary>
        /// Options for the dialog
        /// </summary>
        internal BBDialogOptions Options { get; set; }

        /// <summary>
        /// Button clicked
        /// </summary>
        public BBDialogResult ModalResult { get; internal set; }

        /// <summary>
        /// Don’t show again is Checked
        /// </summary>
        public bool IsDontShowAgainSet { get; internal set; }
        #endregion

        #region Delegates
        /// <summary>
        /// The handler must assign cancelAction. For BeforeActionEvent, true keeps the dialog open;
        /// for BeforeNavigateEvent, the value is returned from NavigateCallback.
        /// </summary>
        public delegate void BeforeActionEventDelegate(BBDialogResult kind, out bool cancelAction);
        public delegate void BeforeNavigateEventDelegate(string navigateAction, out bool cancelAction);
        #endregion

        #region Events
        /// <summary>
		/// Delegate for before action event.
		/// </summary>
        public BeforeActionEventDelegate BeforeActionEvent { get; set; }

        /// <summary>
		/// Delegate for before navigate event.
		/// </summary>
        public BeforeNavigateEventDelegate BeforeNavigateEvent { get; set; }
        #endregion


        /// <summary>
        /// Sized to its content, not resizable and centered on screen; CheckOwner may switch it to
        /// center on its owner.
        /// </summary>
        public BBDialog()
        {
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Button button1 = Template.FindName("button1", this) as Button;
            Button button2 = Template.FindName("button2", this) as Button;
            Button button3 = Template.FindName("button3", this) as Button;
            CheckBox cbxDontShowAgain = Template.FindName("cbxDontShowAgain", this) as CheckBox;
            // The checkbox state is recorded on every click, even when the close is then
            // cancelled. The template must contain cbxDontShowAgain.
            IsDontShowAgainSet = cbxDontShowAgain.IsChecked.Value;

            // Visible buttons fill from button1 onwards, so the sender's position decides the
            // result. For example, with YesNoCancel, button2 gives No and button3 gives Cancel.
            // Close and OK map any click to their single result, and any other Buttons value
            // leaves ModalResult unchanged.
            switch (Options.Buttons)
            {
                case BBMessageBoxButtons.AbortRetryIgnore:
                    if (sender == button1)
                        ModalResult = BBDialogResult.Abort;
                    else if (sender == button2)
                        ModalResult = BBDialogResult.Retry;
                    else
                        ModalResult = BBDialogResult.Ignore;
                    break;
                case BBMessageBoxButtons.Close:
                    ModalResult = BBDialogResult.Close;
                    break;
                case BBMessageBoxButtons.OK:
                    ModalResult = BBDialogResult.OK;
                    break;
                case BBMessageBoxButtons.OKCancel:
                    if (sender == button1)
                        ModalResult = BBDialogResult.OK;
                    else
                        ModalResult = BBDialogResult.Cancel;
                    break;
                case BBMessageBoxButtons.RetryCancel:
                    if (sender == button1)
                        ModalResult = BBDialogResult.Retry;
                    else
                        ModalResult = BBDialogResult.Cancel;
                    break;
                case BBMessageBoxButtons.YesNo:
                    if (sender == button1)
                        ModalResult = BBDialogResult.Yes;
                    else
                        ModalResult = BBDialogResult.No;
                    break;
                case BBMessageBoxButtons.YesNoCancel:
                    if (sender == button1)
                        ModalResult = BBDialogResult.Yes;
                    else if (sender == button2)
                        ModalResult = BBDialogResult.No;
                    else
                        ModalResult = BBDialogResult.Cancel;
                    break;
            }
            // With no handler the flag stays false and the dialog closes. If a handler returns
            // true, the dialog stays open with ModalResult already set.
            bool invalidAction = false;
            BeforeActionEvent?.Invoke(ModalResult, out invalidAction);
            if (!invalidAction)
                Close();
        }

        /// <summary>
        /// Passed to BBUtils.ProcessTextStyling for the message. Returns true when
        /// BeforeNavigateEvent cancels, and false when no handler is attached.
        /// </summary>
        private bool NavigateCallback(string link)
        {
            bool invalidAction = false;
            BeforeNavigateEvent?.Invoke(link, out invalidAction);
            return invalidAction;
        }
        public override void OnApplyTemplate()
        {
            // Create turns Topmost on for BringToFront as well as Topmost. It is cleared here
            // unless Options.Topmost is set, so BringToFront alone keeps the window on top only
            // until its template is applied.
            if (!Options.Topmost)
            {
                Topmost = false;
            }

            TextBlock txtBlock = Template.FindName("textMessage", this) as TextBlock;
            TextBlock txtIcon = Template.FindName("txtIcon", this) as TextBlock;
            Button button1 = Template.FindName("button1", this) as Button;
            Button button2 = Template.FindName("button2", this) as Button;
            Button button3 = Template.FindName("button3", this) as Button;
            CheckBox cbxDontShowAgain = Template.FindName("cbxDontShowAgain", this) as CheckBox;
            StackPanel pnlButtons = Template.FindName("pnlButtons", this) as StackPanel;
            // All three buttons share one handler, which tells them apart by reference.
            button1.Click += OnButtonClick;
            button2.Click += OnButtonClick;
            button3.Click += OnButtonClick;
            
            BBUtils.ProcessTextStyling(txtBlock.Inlines, Options.Text, NavigateCallback);
            cbxDontShowAgain.Visibility = Options.DontShowAgainVisible ? Visibility.Visible : Visibility.Collapsed;
            // A null or empty DontShowAgainText keeps the checkbox label from the template.
            if (!string.IsNullOrEmpty(Options.DontShowAgainText)) cbxDontShowAgain.Content = Options.DontShowAgainText;

            pnlButtons.HorizontalAlignment = Options.ButtonsAlignment;

            // Asterisk, Exclamation, Hand and Information share one glyph, and Error and Stop
            // share another. Any other value leaves txtIcon as the template set it.
            switch (Options.Icon)
            {
                case BBMessageBoxIcon.Asterisk:
                case BBMessageBoxIcon.Exclamation:
                case BBMessageBoxIcon.Hand:
                case BBMessageBoxIcon.Information:
                    txtIcon.Text = "\uF05A";
                    txtIcon.Visibility = Visibility.Visible;
                    break;
                case BBMessageBoxIcon.Error:
                case BBMessageBoxIcon.Stop:
                    txtIcon.Text = "\uF057";
                    txtIcon.Visibility = Visibility.Visible;
                    break;
                case BBMessageBoxIcon.Question:
                    txtIcon.Text = "\uF059";
                    txtIcon.Visibility = Visibility.Visible;
                    break;
                case BBMessageBoxIcon.Warning:
                    txtIcon.Text = "\uF071";
                    txtIcon.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

            // A non-null ButtonNames replaces every label and needs one entry per shown button, or
            // the indexing throws: three for AbortRetryIgnore and YesNoCancel, two for the
            // two-button kinds, one otherwise. IsDefault makes Enter click that button and
            // IsCancel makes Escape click it, so Escape on YesNo answers No. Buttons not set here
            // keep the visibility the template gives them.
            switch (Options.Buttons)
            {
                case BBMessageBoxButtons.AbortRetryIgnore:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.ABORT : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsDefault = true;
                    button2.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.RETRY : Options.ButtonNames[1];
                    button2.Visibility = Visibility.Visible;
                    button3.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.IGNORE : Options.ButtonNames[2];
                    button3.Visibility = Visibility.Visible;
                    button3.IsCancel = true;
                    break;
                case BBMessageBoxButtons.Close:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.CLOSE : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsCancel = true;
                    button1.IsDefault = true;
                    // The gray style is looked up in the application resources. If the key is
                    // missing, the as-cast gives null and the button gets no explicit style.
                    button1.Style = Application.Current.Resources["BBDialogBtnGray"] as Style;
                    break;
                case BBMessageBoxButtons.OK:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.OK : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsCancel = true;
                    button1.IsDefault = true;
                    break;
                case BBMessageBoxButtons.OKCancel:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.OK : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsDefault = true;
                    button2.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.CANCEL : Options.ButtonNames[1];
                    button2.Visibility = Visibility.Visible;
                    button2.IsCancel = true;
                    button2.Style = Application.Current.Resources["BBDialogBtnGray"] as Style;
                    break;
                case BBMessageBoxButtons.RetryCancel:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.RETRY : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsDefault = true;
                    button2.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.CANCEL : Options.ButtonNames[1];
                    button2.Visibility = Visibility.Visible;
                    button2.IsCancel = true;
                    button2.Style = Application.Current.Resources["BBDialogBtnGray"] as Style;
                    break;
                case BBMessageBoxButtons.YesNo:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.YES : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsDefault = true;
                    button2.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.NO : Options.ButtonNames[1];
                    button2.Visibility = Visibility.Visible;
                    button2.IsCancel = true;
                    button2.Style = Application.Current.Resources["BBDialogBtnGray"] as Style;
                    break;
                case BBMessageBoxButtons.YesNoCancel:
                    button1.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.YES : Options.ButtonNames[0];
                    button1.Visibility = Visibility.Visible;
                    button1.IsDefault = true;
                    button2.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.NO : Options.ButtonNames[1];
                    button2.Visibility = Visibility.Visible;
                    button3.Content = Options.ButtonNames == null ? BBCustomControls.Properties.Resources.CANCEL : Options.ButtonNames[2];
                    button3.Visibility = Visibility.Visible;
                    button3.IsCancel = true;
                    button3.Style = Application.Current.Resources["BBDialogBtnGray"] as Style;
                    break;
            }

            // Focus is set before base.OnApplyTemplate runs. A DefaultButton value other than
            // Button1 to Button3 leaves focus unchanged.
            switch (Options.DefaultButton)
            {
                case BBMessageBoxDefaultButton.Button1:
                    button1.Focus();
                    break;
                case BBMessageBoxDefaultButton.Button2:
                    button2.Focus();
                    break;
                case BBMessageBoxDefaultButton.Button3:
                    button3.Focus();
                    break;
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Runs before each instance Show or ShowDialog. With no owner in the options, the
        /// application's main window is used, unless this dialog is that window. An owner makes the
        /// dialog center on it unless the location is Manual, and hides the dialog from the taskbar
        /// when the owner appears there.
        /// </summary>
        private void CheckOwner()
        {
            Owner = Options.Owner;
            if (Owner == null && this != Application.Current.MainWindow)
            {
                Owner = Application.Current.MainWindow;
            }
            if (Owner != null && WindowStartupLocation != WindowStartupLocation.Manual)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            if (Owner != null && Owner.ShowInTaskbar)
            {
                ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Hides Window.Show with new instead of overriding it, so a call through a Window
        /// reference skips CheckOwner.
        /// </summary>
        new public void Show()
        {
            CheckOwner();
            base.Show();
        }

        /// <summary>
        /// Hides the base method in the same way. The chosen button is read from ModalResult, not
        /// from this return value.
        /// </summary>
        new public bool? ShowDialog()
        {
            CheckOwner();
            return base.ShowDialog();
        }

        #region Statics
        /// <summary>
        /// Wraps the arguments in a BBDialogOptions, leaving every other option at its default.
        /// </summary>
        public static BBDialogResult Show(string Text, string Caption = "", BBMessageBoxButtons Buttons = BBMessageBoxButtons.OK, BBMessageBoxIcon Icon = BBMessageBoxIcon.None)
        {
            BBDialogOptions options = new BBDialogOptions
            {
                Text = Text,
                Caption = Caption,
                Buttons = Buttons,
                Icon = Icon
            };
            return Show(options);
        }
        public static BBDialogResult Show(BBDialogOptions Options)
        {
            // Logs the request and blocks in ShowDialog until the dialog closes, then logs and
            // returns the clicked result.
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Caption: '{0}', Buttons: {1}, Text: '{2}'", Options.Caption, Options.Buttons, Options.Text);
            BBDialog dlg = Create(Options);
            dlg.ShowDialog();
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, result {0}", dlg.ModalResult);
            return dlg.ModalResult;
        }
        public static BBDialog Create(string Text, string Caption = "", BBMessageBoxButtons Buttons = BBMessageBoxButtons.OK, BBMessageBoxIcon Icon = BBMessageBoxIcon.None)
        {
            BBDialogOptions options = new BBDialogOptions
            {
                Text = Text,
                Caption = Caption,
                Buttons = Buttons,
                Icon = Icon
            };
            return Create(options);
        }
        /// <summary>
        /// Copies only the caption, the Topmost choice and the options. The remaining options take
        /// effect in OnApplyTemplate and CheckOwner once the dialog is shown.
        /// </summary>
        public static BBDialog Create(BBDialogOptions Options)
        {
            BBDialog dlg = new BBDialog();
            dlg.Title = Options.Caption;
            dlg.Topmost = (Options.BringToFront || Options.Topmost);
            dlg.Options = Options;
            return dlg;
        }
        #endregion
    }
}
