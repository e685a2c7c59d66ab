using PrideVex;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IxdeRix
{
    /// <summary>
    /// Finds vertical and horizontal lines (window borders, frames) on a screenshot, so a selection
    /// can snap to them. A line is an edge between two neighbouring pixels whose brightness differs
    /// by more than the threshold, unbroken for at least the minimum length (or the whole searched
    /// range when that is shorter). The bitmap is read in the constructor and may be disposed
    /// afterwards.
    /// </summary>
    public class VertHoriLinesOnBitmap
    {
        private readonly int width;
        private readonly int height;
        private readonly int minLineLength;
        // [y * width + x]: edge between pixels x - 1 and x of row y
        private readonly bool[] vertEdges;
        // [y * width + x]: edge between pixels y - 1 and y of column x
        private readonly bool[] horiEdges;

        public VertHoriLinesOnBitmap(Bitmap screenshot, byte threshold, int minLineLength)
        {
            width = screenshot.Width;
            height = screenshot.Height;
            this.minLineLength = minLineLength;

            int[] pixels = new int[width * height];
            BitmapData data = screenshot.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
            }
            finally
            {
                screenshot.UnlockBits(data);
            }

            byte[] brightness = new byte[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                int c = pixels[i];
                brightness[i] = (byte)((((c >> 16) & 0xFF) * 299 + ((c >> 8) & 0xFF) * 587 + (c & 0xFF) * 114) / 1000);
            }

            vertEdges = new bool[pixels.Length];
            horiEdges = new bool[pixels.Length];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = y * width + x;
                    if (x > 0)
                        vertEdges[i] = Math.Abs(brightness[i] - brightness[i - 1]) > threshold;
                    if (y > 0)
                        horiEdges[i] = Math.Abs(brightness[i] - brightness[i - width]) > threshold;
                }
            }
        }

        /// <summary>
        /// Column of a vertical line within x ± span running over top..bottom, or x when none is
        /// found. changed becomes true when a line is found.
        /// </summary>
        public int GetVerticalLine(int x, int top, int bottom, VertHoriLinesAlign align, int span, ref bool changed)
        {
            return FindLine(x, top, bottom, align, span, width, height, (pos, along) => vertEdges[along * width + pos], ref changed);
        }

        /// <summary>
        /// Row of a horizontal line within y ± span running over left..right, or y when none is
        /// found. changed becomes true when a line is found.
        /// </summary>
        public int GetHorizontalLine(int y, int left, int right, VertHoriLinesAlign align, int span, ref bool changed)
        {
            return FindLine(y, left, right, align, span, height, width, (pos, along) => horiEdges[pos * width + along], ref changed);
        }

        /// <summary>
        /// Left takes the first line of the span (a selection's right or bottom border then stops
        /// before it), Right the last one (a left or top border then starts after it), any other
        /// value the nearest.
        /// </summary>
        private int FindLine(int pos, int from, int to, VertHoriLinesAlign align, int span, int posCount, int alongCount, Func<int, int, bool> isEdge, ref bool changed)
        {
            from = Math.Max(from, 0);
            to = Math.Min(to, alongCount);
            int needed = Math.Min(minLineLength, to - from);
            int found = -1;
            for (int p = Math.Max(pos - span, 1); needed > 0 && p <= Math.Min(pos + span, posCount - 1); p++)
            {
                int run = 0;
                int longest = 0;
                for (int a = from; a < to; a++)
                {
                    run = isEdge(p, a) ? run + 1 : 0;
                    longest = Math.Max(longest, run);
                }
                if (longest < needed)
                    continue;
                if (align == VertHoriLinesAlign.Left)
                {
                    found = p;
                    break;
                }
                if (align == VertHoriLinesAlign.Right || found < 0 || Math.Abs(p - pos) < Math.Abs(found - pos))
                    found = p;
            }
            if (found < 0)
                return pos;
            changed = true;
            return found;
        }
    }
}
