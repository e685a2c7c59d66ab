using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Base of the settings classes. Settings are XML files (XmlSerializer) in the user's
  /// application data folder. A file is written to a .tmp file first; the previous file is kept
  /// as .bak and is read when the file itself can not be loaded.
  /// </summary>
  public class BBSettings
  {
    /// <summary>
    /// Full path of a file in the settings folder.
    /// </summary>
    public static string GetPath(string name)
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), BBConst.CompanyName, BBConst.AppNameLongNS, name);
    }

    /// <summary>
    /// Folder of the data the user adds (sounds, stickers, downloaded encoders).
    /// </summary>
    public static string GetCustomDataPath()
    {
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BBConst.CompanyName, BBConst.AppNameLongNS);
    }

    public static object Load(string fileName, Type type)
    {
      return Load(fileName, type, null);
    }

    /// <summary>
    /// Loads an object of type from fileName in dir (the settings folder when dir is null). With
    /// no readable file, a new object with its defaults is returned.
    /// </summary>
    public static object Load(string fileName, Type type, string dir)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}", fileName);

      string path = dir == null ? GetPath(fileName) : Path.Combine(dir, fileName);
      object obj = ReadFile(path, type) ?? ReadFile(Path.ChangeExtension(path, ".bak"), type) ?? Activator.CreateInstance(type);

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return obj;
    }

    public static void Save(string fileName, object obj)
    {
      Save(fileName, obj, null, false);
    }

    /// <summary>
    /// Saves obj to fileName in dir (the settings folder when dir is null). With checkLoad the
    /// written file replaces the old one only if it loads back.
    /// </summary>
    public static void Save(string fileName, object obj, string dir, bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter {0}", fileName);

      string path = dir == null ? GetPath(fileName) : Path.Combine(dir, fileName);
      using (MemoryStream ms = new MemoryStream())
      {
        new XmlSerializer(obj.GetType()).Serialize(ms, obj);
        WriteFile(path, ms.ToArray(), checkLoad ? (Func<string, bool>)(tmp => ReadFile(tmp, obj.GetType()) != null) : null);
      }

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    /// <summary>
    /// Writes data to path through path.tmp, keeping the previous file as path.bak. When check is
    /// given and fails on the .tmp file, the old file stays.
    /// </summary>
    protected static void WriteFile(string path, byte[] data, Func<string, bool> check)
    {
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      string tmp = Path.ChangeExtension(path, ".tmp");
      File.WriteAllBytes(tmp, data);
      if (check != null && !check(tmp))
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "Written file does not load: {0}", tmp);
        return;
      }
      if (File.Exists(path))
      {
        File.Replace(tmp, path, Path.ChangeExtension(path, ".bak"));
      }
      else
      {
        File.Move(tmp, path);
      }
    }

    private static object ReadFile(string path, Type type)
    {
      if (!File.Exists(path))
      {
        return null;
      }
      try
      {
        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          return new XmlSerializer(type).Deserialize(fs);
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
