/*
 * Code-behind for a PlayFxDialog variant whose OK and Cancel buttons forward Ok or Cancel to the
 * base class's OnAction. OK is enabled only while IsSelectionExists is true.
 */
using BBLogLibraryCore;
using System.Reflection;

namespace PelnoRo
{
	/// <summary>Диалог "Сохранить клипом"</summary>
	public partial class PlayFxDialogSaveClip : PlayFxDialog
	{
		private bool _IsSelectionExists;

		/// <summary>
		/// Each set refreshes btnOk, even when the value is unchanged; before the first set, the
		/// button keeps its initial state.
		/// </summary>
		public bool IsSelectionExists
		{
			get { return _IsSelectionExists; }
			set
			{
				_IsSelectionExists = value;
				UpdateSaveButton();
			}
		}

		public PlayFxDialogSaveClip()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			InitializeComponent();

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
		}

		private void UpdateSaveButton()
		{
			btnOk.IsEnabled = IsSelectionExists;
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
