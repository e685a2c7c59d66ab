/*
 * Code-behind for a PlayFxDialog variant whose Yes button reports Ok and whose No button reports
 * Cancel through the base class's OnAction, with logging around construction.
 */
using BBLogLibraryCore;
using System.Reflection;

namespace PelnoRo
{
	/// <summary>Диалог об успешном сохранении клипа</summary>
	public partial class PlayFxDialogSaveClipComplete : PlayFxDialog
	{
		public PlayFxDialogSaveClipComplete()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			InitializeComponent();

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		private void btnYes_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			OnAction(PlayFxDialogEventKind.Ok);
		}

		private void btnNo_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			OnAction(PlayFxDialogEventKind.Cancel);
		}
	}
}
