/*
 * Replaces the RichTextBox caret with a Border named "Caret" found in the control's visual tree.
 * The border is shown on focus and hidden when focus is lost. UpdateCaret moves it to the caret
 * position on focus, selection change and resize. CaretWidth and CaretScaleX are only stored here
 * for a style or template to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using PrideVex;

namespace BBCustomControls
{
    /// <summary>
    /// BBRichTextBox
    /// </summary>
    public class BBRichTextBox : RichTextBox
    {
        public static readonly DependencyProperty CaretWidthProperty = DependencyProperty.Register("CaretWidth", typeof(double), typeof(BBRichTextBox), new PropertyMetadata(1.0));
        public static readonly DependencyProperty CaretScaleXProperty = DependencyProperty.Register("CaretScaleX", typeof(double), typeof(BBRichTextBox), new PropertyMetadata(1.0));

        public double CaretWidth
        {
            get { return (double)GetValue(CaretWidthProperty); }
            set { SetValue(CaretWidthProperty, value); }
        }
        public double CaretScaleX
        {
            get { return (double)GetValue(CaretScaleXProperty); }
            set { SetValue(CaretScaleXProperty, value); }
        }

        public BBRichTextBox()
        {
            this.SizeChanged += BBRichTextBox_SizeChanged;
        }

        void BBRichTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCaret();
        }



        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // The border is looked up by name on every call, so without it these handlers do
            // nothing.
            var caret = BBUtils.FindChild<Border>(this, "Caret");
            if (caret != null)
                caret.Visibility = System.Windows.Visibility.Visible;

            UpdateCaret();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            var caret = BBUtils.FindChild<Border>(this, "Caret");
            if (caret != null)
                caret.Visibility = System.Windows.Visibility.Hidden;
        }
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);

            UpdateCaret();
        }

        private void UpdateCaret()
        {
            var caret = BBUtils.FindChild<Border>(this, "Caret");
            if (caret != null)
            {
                // GetCharacterRect returns an empty rect with infinite coordinates when layout is
                // not ready. Each infinite part is skipped, so the caret keeps its previous place
                // or height. Only the Left and Top margins are replaced, and Right and Bottom are
                // kept.
                var newPos = this.CaretPosition.GetCharacterRect(System.Windows.Documents.LogicalDirection.Forward);
                var prevMargin = caret.Margin;

                if (!Double.IsInfinity(newPos.Left))
                    prevMargin.Left = newPos.Left;
                if (!Double.IsInfinity(newPos.Top))
                    prevMargin.Top = newPos.Top;

                caret.Margin = prevMargin;
                if (!Double.IsInfinity(newPos.Height))
                    caret.Height = newPos.Height;

            }
        }
    }

}
