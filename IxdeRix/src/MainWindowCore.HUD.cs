/*
 * Handlers for the HUD options panel copy each checkbox, inset box and edge picker value into
 * app.settings and call OnSettingChanged. The checkboxes that change which HUD items show (FPS,
 * recording duration and shortcut reminder) also call AlignHUDInUI afterwards, which re-packs the
 * visible children of gridHUD so that no gaps remain between them.
 */
using BBGamesRecorderCore;
using BBLogLibraryCore;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace IxdeRix
{
    public partial class MainWindow : IGUIInteraction
    {

        #region BBHUDForm
        private void cbHUDShowFPS_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.HUDShowFPS = cbHUDShowFPS.IsChecked.Value;
            OnSettingChanged();

            AlignHUDInUI();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Packs the visible children of gridHUD in child order: the first two share row 0 in
        /// columns 0 and 1, and each later one takes a full row spanning both columns. Example with
        /// visible A, B and C: A goes to row 0 column 0, B to row 0 column 1, and C to row 1 column
        /// 0 with span 2. Hidden children are skipped and keep their previous cells.
        /// </summary>
        private void AlignHUDInUI()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            int row = 0;
            int column = 0;
            foreach (UIElement elem in gridHUD.Children)
            {
                if (elem.IsVisible)
                {
                    Grid.SetRow(elem, row);
                    Grid.SetColumn(elem, column);
                    if (row == 0) Grid.SetColumnSpan(elem, 1); else Grid.SetColumnSpan(elem, 2);
                    // Only the first cell of row 0 advances to column 1; after the second item,
                    // and after every full-width item, the next visible item starts a new row at
                    // column 0.
                    if (row == 0 && column == 0) column++;
                    else
                    {
                        row++;
                        column = 0;
                    }

                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbHUDShowRecordingDuration_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.HUDShowRecordingDuration = cbHUDShowRecordingDuration.IsChecked.Value;
            OnSettingChanged();

            AlignHUDInUI();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void edtHUDInset_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The up-down value is nullable; when it holds a value it is truncated to an int.
            if (edtHUDInset.Value.HasValue)
            {
                app.settings.HUDInset = (int)edtHUDInset.Value.Value;
                OnSettingChanged();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void esHUDPosition_ValueChanged(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The chosen edge is stored as its integer enum value.
            app.settings.HUDPosition = (int)esHUDPosition.Edge;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion
        private void cbHUDVisibleInRecording_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.HUDVisibleInRecording = cbHUDVisibleInRecording.IsChecked.Value;
            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }


        private void cbHUDShowShortcutReminder_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.HUDShowShortcutReminder = cbHUDShowShortcutReminder.IsChecked.Value;
            OnSettingChanged();

            AlignHUDInUI();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }

}
