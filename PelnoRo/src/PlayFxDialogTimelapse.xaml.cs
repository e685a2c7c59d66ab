/*
 * Code-behind for a PlayFxDialog variant with a ratio picker offering 2, 4 or 8, preselected to 2.
 * OK and Cancel forward Ok or Cancel to the base class's OnAction.
 */
using BBLogLibraryCore;
using System.Reflection;

namespace PelnoRo
{
	/// <summary>Диалог "Эффект Ускоренной перемотки видео"</summary>
	public partial class PlayFxDialogTimelapse : PlayFxDialog
	{
		private bool _IsSelectionExists;

		/// <summary>
		/// Each set refreshes btnOk, so OK is enabled exactly while a selection exists. Before the
		/// first set, the button keeps its initial state.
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

		public PlayFxDialogTimelapse()
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			InitializeComponent();
			// The ratios, read back as text by VideoEditor.dlgTimelapse_Action.
			cbxRatio.ItemsSource = new string[] { "2", "4", "8" };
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
