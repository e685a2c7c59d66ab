namespace BBAudioCore {
	using System;
	using System.Reflection;

	using BBLogLibraryCore;

	public partial class BBAudioInfo {
		/// <summary>
		/// Opens the native device by name (empty for the default device of the type); for ASIO the
		/// channels are the left and right input channel indexes.
		/// </summary>
		unsafe public BBAudioInfo(string DeviceName, BBAudioInfoType DeviceType, int LeftChannel, int RightChannel) {
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}, {1}", DeviceName, DeviceType);
			TAudioDevice* value = (TAudioDevice*)Module1.@new(136U);
			fixed (char* name = DeviceName) {
				Module1.TAudioDevice_TAudioDevice(value, name, (int)DeviceType, LeftChannel, RightChannel);
			}
			this.device = value;
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit", new object[0]);
		}
	}
}
