/*
 * Keeps secret settings in an encrypted file rather than plain XML. Save serializes to memory,
 * encrypts the bytes and hands them to the shared WriteFile, and Load decrypts them through Read.
 * Save and Load must be given the same key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Settings that hold secrets. The file is encrypted for the current user with the key the
  /// caller passes (the hardware id), so it does not load under another key.
  /// </summary>
  public class BBSecureSettings : BBSettings
  {
    private const string FileName = "SecureSettings.dat";

    public string StreamingCustomKey { get; set; } = "";

    public static BBSecureSettings Load(string key)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      string path = GetPath(FileName);
      // Any failure, including a damaged main file, a damaged .bak copy or decryption under a
      // different key, ends in a new object, so the secret then reads as empty.
      BBSecureSettings settings = Read(path, key) ?? Read(Path.ChangeExtension(path, ".bak"), key) ?? new BBSecureSettings();
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return settings;
    }

    public void Save(string key, bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      using (MemoryStream ms = new MemoryStream())
      {
        new XmlSerializer(typeof(BBSecureSettings)).Serialize(ms, this);
        // The key's UTF-8 bytes are the optional entropy of the Windows data protection call, so
        // only the same user with the same key can read the file back.
        byte[] data = ProtectedData.Protect(ms.ToArray(), Encoding.UTF8.GetBytes(key), DataProtectionScope.CurrentUser);
        WriteFile(GetPath(FileName), data, checkLoad ? (Func<string, bool>)(tmp => Read(tmp, key) != null) : null);
      }
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    private static BBSecureSettings Read(string path, string key)
    {
      if (!File.Exists(path))
      {
        return null;
      }
      try
      {
        // A wrong key, damaged bytes or bad XML all throw here and are logged as a failed load.
        byte[] data = ProtectedData.Unprotect(File.ReadAllBytes(path), Encoding.UTF8.GetBytes(key), DataProtectionScope.CurrentUser);
        using (MemoryStream ms = new MemoryStream(data))
        {
          return (BBSecureSettings)new XmlSerializer(typeof(BBSecureSettings)).Deserialize(ms);
        }
      }
      catch (Exception ex)
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "Failed to load {0}", path);
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
        return null;
      }
    }
  }
}
