/*
 * Modal dialog that collects the sender's email, a description and the scope of logs to send. App
 * opens it topmost and pre-filled. Send validates the input, stores the email in App.settings and
 * closes with DialogResult true, while Cancel closes with false.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using PrideVex;
using BBCustomControls;
using BBLogLibraryCore;
using SydaRia.Properties;

namespace SydaRia
{
  public partial class SendReportWindow : Syncfusion.Windows.Shared.ChromelessWindow
  {
    public SendReportWindow()
    {
      InitializeComponent();
      AllowsTransparency = true;
    }

    private void ChromelessWindow_ContentRendered(object sender, EventArgs e)
    {
      // When the email is already filled in, focus moves straight to the description.
      if (!String.IsNullOrEmpty(edtEmail.Text))
      {
        edtDesc.Focus();
      }

	  // The window is topmost only for its first showing, then explicitly brought to the
	  // foreground.
	  Topmost = false;
      BringToFront();
    }

    public void BringToFront()
    {
      var interopHelper = new WindowInteropHelper(this);
      if (!BBUtils.win32SetForegroundWindow(interopHelper.Handle))
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed win32SetForegroundWindow");
      }
    }

    private void btnSend_Click(object sender, RoutedEventArgs e)
    {
      // The checks run in order: blank email, invalid email, empty description. The first failure
      // shows a message and leaves the window open.
      if (String.IsNullOrWhiteSpace(edtEmail.Text))
      {
        BBDialog.Show(SydaRia.Properties.Resources.Empty_email, this.Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
      }
      else if (!BBUtils.IsValidEmail(edtEmail.Text))
      {
        BBDialog.Show(SydaRia.Properties.Resources.Incorrect_email, this.Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
      }
      else if (String.IsNullOrEmpty(edtDesc.Text.Trim()))
      {
        BBDialog.Show(SydaRia.Properties.Resources.Please_add_some_description, this.Title, BBMessageBoxButtons.OK, BBMessageBoxIcon.Error);
      }
      else
      {
        App.settings.ReportEmail = edtEmail.Text;
        DialogResult = true;
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
    }
  }
}
