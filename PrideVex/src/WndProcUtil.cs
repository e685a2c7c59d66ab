/*
 * Turns window messages for one WPF window into .NET events: session lock and unlock, display
 * changes, DPI changes, presses of registered hotkeys, and arrival or removal of video capture
 * device interfaces. The constructor makes sure the window has a native handle, hooks WndProc into
 * its message stream and registers for session and capture-device notifications, so events start
 * flowing at once; Dispose undoes those two registrations. Hotkeys are registered separately
 * through RegisterHotkey, and each press comes back through WndProc as HotkeyPressed with the id
 * given at registration. Every event is raised synchronously from the hook on the window's thread.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace PrideVex
{
    public class WndProcUtil : IDisposable
    {
        /// <summary>
        /// EnsureHandle creates the native handle if it does not exist yet, so this helper can be
        /// built before the window is shown.
        /// </summary>
        public WndProcUtil(Window window)
        {
            interopHelper = new WindowInteropHelper(window);

            HwndSource hwndSource = HwndSource.FromHwnd(interopHelper.EnsureHandle());
            hwndSource.AddHook(WndProc);

            EnableRaisingEvents(true);
            RegisterDeviceNotification();
        }

        /// <summary>
        /// Session notifications are dropped only if they were registered, and the device
        /// unregister checks its own handle, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (registered == true)
            {
                EnableRaisingEvents(false);
            }
            UnregisterDeviceNotification();
        }

        /// <summary>
        /// A toggle guarded by registered: enabling twice, or disabling when not enabled, does
        /// nothing. The flag changes whenever the Win32 call is made, whatever that call returns.
        /// </summary>
        protected void EnableRaisingEvents(bool enable)
        {
            if (enable == true && registered == false)
            {
                BBUtils.WTSRegisterSessionNotification(interopHelper.EnsureHandle(), BBUtils.NOTIFY_FOR_THIS_SESSION);
                registered = true;
                return;
            }

            if (enable == false && registered == true)
            {
                BBUtils.WTSUnRegisterSessionNotification(interopHelper.EnsureHandle());
                registered = false;
            }
        }

        /// <summary>
        /// Asks Windows to send WM_DEVICECHANGE to this window for device interfaces in the capture
        /// category; it returns at once if a notification handle is already held.
        /// </summary>
        private void RegisterDeviceNotification()
        {
            if (notificationHandle != IntPtr.Zero)
            {
                return;
            }

            BBUtils.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new BBUtils.DEV_BROADCAST_DEVICEINTERFACE();
            // dbcc_size must be the marshalled size of the structure, which is also the size of
            // the unmanaged buffer allocated below. dbcc_name stays null because the filter
            // selects by class GUID.
            devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);
            devBroadcastDeviceInterface.dbcc_devicetype = BBUtils.DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_classguid = BBUtils.KSCATEGORY_CAPTURE;
            devBroadcastDeviceInterface.dbcc_reserved = 0;
            devBroadcastDeviceInterface.dbcc_name = null;

            IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.dbcc_size);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);

            // A zero result means registration failed; it is stored as is, so
            // UnregisterDeviceNotification later skips the unregister call.
            notificationHandle = BBUtils.RegisterDeviceNotification(interopHelper.EnsureHandle(),
                devBroadcastDeviceInterfaceBuffer,
                BBUtils.DeviceNotifyFlags.WindowHandle);
        }

        private void UnregisterDeviceNotification()
        {
            if (notificationHandle != IntPtr.Zero)
            {
                BBUtils.UnregisterDeviceNotification(notificationHandle);
            }
            notificationHandle = IntPtr.Zero;
        }

        /// <summary>
        /// The hook always returns IntPtr.Zero and never sets handled, so every message, including
        /// the ones acted on here, continues on to WPF and default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case BBUtils.WM_WTSSESSION_CHANGE:
                    {
                        // Only the lock and unlock codes in wParam are acted on; other session
                        // change codes are ignored.
                        if (wParam.ToInt32() == BBUtils.WTS_SESSION_LOCK)
                        {
                            OnSessionLock();
                        }
                        else if (wParam.ToInt32() == BBUtils.WTS_SESSION_UNLOCK)
                        {
                            OnSessionUnLock();
                        }
                    }
                    break;
                case BBUtils.WM_DISPLAYCHANGE:
                    {
                        OnDisplayChange();
                    }
                    break;
                case BBUtils.WM_DPICHANGED:
                    {
                        // wParam packs the new Y DPI in the high word and the X DPI in the low
                        // word. Masking keeps X, so 0x00900090 yields 0x90 = 144, and only that
                        // value is passed on.
                        int dpiX = wParam.ToInt32() & 0xFFFF;
                        OnDpiChanged(dpiX);
                    }
                    break;
                case BBUtils.WM_HOTKEY:
                    {
                        // wParam carries the id that was passed to RegisterHotkey.
                        OnHotkeyPressed(wParam.ToInt32());
                    }
                    break;
                case BBUtils.WM_DEVICECHANGE:
                    {
                        // wParam is the device event code; only arrival and remove-complete are
                        // handled, and every other code falls through.
                        switch ((int)wParam)
                        {
                            case BBUtils.DBT_DEVICEARRIVAL:
                                {
                                    // lParam is read as a device-interface broadcast, the same
                                    // structure type used for the filter at registration, only
                                    // when the header's device type says it is one.
                                    if (Marshal.ReadInt32(lParam, 4) != BBUtils.DBT_DEVTYP_DEVICEINTERFACE) break;
                                    BBUtils.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = (BBUtils.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(BBUtils.DEV_BROADCAST_DEVICEINTERFACE));
                                    OnVideoCaptureDeviceNotification(VideoCaptureDeviceNotificationType.Added, devBroadcastDeviceInterface.dbcc_name);
                                }
                                break;
                            case BBUtils.DBT_DEVICEREMOVECOMPLETE:
                                {
                                    // Offset 4 is the device-type field of the broadcast header,
                                    // which follows its 4-byte size field.
                                    if (Marshal.ReadInt32(lParam, 4) != BBUtils.DBT_DEVTYP_DEVICEINTERFACE) break;
                                    BBUtils.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = (BBUtils.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(BBUtils.DEV_BROADCAST_DEVICEINTERFACE));
                                    OnVideoCaptureDeviceNotification(VideoCaptureDeviceNotificationType.Removed, devBroadcastDeviceInterface.dbcc_name);
                                }
                                break;
                        }
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        #region DisplayChanged

        public event EventHandler<EventArgs> DisplayChanged;
        /// <summary>
        /// Raised with empty EventArgs, so handlers must query the new display state themselves.
        /// </summary>
        private void OnDisplayChange()
        {
            if (DisplayChanged != null)
            {
                DisplayChanged(this, new EventArgs());
            }
        }
        #endregion


        #region DpiChanged
        public event EventHandler<DpiChangedEventArgs> DpiChanged;
        private void OnDpiChanged(int dpi)
        {
            if (DpiChanged != null)
            {
                DpiChanged(this, new DpiChangedEventArgs(dpi));
            }
        }
        #endregion

        #region VideoCaptureDeviceNotification
        public event EventHandler<VideoCaptureDeviceNotificationEventArgs> VideoCaptureDeviceNotification;
        private void OnVideoCaptureDeviceNotification(VideoCaptureDeviceNotificationType type, string name)
        {
            if (VideoCaptureDeviceNotification != null)
            {
                VideoCaptureDeviceNotification(this, new VideoCaptureDeviceNotificationEventArgs(type, name));
            }
        }
        #endregion

        #region Session changed
        public event EventHandler<SessionNotificationEventArgs> SessionChanged;

        private void OnSessionLock()
        {
            if (SessionChanged != null)
            {
                SessionChanged(this, new SessionNotificationEventArgs(SessionNotification.Lock));
            }
        }

        private void OnSessionUnLock()
        {
            if (SessionChanged != null)
            {
                SessionChanged(this, new SessionNotificationEventArgs(SessionNotification.Unlock));
            }
        }
        #endregion

        #region Hot key support
        /// <summary>
        /// Builds the Win32 modifier mask from the gesture's WPF modifiers. Only Control, Shift and
        /// Alt are carried over, so Ctrl+Shift becomes MOD_CONTROL | MOD_SHIFT and any other flag
        /// is left out. It returns the Win32 result, which is false when, for example, another
        /// registration already holds the combination.
        /// </summary>
        public bool RegisterHotkey(int id, BBKeyGesture hotkey)
        {
            uint modifier = 0;
            if (hotkey.Modifiers.HasFlag(ModifierKeys.Control))
            {
                modifier |= BBUtils.MOD_CONTROL;
            }
            if (hotkey.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                modifier |= BBUtils.MOD_SHIFT;
            }
            if (hotkey.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                modifier |= BBUtils.MOD_ALT;
            }
            return BBUtils.RegisterHotKey(interopHelper.EnsureHandle(), id, modifier, hotkey.VKey);
        }

        /// <summary>
        /// Returns false if no hotkey with this id is registered for this window.
        /// </summary>
        public bool UnregisterHotkey(int id)
        {
            return BBUtils.UnregisterHotKey(interopHelper.EnsureHandle(), id);
        }

        public event EventHandler<HotkeyEventArgs> HotkeyPressed;
        private void OnHotkeyPressed(int id)
        {
            if (HotkeyPressed != null)
            {
                HotkeyPressed(this, new HotkeyEventArgs(id));
            }
        }
        #endregion

        /// <summary>
        /// registered tracks the session notification registration; notificationHandle is non-zero
        /// only while device notifications are registered.
        /// </summary>
        private bool registered = false;
        private IntPtr notificationHandle = IntPtr.Zero;
        private WindowInteropHelper interopHelper;
    }

    public class SessionNotificationEventArgs : EventArgs
    {
        public SessionNotificationEventArgs(SessionNotification notification)
        {
            _notification = notification;
            // The timestamp is local time taken when the args are built, which happens while the
            // window message is being handled.
            _timestamp = DateTime.Now;
        }

        public SessionNotification Notification
        {
            get { return _notification; }
        }

        public DateTime TimeStamp
        {
            get { return _timestamp; }
        }

        private SessionNotification _notification;
        private DateTime _timestamp;
    }

    public class HotkeyEventArgs : EventArgs
    {
        public HotkeyEventArgs(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    /// <summary>
    /// Dpi holds only the X-axis value taken from the message.
    /// </summary>
    public class DpiChangedEventArgs : EventArgs
    {
        public DpiChangedEventArgs(int dpi)
        {
            Dpi = dpi;
        }

        public int Dpi { get; private set; }
    }

    public class VideoCaptureDeviceNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// Name is the dbcc_name read from the device broadcast, and type tells whether the
        /// interface arrived or was removed.
        /// </summary>
        public VideoCaptureDeviceNotificationEventArgs(VideoCaptureDeviceNotificationType type, string name)
        {
            Type = type;
            Name = name;
        }

        public VideoCaptureDeviceNotificationType Type { get; private set; }
        public string Name { get; private set; }
    }
}
