/*
 * Builds a machine identifier from hardware values read through WMI: the computer system product
 * UUID, the base board manufacturer, product and serial number, and the serial of the physical
 * disk that holds the system directory. These are concatenated in that order, encoded as ASCII and
 * hashed. Value turns an MD5 hash into a Guid, and LongValue folds a SHA-256 hash into a 64-bit
 * number. Each is computed on first read and then cached in a static field. A part that cannot be
 * read adds an empty string instead of throwing, so the ID is still built from the parts that
 * remain.
 */
namespace PrideVex {
  using System;
  using System.Data;
  using System.Security.Cryptography;
  using System.Reflection;
  using System.Text;
  using System.Management; 
  using BBLogLibraryCore;

  internal class BBHardwareId {
    /// <summary>
    /// Guid.Empty and 0 mean "not yet computed". A generated value equal to one of these would be
    /// generated again on every read.
    /// </summary>
    private static Guid _value = Guid.Empty;
    private static long _longValue = 0;

    // Public values
    internal static Guid Value {
      get {
        if( _value == Guid.Empty ) {
          _value = GenerateIdGuid();
        }
        return _value;
      }
    }

    private static Guid GenerateIdGuid() {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // MD5 yields 16 bytes, which is exactly the length the Guid byte-array constructor requires.
      Guid ret = new Guid(GenerateId(new MD5CryptoServiceProvider()));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    internal static long LongValue {
      get {
        if( _longValue == 0 ) {
          _longValue = GenerateIdLong();
        }
        return _longValue;
      }
    }

    private static long GenerateIdLong() {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      byte[] data = GenerateId(new SHA256CryptoServiceProvider());
      // The 32 SHA-256 bytes form four 8-byte words at offsets 0, 8, 16 and 24. The word at offset
      // 16 is left out, and the other three are combined with XOR.
      long values1 = BitConverter.ToInt64(data, 0);
      long values2 = BitConverter.ToInt64(data, 8);
      long values3 = BitConverter.ToInt64(data, 24); // Skip 16
      long ret = values1 ^ values2 ^ values3;
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    /// <summary>
    /// The returned length is the hash's size: 16 bytes for MD5, 32 for SHA-256. Changing any
    /// input, or the order in which the parts are joined, changes every ID derived from it.
    /// </summary>
    private static byte[] GenerateId(HashAlgorithm hash) { // 32 bytes
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      string val = csUUID() + baseId() + diskId();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Got val");
      BBLog.Info(MethodBase.GetCurrentMethod(), "Log1");
      // use ASCII so the string can also
      // treated as a IA5String in ASN.1
      ASCIIEncoding asciiEncoding = new ASCIIEncoding();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Log2");
      // ASCIIEncoding replaces each non-ASCII character with '?', so different non-ASCII
      // characters in WMI values hash the same.
      byte[] valueBytes = asciiEncoding.GetBytes(val);
      BBLog.Info(MethodBase.GetCurrentMethod(), "Log3");
      byte[] ret = hash.ComputeHash(valueBytes);
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    /// <summary>
    /// Get the processor ID
    /// </summary>
    private static string cpuId() {
      // Tries the Win32_Processor properties UniqueId, ProcessorId, Name and Manufacturer in that
      // order and keeps the first non-empty one. MaxClockSpeed is appended only when both UniqueId
      // and ProcessorId are empty. For example, if both are empty and Name is "X", the result is
      // "X" followed by the clock speed digits.
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      string ret = identifier("Win32_Processor", "UniqueId");
      BBLog.Info(MethodBase.GetCurrentMethod(), "Log1");
      if( ret == "" ) { // If no UniqueID, use ProcessorID
        BBLog.Info(MethodBase.GetCurrentMethod(), "Log2");
        ret = identifier("Win32_Processor", "ProcessorId");
        if( ret == "" ) { // If no ProcessorId, use Name
          BBLog.Info(MethodBase.GetCurrentMethod(), "Log3");
          ret = identifier("Win32_Processor", "Name");

          if( ret == "" ) { // If no Name, use Manufacturer
            BBLog.Info(MethodBase.GetCurrentMethod(), "Log4");
            ret = identifier("Win32_Processor", "Manufacturer");
          }
          BBLog.Info(MethodBase.GetCurrentMethod(), "Log5");
          // Add clock-speed for additional security
          ret += identifier("Win32_Processor", "MaxClockSpeed");
        }
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    /// <summary>
    ///  BIOS Identifier 
    /// </summary>
    private static string csUUID() {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      string ret = identifier("Win32_ComputerSystemProduct", "UUID");
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    /// <summary>
    ///  Base board identifier
    /// </summary>
    private static string baseId() {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // The three properties are trimmed and joined with no separator. The value comes from the
      // first board instance whose joined result is not empty.
      string ret = identifier("Win32_BaseBoard", "Manufacturer", "Product", "SerialNumber");
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return ret;
    }

    /// <summary>
    ///  Get System Drive ID
    /// </summary>
    private static string diskId() {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      try {
        BBLog.Info(MethodBase.GetCurrentMethod(), "Log1");
        using(ManagementClass mDrive = new ManagementClass("Win32_DiskDrive")) {
          BBLog.Info(MethodBase.GetCurrentMethod(), "Log2");
          ManagementObjectCollection mObcDriveInfo = mDrive.GetInstances();
          BBLog.Info(MethodBase.GetCurrentMethod(), "Log3");
          foreach(ManagementObject mObj in mObcDriveInfo) {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Log4");
            foreach(ManagementBaseObject mBo in mObj.GetRelated("Win32_DiskPartition")) { // Loop through each partition 
              BBLog.Info(MethodBase.GetCurrentMethod(), "Log5");
              foreach(ManagementBaseObject mBo1 in ((ManagementObject)mBo).GetRelated("Win32_LogicalDisk")) { // Loop through logical partitions
                BBLog.Info(MethodBase.GetCurrentMethod(), "Log6");
                // Get drive letter of the system drive
                string driveLetter = System.IO.Path.GetPathRoot(Environment.SystemDirectory).Trim('\\');
                // For example, a system directory of C:\Windows\system32 has the root C:\, which
                // is trimmed to C:. That is compared case-insensitively with each logical disk's
                // DeviceId, and on a match the serial of the enclosing physical disk is returned.
                BBLog.Info(MethodBase.GetCurrentMethod(), "Log7");
                // If it matches the disk letter of the current drive
                if( mBo1["DeviceId"].ToString().ToLower() == driveLetter.ToLower() ) {
                  BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with result");
                  // Return the serial number with whitespace trimmed.
                  return mObj["SerialNumber"].ToString().Trim();
                }
                BBLog.Info(MethodBase.GetCurrentMethod(), "Log8");
              }
            }
          }
        }
      } catch(Exception ex) {
        // Any WMI failure during the walk is logged, and the method then returns an empty string.
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with empty");
      return ""; // Doesn't have system drive ¯\_(ツ)_/¯ 
    }

    /// <summary>
    ///   Management classes give hot sauce from the hardware.
    /// </summary>
    private static string identifier(string wmiClass, params string[] wmiProperties) {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      try {
        BBLog.Info(MethodBase.GetCurrentMethod(), "Log1");
        ManagementClass mc = new ManagementClass(wmiClass);
        BBLog.Info(MethodBase.GetCurrentMethod(), "Log2");
        ManagementObjectCollection moc = mc.GetInstances();
        BBLog.Info(MethodBase.GetCurrentMethod(), "Log3");

        foreach(ManagementObject mo in moc) {
          BBLog.Info(MethodBase.GetCurrentMethod(), "Log4");
          try {
            // Properties are concatenated separately for each instance. A null or unknown property
            // throws here, and the inner catch logs it and moves on to the next instance.
            string ret = "";
            foreach(string property in wmiProperties) {
              ret += mo[property].ToString().Trim();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Log5");
            // An instance whose properties are all empty is skipped, so the first instance with a
            // non-empty result is used.
            if( ret != "" ) {
              BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with result");
              return ret;
            }
          } catch(Exception ex) {
            BBLog.Error(MethodBase.GetCurrentMethod(), "In foreach catch block");
            BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
          }
        }
      } catch(Exception ex) {
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with empty");
      // Reached when the class has no instances, when no instance gives a non-empty value, or when
      // the query itself fails.
      return "";
    }
  }
}
