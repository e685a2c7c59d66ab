using System;
using System.Runtime.InteropServices;

namespace IxdeRix
{
    /// <summary>
    /// Reads what Windows Forms' Screen does not tell: the monitor's name and the ratio of its
    /// real pixels to the pixels Screen.Bounds reports.
    /// </summary>
    public static class ScreenInterrogatory
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        private const int HORZRES = 8;
        private const int VERTRES = 10;
        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Name of the monitor attached to the screen's display device; empty when Windows gives
        /// none.
        /// </summary>
        public static string DeviceFriendlyName(System.Windows.Forms.Screen screen)
        {
            var device = new DISPLAY_DEVICE();
            device.cb = Marshal.SizeOf(device);
            // Index 0 under the adapter's device name is the monitor on that output.
            if (EnumDisplayDevices(screen.DeviceName, 0, ref device, 0))
                return device.DeviceString;
            return "";
        }

        /// <summary>
        /// X and Y factors from Screen.Bounds pixels to the screen's real pixels; 1 when the
        /// process sees real pixels or the device cannot be asked.
        /// </summary>
        public static System.Windows.Point GetScale(System.Windows.Forms.Screen screen)
        {
            IntPtr hdc = CreateDC("DISPLAY", screen.DeviceName, null, IntPtr.Zero);
            if (hdc == IntPtr.Zero)
                return new System.Windows.Point(1, 1);
            try
            {
                return new System.Windows.Point((double)GetDeviceCaps(hdc, DESKTOPHORZRES) / GetDeviceCaps(hdc, HORZRES),
                    (double)GetDeviceCaps(hdc, DESKTOPVERTRES) / GetDeviceCaps(hdc, VERTRES));
            }
            finally
            {
                DeleteDC(hdc);
            }
        }
    }
}
