/*
 * Turns a byte count into a size string by picking the largest 1024-based unit whose value is at
 * least 1, rounding it, and filling that unit's resource format string with the number.
 */
using System;

namespace PelnoRo
{
    public class BradeVanUtils
    {
        public static string GetFileSizeString(long size)
        {
            double newSize;
            string units;
            if (size / (1024.0 * 1024.0 * 1024.0) >= 1.0)
            {
                newSize = size / (1024.0 * 1024.0 * 1024.0);
                units = Properties.Resources.label_Gb;
            }
            else if (size / (1024.0 * 1024.0) >= 1.0)
            {
                newSize = size / (1024.0 * 1024.0);
                units = Properties.Resources.label_Mb;
            }
            else if (size / 1024.0 >= 1.0)
            {
                newSize =size / 1024.0;
                units = Properties.Resources.label_Kb;
            }
            else
            {
                newSize = size;
                units = Properties.Resources.label_Bytes;
            }
            // Values of 10 or more round to whole numbers and smaller ones to one decimal; 1536
            // bytes gives 1.5 Kb, and 13,000,000 bytes (12.4 Mb) gives 12.
            if (newSize >= 10)
                newSize = Math.Round(newSize);
            else
                newSize = Math.Round(newSize, 1);
            // Avoid of having decimal when it is integer.
            if (newSize - Math.Truncate(newSize) > 0)
                return string.Format(units, string.Format("{0:0.0}", newSize));
            else
                return string.Format(units, Convert.ToInt64(newSize));
        }
    }
}
