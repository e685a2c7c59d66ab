/*
 * Code-behind for a PlayFxDialog variant with only OK and Cancel, each forwarded to the base
 * class's OnAction as Ok or Cancel. The constructor logs entry and exit around
 * InitializeComponent.
 */
using BBLogLibraryCore;
using System.Reflection;

namespace PelnoRo
{
	/// <summary>Диалог "Эффект Стоп-кадра"</summary>
	public partial class PlayFxDialogFreezeFrame : PlayFxDialog
	{
		public PlayFxDialogFreezeFrame()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			InitializeComponent();

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			OnAction(PlayFxDialogEventKind.Ok);
		}

		private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			OnAction(PlayFxDialogEventKind.Cancel);
		}

	}
}
