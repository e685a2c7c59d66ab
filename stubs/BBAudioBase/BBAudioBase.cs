// Stand-in for the native BBAudioBase audio device layer (TAudioNotificator, TAudioDevice,
// VISTA_AUDIO_ENDPOINT, the ASIO driver list and the Module1 calls of BBAudioCore), compiled into
// BBAudioCore.dll. It reports no audio endpoints and no ASIO devices unless BBAudioBaseDevices is given
// some, tells every live notificator when an endpoint is added, keeps the level each device is set
// to, and captures and measures no sound.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BBAudioCore
{
    /// <summary>
    /// Native endpoint record, 8200 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8200)]
    public unsafe struct VISTA_AUDIO_ENDPOINT
    {
        [FieldOffset(0)] public fixed char DeviceName[1024];
        [FieldOffset(2048)] public fixed char SourceName[1024];
        [FieldOffset(4096)] public fixed char SourceFullName[1024];
        [FieldOffset(6144)] public fixed char SourceId[1024];
        [FieldOffset(8192)] public int WaveId;
        [FieldOffset(8196)] public int ComponentType;
    }

    /// <summary>
    /// Native device notificator, 16 bytes: the handle of the BBAudio it reports to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct TAudioNotificator
    {
        public IntPtr pUserData;
    }

    /// <summary>
    /// Native audio device, 136 bytes: the number of the device whose level it keeps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 136)]
    public struct TAudioDevice
    {
        public int i32Device;
        public int i32Type;
        public int i32LeftChannel;
        public int i32RightChannel;
    }

    /// <summary>
    /// The devices the stand-in reports.
    /// </summary>
    public static class BBAudioBaseDevices
    {
        internal class TEndpoint
        {
            public bool bCaptureDevice;
            public string DeviceName, SourceName, SourceFullName, SourceId;
            public int WaveId, ComponentType;
        }

        internal static readonly List<TEndpoint> Endpoints = new List<TEndpoint>();

        internal static readonly List<KeyValuePair<BBAsioDevice, string[]>> AsioDevices = new List<KeyValuePair<BBAsioDevice, string[]>>();

        internal static readonly List<IntPtr> Notificators = new List<IntPtr>();

        /// <summary>
        /// Adds an endpoint and reports it as added to every notificator.
        /// </summary>
        public static unsafe void AddEndpoint(bool bCaptureDevice, string DeviceName, string SourceName, string SourceFullName, string SourceId, int WaveId, int ComponentType)
        {
            List<IntPtr> notificators;
            lock (Endpoints)
            {
                Endpoints.Add(new TEndpoint { bCaptureDevice = bCaptureDevice, DeviceName = DeviceName, SourceName = SourceName, SourceFullName = SourceFullName, SourceId = SourceId, WaveId = WaveId, ComponentType = ComponentType });
                notificators = new List<IntPtr>(Notificators);
            }
            foreach (IntPtr p in notificators)
            {
                BBAudio audio = (BBAudio)BBAudioUtils.PointerToObject(((TAudioNotificator*)p)->pUserData.ToPointer());
                fixed (char* pwcSourceId = SourceId)
                {
                    audio.NotifyCallback(BBAudioNotifyKind.Added, pwcSourceId, &bCaptureDevice);
                }
            }
        }

        /// <summary>
        /// Adds an ASIO device with the names of its input channels.
        /// </summary>
        public static void AddAsioDevice(string SourceId, string DeviceName, params string[] Channels)
        {
            lock (Endpoints)
                AsioDevices.Add(new KeyValuePair<BBAsioDevice, string[]>(new BBAsioDevice { SourceId = SourceId, DeviceName = DeviceName }, Channels));
        }
    }

    internal static unsafe class Module1
    {
        private static readonly List<string> DeviceNames = new List<string>();

        private static readonly Dictionary<string, double> Levels = new Dictionary<string, double>();

        public static void* @new(uint ui32Size)
        {
            return malloc(ui32Size);
        }

        public static void delete(void* p, uint ui32Size)
        {
            free(p);
        }

        public static void* malloc(uint ui32Size)
        {
            byte* p = (byte*)Marshal.AllocHGlobal((int)ui32Size);
            for (uint i = 0; i < ui32Size; i++)
                p[i] = 0;
            return p;
        }

        public static void free(void* p)
        {
            Marshal.FreeHGlobal((IntPtr)p);
        }

        private static void Copy(string s, char* pwcBuffer, int i32Size)
        {
            int n = Math.Min(s == null ? 0 : s.Length, i32Size - 1);
            for (int i = 0; i < n; i++)
                pwcBuffer[i] = s[i];
            pwcBuffer[n] = '\0';
        }

        public static void TAudioNotificator_TAudioNotificator(TAudioNotificator* p, void* pUserData)
        {
            p->pUserData = (IntPtr)pUserData;
            lock (BBAudioBaseDevices.Endpoints)
                BBAudioBaseDevices.Notificators.Add((IntPtr)p);
        }

        public static void TAudioNotificator_TAudioNotificator__1(TAudioNotificator* p)
        {
            lock (BBAudioBaseDevices.Endpoints)
                BBAudioBaseDevices.Notificators.Remove((IntPtr)p);
        }

        public static uint TAudioNotificator_EnumerateAudioEndpoints(bool bCaptureDevice)
        {
            lock (BBAudioBaseDevices.Endpoints)
                return (uint)BBAudioBaseDevices.Endpoints.FindAll(e => e.bCaptureDevice == bCaptureDevice).Count;
        }

        public static void TAudioNotificator_GetAudioEndpoints(VISTA_AUDIO_ENDPOINT* pEndpoints, bool bCaptureDevice, int i32Count)
        {
            List<BBAudioBaseDevices.TEndpoint> endpoints;
            lock (BBAudioBaseDevices.Endpoints)
                endpoints = BBAudioBaseDevices.Endpoints.FindAll(e => e.bCaptureDevice == bCaptureDevice);
            for (int i = 0; i < i32Count && i < endpoints.Count; i++)
            {
                Copy(endpoints[i].DeviceName, pEndpoints[i].DeviceName, 1024);
                Copy(endpoints[i].SourceName, pEndpoints[i].SourceName, 1024);
                Copy(endpoints[i].SourceFullName, pEndpoints[i].SourceFullName, 1024);
                Copy(endpoints[i].SourceId, pEndpoints[i].SourceId, 1024);
                pEndpoints[i].WaveId = endpoints[i].WaveId;
                pEndpoints[i].ComponentType = endpoints[i].ComponentType;
            }
        }

        public static void TAudioDevice_TAudioDevice(TAudioDevice* p, char* pwcDeviceName, int i32Type, int i32LeftChannel, int i32RightChannel)
        {
            string name = i32Type + ":" + new string(pwcDeviceName);
            lock (Levels)
            {
                if (!Levels.ContainsKey(name))
                {
                    Levels[name] = 1.0;
                    DeviceNames.Add(name);
                }
                p->i32Device = DeviceNames.IndexOf(name);
            }
            p->i32Type = i32Type;
            p->i32LeftChannel = i32LeftChannel;
            p->i32RightChannel = i32RightChannel;
        }

        public static void TAudioDevice_TAudioDevice__1(TAudioDevice* p) { }

        public static double TAudioDevice_GetLevel(TAudioDevice* p)
        {
            lock (Levels)
                return Levels[DeviceNames[p->i32Device]];
        }

        public static void TAudioDevice_SetLevel(TAudioDevice* p, double dLevel)
        {
            lock (Levels)
                Levels[DeviceNames[p->i32Device]] = dLevel;
        }

        public static void TAudioDevice_StopSoundMeter(TAudioDevice* p) { }

        public static void TAudioDevice_StopSoundLevel(TAudioDevice* p) { }

        public static uint TAsio_EnumerateDevices()
        {
            lock (BBAudioBaseDevices.Endpoints)
                return (uint)BBAudioBaseDevices.AsioDevices.Count;
        }

        public static void TAsio_GetDevices(VISTA_AUDIO_ENDPOINT* pDevices, int i32Count)
        {
            lock (BBAudioBaseDevices.Endpoints)
                for (int i = 0; i < i32Count && i < BBAudioBaseDevices.AsioDevices.Count; i++)
                {
                    Copy(BBAudioBaseDevices.AsioDevices[i].Key.DeviceName, pDevices[i].DeviceName, 1024);
                    Copy(BBAudioBaseDevices.AsioDevices[i].Key.SourceId, pDevices[i].SourceId, 1024);
                }
        }

        /// <summary>
        /// Loads the driver; returns its input channel count, 0 when there is no such device.
        /// </summary>
        public static int TAsio_LoadDevice(char* pwcSourceId, int i32Timeout)
        {
            lock (BBAudioBaseDevices.Endpoints)
                foreach (KeyValuePair<BBAsioDevice, string[]> d in BBAudioBaseDevices.AsioDevices)
                    if (d.Key.SourceId == new string(pwcSourceId))
                        return d.Value.Length;
            return 0;
        }

        public static void TAsio_GetChannelName(char* pwcSourceId, uint ui32Index, char* pwcBuffer, int i32Size)
        {
            lock (BBAudioBaseDevices.Endpoints)
                foreach (KeyValuePair<BBAsioDevice, string[]> d in BBAudioBaseDevices.AsioDevices)
                    if (d.Key.SourceId == new string(pwcSourceId))
                        Copy(d.Value[ui32Index], pwcBuffer, i32Size);
        }
    }
}
