/*
 * Keeps two lists of audio file paths. One comes from a Sounds folder beside the executable and
 * the other from a Sounds folder under the custom data path. Each is filled by scanning only the
 * top level of its folder for .wav, .mp3, .wma and .aac files. Both lists are XmlIgnore, so Save
 * does not write them, and the constructor rebuilds them from disk through Reset. AddCustomSound
 * copies a file in under a free name and adds it to the list. DeleteCustomSound sends the file to
 * the Recycle Bin and removes it from the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using Microsoft.VisualBasic.FileIO;

namespace PelnoRo.Sound
{
  public class SoundSettings : BBSettings
  {
    /// <summary>
    /// IsAllowed compares these against a lower-cased extension, so each entry must be lower-case
    /// and start with the dot.
    /// </summary>
    private static readonly string[] AllowedFiles = { ".wav", ".mp3", ".wma", ".aac" };

    /// <summary>
    /// Полный путь списка default звуков
    /// </summary>
    [XmlIgnore]
    public List<string> DefaultSoundList { get; private set; }

    /// <summary>
    /// Список путей пользовательских звуков
    /// </summary>
    [XmlIgnore]
    public List<string> CustomSoundList { get; private set; }

    public SoundSettings()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      DefaultSoundList = new List<string>();
      CustomSoundList = new List<string>();
      Reset();

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    public void Reset()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      ResetDefaultSounds();
      ResetCustomSounds();

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    /// <summary>
    /// Получить путь папки со стандартными звуками
    /// </summary>
    public static string GetDefaultSoundsFolder()
    {
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sounds");
    }

    /// <summary>
    /// Загрузка пути к стандартным звукам
    /// </summary>
    public void ResetDefaultSounds()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      EnumSoundFolder(GetDefaultSoundsFolder(), DefaultSoundList);

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    /// <summary>
    /// Получить путь папки с пользовательскими звуками
    /// </summary>
    public static string GetCustomSoundsFolder()
    {
      return Path.Combine(GetCustomDataPath(), "Sounds");
    }

    /// <summary>
    /// Загрузка путей к пользовательским звукам
    /// </summary>
    public void ResetCustomSounds()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      EnumSoundFolder(GetCustomSoundsFolder(), CustomSoundList);

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    /// <summary>
    /// Поиск звуков по папке, рекурсивно обходить подпапки не требуется
    /// </summary>
    private void EnumSoundFolder(string path, List<string> list)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      try
      {
        // Clearing first means a missing folder leaves an empty list and an exception part-way
        // leaves a partial one; exceptions are logged, not rethrown.
        list.Clear();
        if (Directory.Exists(path))
          foreach (var file in Directory.GetFiles(path))
            if (IsAllowed(file))
              list.Add(file);
      }
      catch (Exception ex)
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
      }

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }


    /// <summary>
    /// Проверка файла по разрешенным для композитора аудио-расширениям
    /// </summary>
    public static bool IsAllowed(string file)
    {
      // Lower-casing lets .MP3 and .mp3 both pass.
      string ext = Path.GetExtension(file).ToLower();
      return AllowedFiles.FirstOrDefault(x => x == ext) != null;
    }

    /// <summary>
    /// Копируем файл в папку пользовательских звуков
    /// Возвращаем путь полученный при копировании
    /// </summary>
    public string AddCustomSound(string path)
    {
      // Creates the folder on first use; an existing folder is left as it is.
      Directory.CreateDirectory(GetCustomSoundsFolder());

      string soundName = Path.GetFileName(path);
      string customSoundPath = Path.Combine(GetCustomSoundsFolder(), soundName);

      // If song.mp3 already exists, song_1.mp3 is tried, then song_2.mp3, until a free name is
      // found.
      int count = 1;
      while (File.Exists(customSoundPath))
        customSoundPath = Path.Combine(GetCustomSoundsFolder(), Path.GetFileNameWithoutExtension(soundName) + "_" + (count++) + Path.GetExtension(soundName));

      // If the copy throws, the exception reaches the caller and the list stays unchanged, because
      // Add runs only after a successful copy.
      File.Copy(path, customSoundPath);
      CustomSoundList.Add(customSoundPath);

      return customSoundPath;
    }

    public bool IsCustomSound(string path)
    {
      // Exact, case-sensitive match against the stored full paths.
      return CustomSoundList.Any(x => x == path);
    }

    /// <summary>
    /// Полный путь нужно передавать
    /// </summary>
    public void DeleteCustomSound(string path)
    {
      try
      {
        // OnlyErrorDialogs lets the shell show error dialogs; any exception is logged and the path
        // is still removed from the list below.
        if (File.Exists(path))
          FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
      }
      catch (Exception ex)
      {
        BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block");
        BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
      }
      CustomSoundList.Remove(path);
    }

    public void Save()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      BBSettings.Save(BBConst.EditorSoundSettingsFileName, this);

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }

    public static SoundSettings Load()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

      // The cast throws if BBSettings.Load returns an object of another type.
      SoundSettings cnf = (SoundSettings)BBSettings.Load(BBConst.EditorSoundSettingsFileName, typeof(SoundSettings));

      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");

      return cnf;
    }
  }
}
