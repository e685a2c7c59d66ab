using System;
using System.Windows;

namespace PelnoRo.Visual
{
    /// <summary>
    /// Snap lines in video pixels: the video edges and the edges of the other objects shown at the
    /// current time (VisualManager.GetSnappingGrid).
    /// </summary>
    public class VisualSnappingGrid
    {
        public double[] VerticalLines { get; set; }
        public double[] HorizontalLines { get; set; }

        /// <summary>
        /// Gives the vertical line nearest to p.X and the horizontal line nearest to p.Y, each only
        /// when it lies within threshold; otherwise x and y are left as they are.
        /// </summary>
        public void GetLines(Point p, double threshold, ref double? x, ref double? y)
        {
            double? nearest = GetNearest(VerticalLines, p.X, threshold);
            if (nearest.HasValue)
                x = nearest;
            nearest = GetNearest(HorizontalLines, p.Y, threshold);
            if (nearest.HasValue)
                y = nearest;
        }

        private static double? GetNearest(double[] lines, double value, double threshold)
        {
            double? res = null;
            if (lines != null)
            {
                foreach (double line in lines)
                {
                    double dist = Math.Abs(line - value);
                    if (dist <= threshold && (res == null || dist < Math.Abs(res.Value - value)))
                        res = line;
                }
            }
            return res;
        }
    }
}
