/*
 * Edits the YouTube live stream title, description, privacy index and tags kept in the
 * application's commonSettings.YoutubeStream. The constructor creates and saves default settings
 * when none exist, then loads the stored values into the controls. OK validates the title, writes
 * every field back and saves, and Show reports whether the dialog closed with OK.
 */
using PrideVex;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using Syncfusion.Windows.Shared;
using System;
using System.Reflection;
using System.Windows;

namespace IxdeRix
{
	/// <summary>
	/// Interaction logic for YoutubeStreamDialog.xaml
	/// </summary>

	public partial class YoutubeStreamDialog : ChromelessWindow
	{
		App app = (App)System.Windows.Application.Current;

		public YoutubeStreamDialog()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			InitializeComponent();
			AllowsTransparency = true;
			Owner = Application.Current.MainWindow;
			// On first use the defaults are saved before the user confirms anything, and Cancel is
			// hidden, leaving OK as the dialog's own button.
			if (app.commonSettings.YoutubeStream == null)
			{
				app.commonSettings.YoutubeStream = new YoutubeStreamSettings();
				app.commonSettings.YoutubeStream.Title = String.Format(Properties.Resources.Title_Live_Stream, BBConst.AppNameLong);
				app.commonSettings.YoutubeStream.Description = app.commonSettings.YoutubeStream.Title;
				app.commonSettings.YoutubeStream.Privacy = 0;
				app.commonSettings.Save();
				btnCancel.Visibility = Visibility.Hidden;
			}
			edtTitle.Text = app.commonSettings.YoutubeStream.Title;
			edtDescription.Text = app.commonSettings.YoutubeStream.Description;
			// A stored index outside the combo box's items, such as 5 with three items, is ignored
			// and leaves the combo box's current selection unchanged.
			if ((app.commonSettings.YoutubeStream.Privacy >= 0) && (app.commonSettings.YoutubeStream.Privacy < cbxPrivacy.Items.Count))
			{
				cbxPrivacy.SelectedIndex = app.commonSettings.YoutubeStream.Privacy;
			}
			edtTags.Text = app.commonSettings.YoutubeStream.Tags;
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		public static bool Show()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			YoutubeStreamDialog youtubeStreamDialog = new YoutubeStreamDialog();
			var res = youtubeStreamDialog.ShowDialog().Value;
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", res);
			return res;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			// An empty title is rejected before any field is written, so the settings stay as they
			// were and the dialog remains open.
			if (String.IsNullOrEmpty(edtTitle.Text))
			{
				BBDialog.Show(Properties.Resources.Title_field_can_not_be_empty, Title);
				edtTitle.Focus();
				BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, title is empty");
				return;
			}
			app.commonSettings.YoutubeStream.Title = edtTitle.Text;
			app.commonSettings.YoutubeStream.Description = edtDescription.Text;
			// Privacy is stored as the raw selected index, which the constructor reads back
			// through its range check.
			app.commonSettings.YoutubeStream.Privacy = cbxPrivacy.SelectedIndex;
			app.commonSettings.YoutubeStream.Tags = edtTags.Text;
			app.commonSettings.Save();
			DialogResult = true;
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with DialogResult true");
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
			DialogResult = false;
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with DialogResult false");
		}
	}
}
