/*
 * Shows a list of text box templates that the user can click or drag onto the canvas. Each list
 * entry pairs a template with its display settings: Item1 is stored as Tag and later cloned, and
 * Item2 only sets how the entry looks. A left press is held in textLocked until the next move,
 * which raises DragItem, or release, which raises ClickItem. Both produce a 400x300 item with font
 * size 60.
 */
using BBLogLibraryCore;
using PelnoRo.Visual;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PelnoRo
{
    public partial class SideDialogTextBoxList : SideDialogWithButtons
    {
        /// <summary>
        /// Set on press and cleared by the first move or release, so each press raises a single
        /// event.
        /// </summary>
        private bool textLocked;

        #region Constructor

        public SideDialogTextBoxList() : base(SideDialogButtons.Close)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            InitializeComponent();
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        #endregion Constructor

        /// <summary>
        /// Replaces all entries; Item1 is the object later cloned into the canvas item, and Item2
        /// only sets what the list entry shows.
        /// </summary>
        public void UpdateList(List<Tuple<VOTextBox,VOTextBox>> items)
        {
            pnlTextBoxes.Children.Clear();
            foreach (var it in items)
            {
                var item = new VOTextBoxControl
                {
                    IsListMode = true,
                    IsEditMode = false,
                    Tag = it.Item1
                };
                item.SetProperties(it.Item2);
                item.UpdateDefaultSettings();
                item.HorizontalAlignment = HorizontalAlignment.Stretch;
                item.Margin = new Thickness(11, 5, 11, 5);
                item.PreviewMouseLeftButtonDown += TextBox_PreviewMouseLeftButtonDown;
                item.PreviewMouseLeftButtonUp += TextBox_PreviewMouseLeftButtonUp;
                item.PreviewMouseMove += TextBox_PreviewMouseMove;

                pnlTextBoxes.Children.Add(item);
            }
        }

        private void TextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            textLocked = true;
            e.Handled = true;
        }

        /// <summary>
        /// Clears a pending press when the host needs to, for example after a press that never got
        /// its release.
        /// </summary>
        public void Reset()
        {
            textLocked = false;
        }

        private void TextBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (textLocked)
            {
                textLocked = false;
                var item = CreateItemData(sender as VOTextBoxControl);
                RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.DragItem, item);
            }
            e.Handled = true;
        }

        private void TextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (textLocked)
            {
                textLocked = false;
                var item = CreateItemData(sender as VOTextBoxControl);
                RaiseSideDialogEvent(PlayFxDialogEventKind.FormCustom, PlayFxDialogListEventKind.ClickItem, item);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Example: a pointer at x=100 on a 200-wide entry becomes 100*400/200 = 200 on the 400x300
        /// item. The font size is changed on the clone, not on the Tag template.
        /// </summary>
        private PlayFxDialogListItemData CreateItemData(VOTextBoxControl textBox)
        {
            Size newSize = new Size(400, 300);
            var offset = Mouse.GetPosition(textBox);
            offset.X *= newSize.Width / textBox.ActualWidth;
            offset.Y *= newSize.Height / textBox.ActualHeight;

            VOTextBox vo = (textBox.Tag as VOTextBox).Clone() as VOTextBox;
            vo.FontSize = 60;
            return new PlayFxDialogListItemData
            {
                vObject = vo,
                mouseOffset = offset,
                size = newSize
            };
        }
    }
}
