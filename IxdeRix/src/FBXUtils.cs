using System;
using BBGamesRecorderCore;

namespace IxdeRix
{
	class FBXUtils
	{
		/// <summary>
		/// Returns true only if the enum member carries a HardwareAttribute with IsHardware set. A
		/// value that is not a named member has no field, so GetField returns null and this throws.
		/// </summary>
		public static bool GetEnumHardware(System.Enum value)
		{
			HardwareAttribute[] attributes = (HardwareAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(HardwareAttribute), false);
			return attributes.Length > 0 && attributes[0].IsHardware;
		}
	}
}
