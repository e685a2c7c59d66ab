using System;
using System.Runtime.InteropServices;

namespace IxdeRix
{
    /// <summary>
    /// WINTRUST_FILE_INFO of WinVerifyTrust: the file path (and optional subject GUID) in
    /// unmanaged memory, freed by Dispose.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class WINTRUST_FILE_INFO : IDisposable
    {
        private uint cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
        private IntPtr pszFilePath;
        private IntPtr hFile = IntPtr.Zero;
        private IntPtr pgKnownSubject = IntPtr.Zero;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            pszFilePath = Marshal.StringToCoTaskMemUni(fileName);
            // Guid.Empty means no known subject, so the pointer stays null.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, false);
            }
        }

        public void Dispose()
        {
            if (pszFilePath != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(pszFilePath);
                pszFilePath = IntPtr.Zero;
            }
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pgKnownSubject);
                pgKnownSubject = IntPtr.Zero;
            }
        }
    }

    /// <summary>
    /// WINTRUST_DATA of WinVerifyTrust for one file, with no UI and no revocation check.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_DATA
    {
        private uint cbStruct;
        private IntPtr pPolicyCallbackData;
        private IntPtr pSIPClientData;
        private UiChoice dwUIChoice;
        private RevocationCheckFlags fdwRevocationChecks;
        private UnionChoice dwUnionChoice;
        private IntPtr pInfoStruct;
        private StateAction dwStateAction;
        private IntPtr hWVTStateData;
        private IntPtr pwszURLReference;
        private TrustProviderFlags dwProvFlags;
        private UIContext dwUIContext;

        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            pPolicyCallbackData = IntPtr.Zero;
            pSIPClientData = IntPtr.Zero;
            dwUIChoice = UiChoice.NoUI;
            fdwRevocationChecks = RevocationCheckFlags.None;
            dwUnionChoice = UnionChoice.File;
            // The file info is copied into unmanaged memory, which WinVerifyTrust reads through
            // this pointer.
            pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            Marshal.StructureToPtr(fileInfo, pInfoStruct, false);
            dwStateAction = StateAction.Ignore;
            hWVTStateData = IntPtr.Zero;
            pwszURLReference = IntPtr.Zero;
            dwProvFlags = TrustProviderFlags.Safer;
            dwUIContext = UIContext.Execute;
        }
    }

    /// <summary>
    /// Owns one block of unmanaged memory and frees it with the method it was allocated with.
    /// </summary>
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr pointer;
        private readonly AllocMethod method;

        public UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            this.method = method;
            pointer = ptr;
        }

        public static explicit operator IntPtr(UnmanagedPointer ptr)
        {
            return ptr.pointer;
        }

        public void Dispose()
        {
            if (pointer == IntPtr.Zero)
                return;
            if (method == AllocMethod.HGlobal)
                Marshal.FreeHGlobal(pointer);
            else
                Marshal.FreeCoTaskMem(pointer);
            pointer = IntPtr.Zero;
        }
    }
}
