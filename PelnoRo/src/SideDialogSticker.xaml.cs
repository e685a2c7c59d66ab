using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BBLogLibraryCore;
using System.Reflection;
using PelnoRo.Visual;
using PelnoRo.Sound;

namespace PelnoRo
{
    /// <summary>
    /// Side dialog for the Sticker visual objects.
    /// </summary>
    public partial class SideDialogSticker : SideDialogWithButtons
    {
        // Private members
        private VOStickerControl visualControl;
        /// <summary>
        /// True while index 0 of cbxPlaySound holds an item inserted for a sound path not found in
        /// the list; it must be removed before another control is shown.
        /// </summary>
        private bool ComboHasCustomSound;
        private System.Windows.Media.MediaPlayer mediaPlayer;
        private bool updating;

        /// <summary>
        /// Sticker control currently represented by the side dialog.
        /// </summary>
        public VOStickerControl VisualControl { get { return visualControl; } set { this.SetControl(value); } }

        /// <summary>
        /// Constructor
        /// </summary>
        public SideDialogSticker()
            : base(SideDialogButtons.Close, null, false)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            InitializeComponent();
            this.lblFixedOverlayNote.ToolTip = string.Format(Properties.Resources.Fix_this_object_in_place,
                Properties.Resources.Sticker.ToLower());            
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Creates a new Combobox item.
        /// </summary>
        private Object CreateNewSoundItem(string path)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = System.IO.Path.GetFileNameWithoutExtension(path);
            item.Tag = path;
            return item;
        }

        /// <summary>
        /// Updated the Sound combobox.
        /// </summary>
        public void UpdateSoundList(List<string> list, List<string> customList)
        {
            // Clearing the items also drops any custom item, so ComboHasCustomSound is reset with
            // them.
            cbxPlaySound.Items.Clear();
            ComboHasCustomSound = false;
            foreach (string s in list)
                cbxPlaySound.Items.Add(CreateNewSoundItem(System.IO.Path.GetFileNameWithoutExtension(s)));
            foreach (string s in customList)
                cbxPlaySound.Items.Add(CreateNewSoundItem(s));
        }

        /// <summary>
        /// Sets a new visual control to the dialog and updates its state.
        /// </summary>
        private void SetControl(VOStickerControl ctrl)
        {
            // Drops the custom item added for the previous control first, so the combo never keeps
            // a path that belongs to another sticker.
            if (ComboHasCustomSound)
            {
                // The custom item is only ever inserted at index 0, so removing index 0 removes
                // exactly that item.
                cbxPlaySound.Items.RemoveAt(0);
                ComboHasCustomSound = false;
            }
            
            visualControl = ctrl;
            if (visualControl != null)
            {
                // Changing the state of the checkboxes would fire events which end up calling back the same property
                // that fired them. Guard it with "updating" bool.
                updating = true;
                // Remove frozen and fixed 
                if (visualControl.FreezeFrames && visualControl.FixedOverlay)
                {
                    // Freeze and fixed overlay are kept mutually exclusive; when both are set,
                    // fixed overlay wins and the freeze flag is cleared on the control itself.
                    visualControl.FreezeFrames = false;
                }
                cbFreezeVideo.IsChecked = visualControl.FreezeFrames;
                cbFixedOverlay.IsChecked = visualControl.FixedOverlay;
                slOpacity.Value = visualControl.ObjectOpacity * 100.0;
                rbFadeInNone.IsChecked = visualControl.FadeIn == 0.0;
                // Fade values are bucketed: 0 is None, anything up to 0.3 is Quick and anything
                // larger is Slow, so a value of 1.0 shows as Slow.
                rbFadeInQuick.IsChecked = !rbFadeInNone.IsChecked.Value && visualControl.FadeIn <= 0.3;
                rbFadeInSlow.IsChecked = !rbFadeInNone.IsChecked.Value && !rbFadeInQuick.IsChecked.Value;
                rbFadeOutNone.IsChecked = visualControl.FadeOut == 0.0;
                rbFadeOutQuick.IsChecked = !rbFadeOutNone.IsChecked.Value && visualControl.FadeOut <= 0.3;
                rbFadeOutSlow.IsChecked = !rbFadeOutNone.IsChecked.Value && !rbFadeOutQuick.IsChecked.Value;
                // Sound selection from the default list.
                if (visualControl.SoundSourcePath != null)
                {
                    // Selecting by value matches the Tag of each item; an unmatched path leaves
                    // SelectedIndex at -1.
                    cbxPlaySound.SelectedValue = visualControl.SoundSourcePath;
                    if (cbxPlaySound.SelectedIndex == -1)
                    {
                        // custom sound
                        cbxPlaySound.Items.Insert(0, CreateNewSoundItem(visualControl.SoundSourcePath));
                        cbxPlaySound.SelectedIndex = 0;
                        ComboHasCustomSound = true;
                    }
                }
                else
                {
                    cbxPlaySound.SelectedIndex = -1;
                }
                // The play-sound checkbox only reflects whether some sound ended up selected.
                cbPlaySound.IsChecked = cbxPlaySound.SelectedIndex != -1;

                updating = false;
            }
        }

        /// <summary>
        /// Game Sound Enable check box event.
        /// </summary>
        private void cbPlaySound_Click(object sender, RoutedEventArgs e)
        {
            // The updating flag stops handlers fired by SetControl from writing the same values
            // back to the control.
            if (visualControl == null || updating)
                return;
            
            this.UpdateControlSoundSource();

            // Any change to the sound choice stops a running preview so it cannot keep playing a
            // sound that is no longer chosen.
            this.CloseMediaPlayer();
        }

        /// <summary>
        /// Sound type selection changed event.
        /// </summary>
        private void cbxPlaySound_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (visualControl == null || updating)
                return;

            this.UpdateControlSoundSource();

            this.CloseMediaPlayer();
        }

        /// <summary>
        /// Updated the control's sound source path from the combobox.
        /// </summary>
        private void UpdateControlSoundSource()
        {
            // SoundSourcePath is set only when the box is checked and an item is selected;
            // otherwise it is cleared to null.
            if (cbPlaySound.IsChecked.Value && cbxPlaySound.SelectedIndex != -1)
                visualControl.SoundSourcePath = cbxPlaySound.SelectedValue as string;
            else 
                visualControl.SoundSourcePath = null;
        }

        /// <summary>
        /// Freeze Checkbox click event.
        /// </summary>
        private void cbFreezeVideo_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating)
                return;
            visualControl.FreezeFrames = cbFreezeVideo.IsChecked.Value;
            if (visualControl.FreezeFrames)
            {
                // Turning freeze on clears fixed overlay in both the checkbox and the control,
                // keeping the two options exclusive.
                cbFixedOverlay.IsChecked = false;
                visualControl.FixedOverlay = false;
            }
        }

        /// <summary>
        /// Fade Radiobuttons click event.
        /// </summary>
        private void rbFade_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating)
                return;
            if (sender == rbFadeInNone)
                visualControl.FadeIn = 0.0;
            else if (sender == rbFadeInQuick)
                visualControl.FadeIn = 0.3;
            else if (sender == rbFadeInSlow)
                visualControl.FadeIn = 2.0;
            else if (sender == rbFadeOutNone)
                visualControl.FadeOut = 0.0;
            else if (sender == rbFadeOutQuick)
                visualControl.FadeOut = 0.3;
            else if (sender == rbFadeOutSlow)
                visualControl.FadeOut = 2.0;
        }

        /// <summary>
        /// Initializes the mediaplayer used to test-play sounds.
        /// </summary>
        private void InitMediaPlayer()
        {
            if (mediaPlayer == null)
                mediaPlayer = new System.Windows.Media.MediaPlayer();
            // Reusing one player: Stop and Close end any previous preview before a new file is
            // opened.
            this.CloseMediaPlayer();
        }

        private void CloseMediaPlayer()
        {
            if (mediaPlayer != null)
            {
                mediaPlayer.Stop();
                mediaPlayer.Close();
            }
        }

        /// <summary>
        /// Sound test Play button click event.
        /// </summary>
        private void btnPlaySound_Click(object sender, RoutedEventArgs e)
        {
            this.InitMediaPlayer();
            try
            {
                string path = cbxPlaySound.SelectedValue as string;
                // The stored path may be a bare name, so it is resolved by SoundManager before
                // building the Uri; a null or relative path makes the Uri constructor throw, which
                // is logged below.
                SoundManager.UpdateSourcePath(ref path);
                mediaPlayer.Open(new Uri(path));
                mediaPlayer.Play();
            }
            catch (Exception Ex)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "In catch block");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), Ex);
            }
        }

        /// <summary>
        /// Visible property changed event handler.
        /// </summary>
        private void SideDialogWithButtons_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the panel stops any preview sound.
            this.CloseMediaPlayer();
        }

        /// <summary>
        /// Fixed overlay checkbox click event.
        /// </summary>
        private void cbFixedOverlay_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating)
                return;
            visualControl.FixedOverlay = cbFixedOverlay.IsChecked.Value;
            if (visualControl.FixedOverlay)
            {
                // Turning fixed overlay on clears freeze in both the checkbox and the control.
                cbFreezeVideo.IsChecked = false;
                visualControl.FreezeFrames = false;
            }
        }

        /// <summary>
        /// Opacity slider value changed event.
        /// </summary>
        private void slOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (visualControl == null || updating)
                return;
            // The slider works in 0..100 while the control's opacity is 0..1, e.g. 75 becomes
            // 0.75.
            visualControl.ObjectOpacity = slOpacity.Value / 100.0;            
        }

        /// <summary>
        /// Button click event for flipping the sticker horizontally.
        /// </summary>
        private void btnFlipHoriz_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating)
                return;
            // Negating the scale mirrors the image; clicking twice restores the original
            // orientation.
            visualControl.ImageScaleX *= -1.0;
        }

        /// <summary>
        /// Button click event for flipping the sticker vertically.
        /// </summary>
        private void btnFlipVert_Click(object sender, RoutedEventArgs e)
        {
            if (visualControl == null || updating)
                return;
            visualControl.ImageScaleY *= -1.0;
        }

        /// <summary>
        /// Slider mouse press event for positioning the handle over the mouse position.
        /// </summary>
        private void slider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Slider slider = sender as Slider;
            // Maps the click to a value, treating 5 pixels at each end as padding; e.g. x=55 on a
            // 110-wide slider with Maximum 100 gives round(50/100*100)=50.
            Double newValue = Math.Round(((e.GetPosition(slider).X - 5.0) / (slider.ActualWidth - 10.0)) * slider.Maximum);
            // Clamped to 0..Maximum because clicks inside the padding give values outside the
            // range.
            slider.Value = Math.Max(0, Math.Min(newValue, slider.Maximum));
        }
    }
}
