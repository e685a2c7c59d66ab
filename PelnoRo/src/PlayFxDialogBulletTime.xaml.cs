/*
 * Code-behind for a PlayFxDialog variant with a ratio picker and OK and Cancel buttons. Both
 * buttons forward Ok or Cancel to the base class's OnAction, and OK is enabled only while
 * IsSelectionExists is true.
 */
using BBLogLibraryCore;
using System.Reflection;

namespace PelnoRo
{
	/// <summary>Диалог "Эффект BulletTime"</summary>
	public partial class PlayFxDialogBulletTime : PlayFxDialog
	{
		private bool _IsSelectionExists;

		/// <summary>
		/// Each set, even to the same value, refreshes btnOk. Until the first set, the button keeps
		/// its initial state.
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

		public PlayFxDialogBulletTime()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			InitializeComponent();
			// The ratios, read back as text by VideoEditor.dlgBulletTime_Action.
			cbxRatio.ItemsSource = new string[] { "2", "4" };
			cbxRatio.SelectedIndex = 0;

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
