/*
 * Checks a file's Authenticode signature through WinVerifyTrust in Wintrust.dll. The action GUID
 * and the trust data are copied into unmanaged memory, and the using blocks free that memory after
 * the call.
 */
using System;
using System.Runtime.InteropServices;

namespace IxdeRix
{
    internal static class AuthenticodeTools
    {
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);

        private static uint WinVerifyTrust(string fileName)
        {
            // WINTRUST_ACTION_GENERIC_VERIFY_V2 is the action that verifies a file against the
            // system's trust policy.
            Guid wintrust_action_generic_verify_v2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint result = 0;
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA wtd = new WINTRUST_DATA(fileInfo);
                IntPtr pGuid = (IntPtr)guidPtr;
                IntPtr pWVTData = (IntPtr)wvtDataPtr;
                Marshal.StructureToPtr(wintrust_action_generic_verify_v2, pGuid, true);
                Marshal.StructureToPtr(wtd, pWVTData, true);
                // A zero window handle passes no parent window. The status is stored so that it
                // can be returned after the unmanaged buffers are released.
                result = WinVerifyTrust(IntPtr.Zero, pGuid, pWVTData);
            }
            return result;
        }

        public static bool IsTrusted(string fileName)
        {
            // Only a zero status counts as trusted, so every non-zero code yields false.
            return WinVerifyTrust(fileName) == 0;
        }
    }
}
