/*
 * Modal dialog that collects a title, description and privacy choice for uploading a video to
 * Facebook, YouTube or Twitch, showing the account's picture, name and email. The static
 * ShowDialog fills the window and shows only the provider's privacy combo box. After the window
 * closes, it maps that box's selected index to a VideoPrivacy. The button and link handlers set
 * the private result field that ShowDialog returns.
 */
using PrideVex;
using Syncfusion.Windows.Shared;
using System;
using System.Windows;
using System.Windows.Input;

namespace IxdeRix
{
	/// <summary>
	/// Interaction logic for UploadVideo.xaml
	/// </summary>
	public partial class UploadVideo : ChromelessWindow
	{
		public UploadVideo()
		{
			InitializeComponent();
			AllowsTransparency = true;
			Owner = Application.Current.MainWindow;
		}

		public static UploadVideoResult ShowDialog(UploadVideoProvider Provider, string PictureUrl, string Username, string Email, out string Title, out string Description, out VideoPrivacy Privacy)
		{
			Title = "";
			Description = "";
			// Privacy gets a provider default first so the out parameter is assigned even on
			// cancel; any other provider stays Unassigned, and the later switch has no case for
			// it.
			switch (Provider)
			{
				case UploadVideoProvider.Facebook:
					Privacy = VideoPrivacy.EVERYONE;
					break;
				case UploadVideoProvider.YouTube:
				case UploadVideoProvider.Twitch:
					Privacy = VideoPrivacy.Unlisted;
					break;
				default:
					Privacy = VideoPrivacy.Unassigned;
					break;
			}
			UploadVideo uploadVideo = new UploadVideo();
			if (!String.IsNullOrEmpty(PictureUrl))
			{
				// new Uri with UriKind.Absolute throws UriFormatException for a relative or
				// malformed PictureUrl.
				uploadVideo.imgAccountPicture.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(PictureUrl, UriKind.Absolute));
			};
			uploadVideo.lblAccountName.Text = Username;
			uploadVideo.lblAccountEmail.Text = Email;
			uploadVideo.cbxPrivacyFacebook.Visibility = Provider == UploadVideoProvider.Facebook ? Visibility.Visible : Visibility.Collapsed;
			uploadVideo.cbxPrivacyYouTube.Visibility = Provider == UploadVideoProvider.YouTube ? Visibility.Visible : Visibility.Collapsed;
			uploadVideo.cbxPrivacyTwitch.Visibility = Provider == UploadVideoProvider.Twitch ? Visibility.Visible : Visibility.Collapsed;
			var res = UploadVideoResult.Cancel;
			// Only a true DialogResult, set by OK or the change-account link, fills the outputs;
			// closing any other way leaves res as Cancel, Title and Description empty and Privacy
			// at its default.
			if (uploadVideo.ShowDialog().Value)
			{
				res = uploadVideo.result;
				Title = uploadVideo.edtTitle.Text;
				Description = uploadVideo.edtDescription.Text;
				switch (Provider)
				{
					case UploadVideoProvider.Facebook:
						// Index 1 maps to ALL_FRIENDS and 2 to SELF; index 0, or -1 with nothing
						// selected, falls to EVERYONE.
						switch (uploadVideo.cbxPrivacyFacebook.SelectedIndex)
						{
							case 1:
								Privacy = VideoPrivacy.ALL_FRIENDS;
								break;
							case 2:
								Privacy = VideoPrivacy.SELF;
								break;
							default:
								Privacy = VideoPrivacy.EVERYONE;
								break;
						}
						break;
					case UploadVideoProvider.YouTube:
						switch (uploadVideo.cbxPrivacyYouTube.SelectedIndex)
						{
							case 1:
								Privacy = VideoPrivacy.Public;
								break;
							case 2:
								Privacy = VideoPrivacy.Private;
								break;
							default:
								Privacy = VideoPrivacy.Unlisted;
								break;
						}
						break;
					case UploadVideoProvider.Twitch:
						if (uploadVideo.cbxPrivacyTwitch.SelectedIndex == 1)
						{
							Privacy = VideoPrivacy.Private;
						}
						else
						{
							Privacy = VideoPrivacy.Unlisted;
						}
						break;
				}
			}
			return res;
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			result = UploadVideoResult.Ok;
			DialogResult = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			result = UploadVideoResult.Cancel;
			DialogResult = false;
		}

		private UploadVideoResult result = UploadVideoResult.Cancel;

		private void lblChangeAccount_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Closes with DialogResult true so ShowDialog still reads the title, description and
			// privacy along with ChangeAccount.
			result = UploadVideoResult.ChangeAccount;
			DialogResult = true;
		}
	}
}
