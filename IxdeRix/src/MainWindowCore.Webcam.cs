/*
 * Handles webcam settings (source, capture format, wide aspect, rotation and recording
 * visibility), storing each choice in app.settings and calling OnSettingChanged. Selecting a
 * source calls webcam.SelectSource and then UpdateWebcamFormat. That method ranks and
 * de-duplicates the enumerated formats, keeps those matching a 4:3 or 16:9 target, fills
 * cbxWebcamFormat and applies a choice to the webcam. HoldWebcamFormatSelection is shared with
 * cbxWebcamFormat_SelectionChanged so that selections made in code are not handled as user picks.
 * Each format change ends by recalculating the webcam rectangle from the format the webcam reports
 * and restarting the chroma key.
 */
using BBGamesRecorderCore;
using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace IxdeRix
{
    public partial class MainWindow : IGUIInteraction
    {

        #region Webcam
        private void UpdateWebcamFormat()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            List<TMFCameraFormatCore> cameraFormats = webcam.EnumerateFormats().ToList();            
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enumerated {0} formats",cameraFormats.Count);
            // Orders by width and then height, both largest first; at equal resolution, lower AM
            // format, subtype and FPS order values come first.
            cameraFormats.Sort((wcf1, wcf2) =>
            {
                if (wcf1.width < wcf2.width)
                    return 1;
                if (wcf1.width > wcf2.width)
                    return -1;
                if (wcf1.height < wcf2.height)
                    return 1;
                if (wcf1.height > wcf2.height)
                    return -1;

                if (wcf1.GetAMFormatOrder() < wcf2.GetAMFormatOrder())
                    return -1;
                if (wcf1.GetAMFormatOrder() > wcf2.GetAMFormatOrder())
                    return 1;
                if (wcf1.GetSubtypeOrder() < wcf2.GetSubtypeOrder())
                    return -1;
                if (wcf1.GetSubtypeOrder() > wcf2.GetSubtypeOrder())
                    return 1;
                if (wcf1.GetFPSOrder() < wcf2.GetFPSOrder())
                    return -1;
                if (wcf1.GetFPSOrder() > wcf2.GetFPSOrder())
                    return 1;
                return 0;
            });

            foreach (var cf in cameraFormats)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Enumerated format {0}x{1} {2} {3} FPS: {4}",
                    cf.width, cf.height, cf.pMF_MT_AM_FORMAT_TYPEName, cf.pMF_MT_SUBTYPEName, cf.MF_MT_FRAME_RATE);
            }

            uint prevWidth = 0;
            uint prevHeight = 0;
            // Because equal resolutions are now adjacent, each duplicate of the previous entry is
            // removed, leaving only the best-ranked format for each resolution; i steps back so
            // the shifted entry is still checked.
            for (int i = 0; i < cameraFormats.Count; i++)
            {                
                var cf = cameraFormats[i];
                if (cf.width == prevWidth && cf.height == prevHeight)
                {
                    cameraFormats.RemoveAt(i);
                    i--;                    
                }
                prevWidth = cf.width;
                prevHeight = cf.height;                
            }
            foreach (TMFCameraFormatCore cf in cameraFormats)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Selected format {0}x{1} {2} {3} FPS: {4}",
                    cf.width, cf.height, cf.pMF_MT_AM_FORMAT_TYPEName, cf.pMF_MT_SUBTYPEName, cf.MF_MT_FRAME_RATE);
            }

            bool allowWideFormat = false;
            // Wide mode is offered only when some format's ratio is within 0.01 of 16:9; for
            // example, 1280x720 gives 1.7778.
            for (int i = 0; i < cameraFormats.Count; i++)
            {
                //1920x1080 is its format!
                if (Math.Abs(((double)cameraFormats[i].width / (double)cameraFormats[i].height) - 1.7777777910232544) < 0.01)
                {
                    allowWideFormat = true;
                    break;
                }
            }

            cbWebcamWide.Visibility = allowWideFormat ? Visibility.Visible : Visibility.Collapsed;

            // The target ratio is 4:3 unless wide mode is offered and the checkbox is ticked; this
            // reads the checkbox, not app.settings.WebcamWide.
            double aspectConstraint = (double)4 / 3;
            if (allowWideFormat)
            {
                if (cbWebcamWide.IsChecked.Value)
                {
                    aspectConstraint = (double)16 / 9;
                }
            }
            List<TMFCameraFormatCore> appropriateFormats = new List<TMFCameraFormatCore>();

            for (int i = 0; i < cameraFormats.Count; i++)
            {
                if (Math.Abs(((double)cameraFormats[i].width / (double)cameraFormats[i].height) - aspectConstraint) < 0.01)
                {
                    appropriateFormats.Add(cameraFormats[i]);
                }
            }

            // When no format matches the target ratio, the largest remaining format is offered
            // alone; with no formats at all, the list stays empty.
            if (appropriateFormats.Count == 0 && cameraFormats.Count > 0)
            {
                appropriateFormats.Add(cameraFormats[0]);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "AppropriateFormats count {0}", appropriateFormats.Count);
            foreach (TMFCameraFormatCore cf in appropriateFormats)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Appropriate format {0}x{1} {2} {3} FPS: {4}",
                    cf.width, cf.height, cf.pMF_MT_AM_FORMAT_TYPEName, cf.pMF_MT_SUBTYPEName, cf.MF_MT_FRAME_RATE);
            }

            cbxWebcamFormat.Items.Clear();            
            foreach (var item in appropriateFormats)
            {
                cbxWebcamFormat.Items.Add(item);
            }

            // The saved choice is looked up by the format's index field, not by its position in
            // the combo box.
            BBGamesRecorderCore.TMFCameraFormatCore selectedFormat = cbxWebcamFormat.Items.Cast<BBGamesRecorderCore.TMFCameraFormatCore>().FirstOrDefault(x => x.index == app.settings.WebcamFormat);

            // The flag stays set while the selection is made in code, so
            // cbxWebcamFormat_SelectionChanged returns early and does not apply each intermediate
            // pick.
            HoldWebcamFormatSelection = true;            
            cbxWebcamFormat.SelectedItem = selectedFormat;
            if (app.settings.WebcamOptimiseFormat || selectedFormat == null)
            {
                if (appropriateFormats.Count > 0)
                {
                    // With the optimise option on, or with no saved match, the middle entry is
                    // chosen; because the list runs largest first, 5 formats give index 2, the
                    // third largest.
                    int middleIndex = appropriateFormats.Count / 2;
                    cbxWebcamFormat.SelectedIndex = middleIndex;
                }
            }
            HoldWebcamFormatSelection = false;
            BBLog.Info(MethodBase.GetCurrentMethod(), "cbxWebcamFormat.SelectedIndex = {0}", cbxWebcamFormat.SelectedIndex);

            // With no selection, WebcamFormat keeps its earlier value, and that value is still
            // passed to SetFormat.
            if (cbxWebcamFormat.SelectedItem != null)
            {
                app.settings.WebcamFormat = (int)(cbxWebcamFormat.SelectedItem as BBGamesRecorderCore.TMFCameraFormatCore).index;
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Selected format {0}", app.settings.WebcamFormat);
            webcam.SetFormat(app.settings.WebcamFormat);            
            BBGamesRecorderCore.TMFCameraFormatCore webcamFormat = webcam.GetFormat();
            if (webcamFormat != null)
            {                
                // The rectangle is recalculated from the format the webcam reports back, not from
                // the combo selection.
                WebCamWindow.RecalcRect(webcamFormat.width, webcamFormat.height, ref app.settings.WebcamRect);
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed getting format from webcam");
            }
            RestartWebcamChromakey();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbxWebcamSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // A source change clears the saved format to -1 unless holdUpdatingSettings is set, in
            // which case the stored format is kept for the lookup in UpdateWebcamFormat.
            if (!holdUpdatingSettings) app.settings.WebcamFormat = -1;

            if (cbxWebcamSource.SelectedIndex >= 0)
            {
                // The source is selected before UpdateWebcamFormat runs, so that its format
                // enumeration reads this source.
                webcam.SelectSource(((TMFCameraSourceCore)cbxWebcamSource.SelectedItem).SymbolicLink);

                UpdateWebcamFormat();

                app.settings.WebcamSource = ((TMFCameraSourceCore)cbxWebcamSource.SelectedItem).SymbolicLink;
            }
            else
            {
                // With no selection, a null source is stored and format handling is skipped.
                app.settings.WebcamSource = null;
            }

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbxWebcamFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, selected index: {0}", cbxWebcamFormat.SelectedIndex);

            // Selections made in code while UpdateWebcamFormat holds the flag are ignored.
            if (HoldWebcamFormatSelection)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, HoldWebcamFormatSelection");
                return;
            }

            TMFCameraFormatCore selectedItem = cbxWebcamFormat.SelectedItem as TMFCameraFormatCore;

            // A null selection can follow the Items.Clear in UpdateWebcamFormat, which runs before
            // the flag is set; it is logged and skipped.
            if (selectedItem == null)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "selectedItem == null");
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
                return;
            }

            app.settings.WebcamFormat = (int)selectedItem.index;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Selected format {0}", app.settings.WebcamFormat);
            webcam.SetFormat(app.settings.WebcamFormat);

            
            BBGamesRecorderCore.TMFCameraFormatCore webcamFormat = webcam.GetFormat();
            if (webcamFormat != null)
            {                
                WebCamWindow.RecalcRect(webcamFormat.width, webcamFormat.height, ref app.settings.WebcamRect);                
            }
            else
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed getting format from webcam");
            }
            
            RestartWebcamChromakey();

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
              
        private void cbWebcamWide_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The setting is stored before UpdateWebcamFormat, which rebuilds the format list for
            // the new target ratio.
            app.settings.WebcamWide = cbWebcamWide.IsChecked.Value;

            UpdateWebcamFormat();

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void cbWebcamRotate180_Click(object sender, RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            app.settings.WebcamRotate180 = cbWebcamRotate180.IsChecked.Value;
            // Rotation is applied to the webcam immediately, and the chroma key is restarted.
            webcam.Rotate180 = app.settings.WebcamRotate180;

            RestartWebcamChromakey();

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        private void slWebcamOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void cbShowWebcamWhileRecording_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // The setting records hiding, so it stores the inverse of the checkbox.
            app.settings.WebcamHideRecording = !(cbShowWebcamWhileRecording.IsChecked.Value);

            OnSettingChanged();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
        #endregion Webcam
    }
}
