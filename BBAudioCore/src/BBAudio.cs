/*
 * Wraps native audio routines reached through Module1 in managed types. Static methods copy
 * endpoint and ASIO device lists out of native buffers into plain data objects. BBAudio and
 * BBAudioInfo each own one native object until Dispose clears their pointer. BBAudio hands its
 * native notificator a GCHandle pointer to itself, and device changes come back through
 * NotifyCallback, which raises Notify. BBAudioInfo forwards level reads and writes to its native
 * device and raises OnMeter and OnLevel from MeterCallback and LevelCallback.
 */
namespace BBAudioCore {
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	using BBLogLibraryCore;

	using System.Reflection;

	/// <summary>
	/// Holds one endpoint as copied by EnumerateAudioEndpoints; ToString returns SourceFullName.
	/// </summary>
	public class BBAudioEndpoint {
		public string DeviceName;
		public string SourceName;
		public string SourceFullName;
		public string SourceId;
		public UInt32 WaveId;
		public UInt32 ComponentType;

		public override string ToString() {
			return this.SourceFullName;
		}
	}

	public class BBAsioChannel {
		public string Name;
		/// <summary>
		/// Position passed to TAsio_GetChannelName, running from 0 up to the count that
		/// TAsio_LoadDevice returned.
		/// </summary>
		public uint Index;

		public override string ToString() {
			return this.Name;
		}
	}

	public class BBAsioDevice {
		public string SourceId;
		public string DeviceName;

		public override string ToString() {
			return "ASIO - " + this.DeviceName;
		}
	}

	public class BBAsioDeviceEx : BBAsioDevice {
		/// <summary>
		/// GetAsioDeviceData always sets this to a new list, which is empty when the load yields no
		/// channels.
		/// </summary>
		public List<BBAsioChannel> Channels;
	}

	public enum BBAudioNotifyKind {
		Added,
		Removed,
		Active,
		Disabled,
		NotPresent,
		Unplugged,
		DefaultChanged,
		VolumeChanged
	}

	public class BBAudioNotifyEventArgs : EventArgs {
		private BBAudioNotifyKind kind;
		private String deviceId;
		/// <summary>
		/// Null when the native report passed no capture flag; otherwise the true or false value
		/// read through its pointer.
		/// </summary>
		private System.Nullable<Boolean> captureDevice;

		public BBAudioNotifyKind Kind {
			get {
				return kind;
			}
			set {
				kind = value;
			}
		}

		public String DeviceId {
			get {
				return deviceId;
			}
			set {
				deviceId = value;
			}
		}

		public System.Nullable<Boolean> CaptureDevice {
			get {
				return captureDevice;
			}
			set {
				captureDevice = value;
			}
		}

		public override String ToString() {
			return string.Format("{{ Kind: {0}, DeviceId: {1}, IsCaptureDevice: {2} }}", Kind, DeviceId, CaptureDevice);
		}
	}

	public class BBAudio : IDisposable {
		/// <summary>
		/// Set in the constructor and set to null by ReleaseNotificator, so a second Dispose skips
		/// the native release.
		/// </summary>
		unsafe private TAudioNotificator* audioNotificator;
		/// <summary>
		/// Normal handle to this object; while it is allocated the instance cannot be collected,
		/// and its pointer is what the native notificator receives.
		/// </summary>
		private GCHandle selfHandle;
		private EventHandler<BBAudioNotifyEventArgs> notifyHandler;

		/// <summary>
		/// Creates the native notificator, which reports device changes through NotifyCallback with
		/// the handle of this object.
		/// </summary>
		unsafe public BBAudio() {
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
			// The handle must exist before the native object is built, because its pointer is
			// passed to the constructor call below.
			selfHandle = GCHandle.Alloc(this);
			// Allocates 16 bytes and constructs the notificator in place; ReleaseNotificator
			// deletes it with the same size.
			TAudioNotificator* value = (TAudioNotificator*)Module1.@new(16U);
			Module1.TAudioNotificator_TAudioNotificator(value, BBAudioUtils.ObjectToPointer(selfHandle));
			this.audioNotificator = value;
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
		}

		/// <summary>
		/// Lists the installed ASIO devices.
		/// </summary>
		unsafe public static List<BBAsioDevice> EnumerateAsioDevices() {
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
			List<BBAsioDevice> list = new List<BBAsioDevice>();
			// The count comes first so the buffer can hold one 8200-byte entry per device; a count
			// of zero or less returns an empty list without allocating.
			int count = (int)Module1.TAsio_EnumerateDevices();
			if (count > 0) {
				VISTA_AUDIO_ENDPOINT* devices = (VISTA_AUDIO_ENDPOINT*)Module1.malloc((uint)(count * 8200));
				Module1.TAsio_GetDevices(devices, count);
				for (int i = 0; i < count; i++) {
					list.Add(new BBAsioDevice {
						DeviceName = new string(devices[i].DeviceName),
						SourceId = new string(devices[i].SourceId)
					});
				}
				// The strings were already copied into managed objects, so the native buffer can
				// be freed here.
				Module1.free((void*)devices);
			}
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
			return list;
		}

		/// <summary>
		/// Loads an ASIO device and lists its input channels; an empty channel list means the device
		/// could not be loaded within the timeout.
		/// </summary>
		unsafe public static BBAsioDeviceEx GetAsioDeviceData(BBAsioDevice device, int timeout) {
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter", new object[0]);
			BBAsioDeviceEx deviceEx = new BBAsioDeviceEx {
				SourceId = device.SourceId,
				DeviceName = device.DeviceName,
				Channels = new List<BBAsioChannel>()
			};
			// One 1024-char buffer is reused for every channel, and the same size is passed to
			// TAsio_GetChannelName as the limit.
			char* name = stackalloc char[1024];
			// Pins SourceId so its character pointer stays valid across the native load and name
			// calls.
			fixed (char* sourceId = device.SourceId) {
				int count = Module1.TAsio_LoadDevice(sourceId, timeout);
				// The uint and int are compared as long, so a zero or negative count from
				// TAsio_LoadDevice runs no iterations and leaves Channels empty.
				for (uint i = 0; i < count; i++) {
					Module1.TAsio_GetChannelName(sourceId, i, name, 1024);
					deviceEx.Channels.Add(new BBAsioChannel {
						Name = new string(name),
						Index = i
					});
				}
			}
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
			return deviceEx;
		}

		protected virtual void OnNotify(BBAudioNotifyEventArgs e) {
			// Copies the delegate first, so a handler removed on another thread between the null
			// check and the call cannot lead to invoking null.
			EventHandler<BBAudioNotifyEventArgs> handler = this.notifyHandler;
			if (handler != null) {
				handler(this, e);
			}
		}

		unsafe private void ReleaseNotificator() {
			TAudioNotificator* value = this.audioNotificator;
			if (value != null) {
				// The native object is destroyed before selfHandle is freed, so the handle it
				// holds stays valid for as long as that object exists.
				Module1.TAudioNotificator_TAudioNotificator__1(value);
				Module1.delete((void*)value, 16U);
				this.audioNotificator = null;
			}

			// The IsAllocated guard lets this run again after an earlier release without freeing
			// the handle twice.
			if (selfHandle.IsAllocated) {
				selfHandle.Free();
			}
		}

		unsafe public static List<BBAudioEndpoint> EnumerateAudioEndpoints([MarshalAs(UnmanagedType.U1)] bool bCaptureDevice) {
			object[] array = new object[0];
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter", array);
			List<BBAudioEndpoint> list = new List<BBAudioEndpoint>();
			int count = (int)Module1.TAudioNotificator_EnumerateAudioEndpoints(bCaptureDevice);
			if (count > 0) {
				VISTA_AUDIO_ENDPOINT* endpoints = (VISTA_AUDIO_ENDPOINT*) Module1.malloc((uint)(count * 8200));
				Module1.TAudioNotificator_GetAudioEndpoints(endpoints, bCaptureDevice, count);
				// Repeats the outer count check; the loop below runs exactly count times.
				if (0 < count) {
					// entry points 4096 bytes into each 8200-byte record, so the four strings sit
					// at record offsets 0, 2048, 4096 and 6144, with WaveId at 8192 and
					// ComponentType at 8196. For the second record, entry is base + 12296 and
					// DeviceName is read from base + 8200.
					byte* entry = (byte*)endpoints + 4096;
					int remaining = count;
					while (true) {
						BBAudioEndpoint item = new BBAudioEndpoint {
							DeviceName = Marshal.PtrToStringUni((IntPtr)(entry - 4096)),
							SourceName = Marshal.PtrToStringUni((IntPtr)(entry - 2048)),
							SourceFullName = Marshal.PtrToStringUni((IntPtr)entry),
							WaveId = (UInt32)(*(int*)(entry + 4096)),
							ComponentType = (UInt32)(*(int*)(entry + 4100)),
							SourceId = Marshal.PtrToStringUni((IntPtr)(entry + 2048))
						};
						list.Add(item);
						entry += 8200;
						remaining--;
						if (remaining <= 0) {
							break;
						}
					}
				}
				Module1.free((void*)endpoints);
			}
			array = new object[0];
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit", array);
			return list;
		}

		public event EventHandler<BBAudioNotifyEventArgs> Notify {
			// Synchronized locks the instance during add and remove, so concurrent subscriptions
			// do not lose each other's Combine result.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				notifyHandler = (EventHandler<BBAudioNotifyEventArgs>)Delegate.Combine(notifyHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				notifyHandler = (EventHandler<BBAudioNotifyEventArgs>)Delegate.Remove(notifyHandler, value);
			}
		}

		[SpecialName]
		protected void raise_Notify(object sender, BBAudioNotifyEventArgs e) {
			EventHandler<BBAudioNotifyEventArgs> handler = this.notifyHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Receives native device-change reports; deviceId must point to a null-terminated string,
		/// and a null captureDevice means the report carries no capture flag.
		/// </summary>
		unsafe public void NotifyCallback(BBAudioNotifyKind kind, char* deviceId, bool* captureDevice) {
			BBAudioNotifyEventArgs e = new BBAudioNotifyEventArgs();
			e.Kind = kind;
			e.DeviceId = new string(deviceId);
			if (captureDevice == null) {
				e.CaptureDevice = null;
			}
			else {
				e.CaptureDevice = *captureDevice;
			}
			OnNotify(e);
		}

		/// <summary>
		/// Only the disposing path releases the native notificator; with false nothing is freed
		/// here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				ReleaseNotificator();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class BBAudioMeterEventArgs : EventArgs {
		private double meter;

		public double Meter {
			get {
				return meter;
			}
			set {
				meter = value;
			}
		}
	}

	public class BBAudioLevelEventArgs : EventArgs {
		private double level;

		public double Level {
			get {
				return level;
			}
			set {
				level = value;
			}
		}
	}

	public enum BBAudioInfoType {
		/// <summary>
		/// The AIT_ names alias the later members: AIT_Mic equals Capture (1), AIT_Render equals
		/// Render (2) and AIT_Mic_ASIO equals ASIO (3).
		/// </summary>
		AIT_Mic = Capture,
		AIT_Render = Render,
		AIT_Mic_ASIO = ASIO,
		Capture = 1,
		Render,
		ASIO
	}

	public partial class BBAudioInfo : IDisposable {
		unsafe private TAudioDevice* device;
		private EventHandler<BBAudioMeterEventArgs> meterHandler;
		private EventHandler<BBAudioLevelEventArgs> levelHandler;

		/// <summary>
		/// Builds the event args even when nobody is subscribed, then calls the handler snapshot
		/// with this object as sender.
		/// </summary>
		internal void MeterCallback(double meter) {
			EventHandler<BBAudioMeterEventArgs> handler = this.meterHandler;
			BBAudioMeterEventArgs e = new BBAudioMeterEventArgs {
				Meter = meter
			};
			if (handler != null) {
				handler(this, e);
			}
		}

		internal void LevelCallback(double level) {
			EventHandler<BBAudioLevelEventArgs> handler = this.levelHandler;
			BBAudioLevelEventArgs e = new BBAudioLevelEventArgs {
				Level = level
			};
			if (handler != null) {
				handler(this, e);
			}
		}

		unsafe protected double GetLevel() {
			return Module1.TAudioDevice_GetLevel(device);
		}

		unsafe protected void SetLevel(double level) {
			Module1.TAudioDevice_SetLevel(device, level);
		}

		/// <summary>
		/// Passes 0 for both further arguments of the four-argument constructor.
		/// </summary>
		public BBAudioInfo(string DeviceName, BBAudioInfoType DeviceType)
			: this(DeviceName, DeviceType, 0, 0) {
		}

		unsafe private void ReleaseDevice() {
			TAudioDevice* value = this.device;
			if (value != null) {
				Module1.TAudioDevice_TAudioDevice__1(value);
				// Deletes 136 bytes after the destructor call; setting the field to null makes
				// later ReleaseDevice calls do nothing.
				Module1.delete((void*)value, 136U);
				this.device = null;
			}
		}

		unsafe public void StopSoundMeter() {
			Module1.TAudioDevice_StopSoundMeter(device);
		}

		unsafe public void StopSoundLevel() {
			Module1.TAudioDevice_StopSoundLevel(device);
		}

		/// <summary>
		/// Makes the same native calls as GetLevel and SetLevel, exposed publicly.
		/// </summary>
		unsafe public double Level {
			get {
				return Module1.TAudioDevice_GetLevel(device);
			}
			set {
				Module1.TAudioDevice_SetLevel(device, value);
			}
		}

		public event EventHandler<BBAudioMeterEventArgs> OnMeter {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				meterHandler = (EventHandler<BBAudioMeterEventArgs>)Delegate.Combine(meterHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				meterHandler = (EventHandler<BBAudioMeterEventArgs>)Delegate.Remove(meterHandler, value);
			}
		}

		[SpecialName]
		protected void raise_OnMeter(object sender, BBAudioMeterEventArgs e) {
			EventHandler<BBAudioMeterEventArgs> handler = this.meterHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		public event EventHandler<BBAudioLevelEventArgs> OnLevel {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				levelHandler = (EventHandler<BBAudioLevelEventArgs>)Delegate.Combine(levelHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				levelHandler = (EventHandler<BBAudioLevelEventArgs>)Delegate.Remove(levelHandler, value);
			}
		}

		[SpecialName]
		protected void raise_OnLevel(object sender, BBAudioLevelEventArgs e) {
			EventHandler<BBAudioLevelEventArgs> handler = this.levelHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Only the disposing path releases the native device; with false the pointer is left as it
		/// is.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
			if (disposing) {
				ReleaseDevice();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class BBAudioUtils {
		unsafe public static void* ObjectToPointer(GCHandle handle) {
			// Gives the raw pointer of an existing handle without allocating; the handle's owner
			// still frees it, as ReleaseNotificator does for selfHandle.
			return GCHandle.ToIntPtr(handle).ToPointer();
		}

		unsafe public static void* ObjectToPointer(object obj) {
			// Allocates a new Normal handle on each call; the object cannot be collected until
			// that handle is freed, which nothing in this class does, so the caller owns it.
			return GCHandle.ToIntPtr(GCHandle.Alloc(obj)).ToPointer();
		}

		/// <summary>
		/// Turns a pointer made by ObjectToPointer back into its target; the handle stays
		/// allocated.
		/// </summary>
		unsafe public static object PointerToObject(void* ptr) {
			IntPtr ptr2 = new IntPtr(ptr);
			GCHandle handle = GCHandle.FromIntPtr(ptr2);
			return handle.Target;
		}
	}
}
