/*
 * Places a play-effects dialog above the editor toolbar and remembers its measured size for
 * GetCenterBottomPoint and for dialogs aligned over it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
	public class PlayFxDialog : PlayFxDialogBase
	{
        public Point GetCenterBottomPoint()
        {
            return this.PointToScreen(new Point(lastWidth / 2, lastHeight)); 
        }

		public override void UpdateMargins(PlayFxDialogBase AlignOverControl = null, bool CenterOnSelection = false)
		{
            base.UpdateMargins(AlignOverControl, CenterOnSelection);

            var ed = DataContext as VideoEditor;

            // A dialog that has never been laid out has zero width, so it is measured at its
            // desired size first.
            if (ActualWidth == 0)
            {
                Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                Arrange(new Rect(new Point(0, 0), DesiredSize));
            }

			double cntLeft;
			var p = ed.btnTimelineScaleDecrease.TranslatePoint(new Point(0, 0), ed);

			if (AlignOverControl == null)
                if (CenterOnSelection && ed.timeline.SelectionUIWidth > 0)
                    cntLeft = ed.timeline.SelectionUILeft + ed.timeline.SelectionUIWidth / 2;
			    else
                    cntLeft = p.X - ActualWidth / 2;
			else
				cntLeft = AlignOverControl.Margin.Left + AlignOverControl.lastWidth / 2;

			// Clamps the left edge between 0 and 12 px left of the scale-decrease button: button X
			// 800, width 300, anchor 650 gives min(488, 500) = 488.
			double Left = Math.Min(p.X - 12 - ActualWidth, Math.Max(0, cntLeft - ActualWidth / 2));

			Margin = new Thickness(Left, 0, 0, 3 - ed.gridToolBar.ActualHeight);

            lastWidth = ActualWidth;
            lastHeight = ActualHeight;
		}
	}
}
