/*
 * Edits the look and timing of one VOTextBoxControl from a side panel. SetControl copies the
 * control's values into the editors while the updating flag is set, so the change handlers fired
 * by those assignments do not write back. After that, each handler writes one edited value to the
 * control. The font combo lists recent fonts first, then a null separator, then every system font.
 * Choosing a font moves it to the front and records it in VisualSettings. One box-opacity slider
 * drives the alpha of both fill and border, and the freeze-video and fixed-overlay options exclude
 * each other.
 */
using PelnoRo.Properties;
using PelnoRo.Visual;
using BBLogLibraryCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelnoRo
{
    public partial class SideDialogTextBox : SideDialogWithButtons
    {
        /// <summary>
        /// Cap on the recent fonts shown above the separator. UpdateFontList uses it when building
        /// the list, and the font selection handler uses it when trimming.
        /// </summary>
        const int MaxRecentFonts = 6;

        VOTextBoxControl visualControl;
        /// <summary>
        /// Set while SetControl loads the editors and while the font handler rebuilds the combo
        /// list. Every write-back handler returns early while it is true, so programmatic changes
        /// are not sent to the control.
        /// </summary>
        bool updating;

        public VOTextBoxControl VisualControl
        {
            get { return visualControl; }
            set { SetControl(value); }
        }

        /// <summary>
        /// Read by UpdateFontList only when non-null, to order recent fonts. The font selection
        /// handler also adds each chosen font to it.
        /// </summary>
        public VisualSettings VisualSettings;

        public SideDialogTextBox() : base(SideDialogButtons.Close)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            InitializeComponent();

            // The tooltip is built from a format resource, with the lower-cased "Text" resource
            // word filled in.
            lblFixedOverlayNote.ToolTip = string.Format(Properties.Resources.Fix_this_object_in_place, Properties.Resources.Text.ToLower());

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Fills the font combo in up to three attempts, each used only if the one before it threw:
        /// sorted system fonts with recent fonts first, then plain sorted system fonts, then a
        /// single Arial entry.
        /// </summary>
        public void UpdateFontList()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            bool done = false;
            try
            {
                var all = Fonts.SystemFontFamilies.OrderBy(x => x.Source).ToList();
                if (VisualSettings != null)
                {
                    int pos = 0;
                    // Each recent font is inserted again at the front, so it also stays in its
                    // sorted place below. For example, recent ["Arial","Verdana"] gives [Arial,
                    // Verdana, null, …, Arial, …, Verdana, …]. Recent names that are not installed
                    // are skipped and do not count toward the cap.
                    foreach (string s in VisualSettings.RecentFontList)
                    {
                        var font = all.FirstOrDefault(x => x.Source == s);
                        if (font != null)
                        {
                            all.Insert(pos, font);
                            pos++;
                        }
                        if (pos >= MaxRecentFonts) { break; }
                    }
                    // The null separator is added only if at least one recent font matched. Its
                    // index equals the number of recent entries, which the selection handler
                    // relies on.
                    if (pos > 0) { all.Insert(pos, null); }
                }
                cbxFontFamily.ItemsSource = all;
                done = true;
            }
            catch(Exception e)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed obtaining fonts");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
            }

            if (!done)
            {
                try
                {
                    cbxFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(x => x.Source).ToList();
                    done = true;
                }
                catch (Exception e)
                {
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed obtaining fonts 2");
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                }
            }

            if (!done)
            {
                try
                {
                    cbxFontFamily.ItemsSource = new List<FontFamily>() { new FontFamily("Arial") };
                    done = true;
                }
                catch (Exception e)
                {
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed obtaining fonts 3");
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                }
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// A null control is stored as is, and the editors keep their previous values.
        /// </summary>
        private void SetControl(VOTextBoxControl ctrl)
        {
            visualControl = ctrl;
            if (visualControl != null)
            {
                updating = true;
                // Fill counts as on only for a solid brush with nonzero alpha. A transparent solid
                // brush means "no fill", but its RGB is still loaded into the picker below.
                cbFill.IsChecked = (visualControl.ObjectBackground != null) && (visualControl.ObjectBackground is SolidColorBrush) && (visualControl.ObjectBackground as SolidColorBrush).Color.A != 0;
                if ((visualControl.ObjectBackground != null) && (visualControl.ObjectBackground is SolidColorBrush))
                {
                    edtBackColor.Color = (visualControl.ObjectBackground as SolidColorBrush).Color;
                }
                if ((visualControl.Foreground != null) && (visualControl.Foreground is SolidColorBrush))
                {
                    edtFontColor.Color = (visualControl.Foreground as SolidColorBrush).Color;
                }
                cbBorder.IsChecked = (visualControl.BorderBrush != null) && (visualControl.BorderBrush is SolidColorBrush) && (visualControl.BorderBrush as SolidColorBrush).Color.A != 0;
                if ((visualControl.BorderBrush != null) && (visualControl.BorderBrush is SolidColorBrush))
                {
                    edtBorderColor.Color = (visualControl.BorderBrush as SolidColorBrush).Color;
                }
                // Only the left side is read, because UpdateControlBorder always writes a uniform
                // thickness.
                if (visualControl.ObjectBorderThickness.HasValue)
                {
                    udBorderWidth.Value = visualControl.ObjectBorderThickness.Value.Left;
                }

                // Selecting the FontFamily object only works if an equal item exists in the
                // combo's list. Otherwise nothing is selected.
                cbxFontFamily.SelectedItem = visualControl.FontFamily;
                udFontSize.Value = visualControl.FontSize;
                udPadding.Value = visualControl.TextPadding.HasValue ? visualControl.TextPadding.Value.Left : 0;
                slCornerRadius.Value = visualControl.CornerRadius.HasValue ? visualControl.CornerRadius.Value.TopLeft : 0;
                btnBold.IsChecked = visualControl.FontWeight == FontWeights.Bold;
                btnItalic.IsChecked = visualControl.FontStyle == FontStyles.Italic;
                cbTextShadow.IsChecked = visualControl.HasShadow;
                // ScA is alpha from 0 to 1, and the sliders run from 0 to 100.
                slTextOpacity.Value = edtFontColor.Color.ScA * 100.0;

                // Box opacity is the larger of the fill and border alphas. For example, an
                // unfilled background (alpha 0) with a border at ScA 0.5 gives 50.
                slBoxOpacity.Value = Math.Max(edtBackColor.Color.ScA, edtBorderColor.Color.ScA) * 100.0;

                // An unchecked fill or border has alpha 0 in its picker. Its alpha is raised to
                // the box opacity so that re-checking it shows a visible color. For example,
                // slider 50 → (byte)127.5 = 127.
                if (!(bool)cbFill.IsChecked)
                {
                    edtBackColor.Color = Color.FromArgb((byte)(slBoxOpacity.Value * 255.0 / 100.0), edtBackColor.Color.R, edtBackColor.Color.G, edtBackColor.Color.B);
                }
                if (!(bool)cbBorder.IsChecked)
                {
                    edtBorderColor.Color = Color.FromArgb((byte)(slBoxOpacity.Value * 255.0 / 100.0), edtBorderColor.Color.R, edtBorderColor.Color.G, edtBorderColor.Color.B);
                }
                // The combo index maps as 0 = left, 1 = center, 2 = right. Any other alignment,
                // such as Stretch, shows as 0.
                switch (visualControl.TextHorizontalAlignment)
                {
                    case HorizontalAlignment.Center:
                        cbxHorizAlign.SelectedIndex = 1;
                        break;
                    case HorizontalAlignment.Right:
                        cbxHorizAlign.SelectedIndex = 2;
                        break;
                    default:
                        cbxHorizAlign.SelectedIndex = 0;
                        break;
                }
                switch (visualControl.TextVerticalAlignment)
                {
                    case VerticalAlignment.Center:
                        cbxVertAlign.SelectedIndex = 1;
                        break;
                    case VerticalAlignment.Bottom:
                        cbxVertAlign.SelectedIndex = 2;
                        break;
                    default:
                        cbxVertAlign.SelectedIndex = 0;
                        break;
                }
                // Freeze and fixed overlay cannot both be on. If both arrive set, freeze is
                // cleared on the control itself, not just in the checkbox.
                if (visualControl.FreezeFrames && visualControl.FixedOverlay)
                {
                    visualControl.FreezeFrames = false;
                }
                cbFreezeVideo.IsChecked = visualControl.FreezeFrames;
                cbFixedOverlay.IsChecked = visualControl.FixedOverlay;

                // Fade values are bucketed to match what rbFade_Click writes: exactly 0 is None,
                // nonzero values up to 0.3 are Quick, and anything larger is Slow. A stored 1.0
                // therefore shows as Slow and becomes 2.0 only if the user clicks it.
                rbFadeInNone.IsChecked = visualControl.FadeIn == 0.0;
                rbFadeInQuick.IsChecked = !rbFadeInNone.IsChecked.Value && visualControl.FadeIn <= 0.3;
                rbFadeInSlow.IsChecked = !rbFadeInNone.IsChecked.Value && !rbFadeInQuick.IsChecked.Value;
                rbFadeOutNone.IsChecked = visualControl.FadeOut == 0.0;
                rbFadeOutQuick.IsChecked = !rbFadeOutNone.IsChecked.Value && visualControl.FadeOut <= 0.3;
                rbFadeOutSlow.IsChecked = !rbFadeOutNone.IsChecked.Value && !rbFadeOutQuick.IsChecked.Value;

                updating = false;
            }
        }

        private void edtFontColor_ColorChanged(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.SetForeground(new SolidColorBrush(edtFontColor.Color));
        }

        private void edtBackColor_ColorChanged(object sender, RoutedEventArgs e)
        {
            UpdateControlFill();
        }
        /// <summary>
        /// Shared by the fill checkbox and the fill color picker. When fill is off, the picker's
        /// RGB is written with alpha 0, so the box is transparent but still keeps its color.
        /// </summary>
        private void UpdateControlFill()
        {
            if (visualControl == null || updating) { return; }
            visualControl.ObjectBackground = (bool)cbFill.IsChecked ? new SolidColorBrush(edtBackColor.Color) : GetBrush(edtBackColor, 0.0);
        }

        private void edtFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null item is the separator row, or a selection cleared by the list reset below.
            // Both are ignored.
            if (visualControl == null || updating || cbxFontFamily.SelectedItem == null) { return; }
            // Resetting ItemsSource and SelectedItem below raises SelectionChanged again, so the
            // flag stops that from re-entering this method.
            updating = true;
            visualControl.SetFontFamily(cbxFontFamily.SelectedItem.ToString());

            var all = cbxFontFamily.ItemsSource as List<FontFamily>;
            FontFamily font = cbxFontFamily.SelectedItem as FontFamily;
            // A font chosen above the separator is moved rather than duplicated. For example, [A,
            // B, null, …] with B chosen removes B, then inserts it at 0, giving [B, A, null, …]. A
            // font chosen below the separator is left in place, and a copy goes to the top. With
            // no separator, IndexOf(null) is -1 and nothing is removed.
            if (all.IndexOf(font) < all.IndexOf(null)) // el is a recent item
            {
                all.Remove(font);
            }
            // countRecent is the separator index, i.e. the number of recent entries. If there is
            // no separator yet, one is put at 0 so the chosen font lands just above it.
            int countRecent = all.IndexOf(null);
            if (countRecent == -1)
            {
                all.Insert(0, null);
            }
            else if (countRecent >= MaxRecentFonts)
            {
                // When the recent section is full (6 entries), the last one (index 5) is dropped
                // before the new font is inserted, so the count stays at 6.
                all.RemoveAt(countRecent - 1);
            }
            all.Insert(0, font);
            // The same List instance is modified in place and does not raise change notifications.
            // Clearing ItemsSource first forces the combo to re-read it.
            cbxFontFamily.ItemsSource = null;
            cbxFontFamily.ItemsSource = all;
            cbxFontFamily.SelectedItem = font;
            VisualSettings.FontRecentAdd(font.Source);
            updating = false;
        }

        private void udFontSize_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A cleared (null) value in the up-down is ignored rather than written.
            if (visualControl == null || updating || !udFontSize.Value.HasValue) { return; }
            visualControl.SetFontSize(udFontSize.Value.Value);
        }

        private void udPadding_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (visualControl == null || updating || !udPadding.Value.HasValue) { return; }
            // The single padding value is applied to all four sides.
            visualControl.TextPadding = new Thickness(udPadding.Value.Value);
        }

        private void cbxHorizAlign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            HorizontalAlignment ha = HorizontalAlignment.Left;
            // Index 0, or -1 when nothing is selected, falls back to Left.
            switch (cbxHorizAlign.SelectedIndex)
            {
                case 1:
                    ha = HorizontalAlignment.Center;
                    break;
                case 2:
                    ha = HorizontalAlignment.Right;
                    break;
            }
            visualControl.SetTextHorizontalAlignment(ha);
        }

        private void cbxVertAlign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            // An index outside 0–2 leaves the control's vertical alignment unchanged.
            switch (cbxVertAlign.SelectedIndex)
            {
                case 0:
                    visualControl.TextVerticalAlignment = VerticalAlignment.Top;
                    break;
                case 1:
                    visualControl.TextVerticalAlignment = VerticalAlignment.Center;
                    break;
                case 2:
                    visualControl.TextVerticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        private void btnBold_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.SetFontWeight((bool)btnBold.IsChecked ? FontWeights.Bold : FontWeights.Normal);
        }

        private void btnItalic_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.SetFontStyle((bool)btnItalic.IsChecked ? FontStyles.Italic : FontStyles.Normal);
        }

        private void btnResetPosition_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.ResetPosition();
        }

        private void cbFreezeVideo_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            // Turning freeze on clears fixed overlay on both the checkbox and the control,
            // mirroring cbFixedOverlay_Click.
            visualControl.FreezeFrames = (bool)cbFreezeVideo.IsChecked;
            if (visualControl.FreezeFrames)
            {
                cbFixedOverlay.IsChecked = false;
                visualControl.FixedOverlay = false;
            }
        }

        /// <summary>
        /// One handler shared by all six fade radio buttons. It identifies the button by reference
        /// and writes 0, 0.3 or 2.0, the values SetControl buckets back into None, Quick and Slow.
        /// </summary>
        private void rbFade_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            if (sender == rbFadeInNone)
            {
                visualControl.FadeIn = 0.0;
            }
            else if (sender == rbFadeInQuick)
            {
                visualControl.FadeIn = 0.3;
            }
            else if (sender == rbFadeInSlow)
            {
                visualControl.FadeIn = 2.0;
            }
            else if (sender == rbFadeOutNone)
            {
                visualControl.FadeOut = 0.0;
            }
            else if (sender == rbFadeOutQuick)
            {
                visualControl.FadeOut = 0.3;
            }
            else if (sender == rbFadeOutSlow)
            {
                visualControl.FadeOut = 2.0;
            }
        }

        private void cbTextShadow_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.SetShadow((bool)cbTextShadow.IsChecked);
        }

        private void cbFill_Click(object sender, RoutedEventArgs e)
        {
            UpdateControlFill();
        }

        private void cbBorder_Click(object sender, RoutedEventArgs e)
        {
            UpdateControlBorder();
        }
        /// <summary>
        /// Shared by the border checkbox, border color and border width. When the border is off, it
        /// writes a transparent brush with the picker's RGB and a zero thickness. When it is on, it
        /// writes a uniform thickness from the width up-down.
        /// </summary>
        private void UpdateControlBorder()
        {
            if (visualControl == null || updating) { return; }
            if ((bool)cbBorder.IsChecked)
            {
                visualControl.BorderBrush = new SolidColorBrush(edtBorderColor.Color);
                visualControl.ObjectBorderThickness = new Thickness(udBorderWidth.Value.Value);
            }
            else
            {
                visualControl.BorderBrush = GetBrush(edtBorderColor, 0.0);
                visualControl.ObjectBorderThickness = new Thickness(0.0);
            }
        }

        private void edtBorderColor_ColorChanged(object sender, RoutedEventArgs e)
        {
            UpdateControlBorder();
        }

        private void udBorderWidth_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The width handler has no updating check of its own. UpdateControlBorder performs it.
            if (!udBorderWidth.Value.HasValue) { return; }
            UpdateControlBorder();
        }

        private void slCornerRadius_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (visualControl == null || updating) { return; }
            // The radius is rounded to a whole number and applied equally to all four corners.
            visualControl.CornerRadius = new CornerRadius(Math.Round(slCornerRadius.Value));
        }

        private void slTextOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (visualControl == null || updating) { return; }
            // Only the picker's alpha changes here. The control receives the new color only if the
            // picker raises its color-changed event.
            edtFontColor.Color = GetColor(edtFontColor, slTextOpacity.Value / 100.0);
        }

        private void slBoxOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (visualControl == null || updating) { return; }
            // The box opacity slider sets the same alpha on both the fill and border pickers.
            edtBackColor.Color = GetColor(edtBackColor, slBoxOpacity.Value / 100.0);
            edtBorderColor.Color = GetColor(edtBorderColor, slBoxOpacity.Value / 100.0);
        }

        private Color GetColor(BBCustomControls.BBColorPicker edtColor, double opacity)
        {
            // Opacity runs from 0 to 1 and is cast (truncated) to a byte alpha. For example, 0.5 ×
            // 255 = 127.5 → 127.
            return Color.FromArgb((byte)(opacity * 255.0), edtColor.Color.R, edtColor.Color.G, edtColor.Color.B);
        }

        private SolidColorBrush GetBrush(BBCustomControls.BBColorPicker edtColor, double opacity)
        {
            return new SolidColorBrush(GetColor(edtColor, opacity));
        }

        private void cbFixedOverlay_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating) { return; }
            visualControl.FixedOverlay = (bool)cbFixedOverlay.IsChecked;
            if (visualControl.FixedOverlay)
            {
                cbFreezeVideo.IsChecked = false;
                visualControl.FreezeFrames = false;
            }
        }

        /// <summary>
        /// Moves the slider straight to the clicked point. It treats the track as inset 5 pixels on
        /// each side and assumes a minimum of 0. For example, width 210 and a click at x = 105 give
        /// 100 / 200 × Maximum 100 = 50, which is then rounded and clamped to 0…Maximum. The event
        /// is not marked handled, so the slider still receives the press.
        /// </summary>
        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Slider sl = sender as Slider;

            double x = e.GetPosition(sl).X - 5;
            double pct = x / (sl.ActualWidth - 10) * sl.Maximum;
            double value = Math.Round(pct);
            double res = Math.Max(0, Math.Min(value, sl.Maximum));
            sl.Value = res;
        }
    }
}
