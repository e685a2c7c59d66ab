/*
 * Holds the editor and player options and stores them as EditorSettings.xml through the BBSettings
 * load and save helpers, which fall back to the .bak copy and then to these defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Settings of the video editor and player.
  /// </summary>
  public class BBEditorSettings : BBSettings
  {
    private const string FileName = "EditorSettings.xml";

    /// <summary>
    /// The default is worked out when the object is built, from the user's Documents folder at that
    /// time; a saved value replaces it on load.
    /// </summary>
    public string ProjectsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), BBConst.AppNameLong, "Projects");
    public bool EditAutoSave { get; set; } = true;
    public int MasterVolume { get; set; } = 100;

    /// <summary>
    /// Messages the user asked not to be shown again.
    /// </summary>
    public List<BBMessageKind> HiddenMessages { get; set; } = new List<BBMessageKind>();

    public bool DoShowMessage(BBMessageKind kind)
    {
      return !HiddenMessages.Contains(kind);
    }

    public void ShowMessage(BBMessageKind kind, bool show)
    {
      // Removing first keeps each kind listed once: calling ShowMessage(kind, false) twice leaves
      // one entry, and ShowMessage(kind, true) clears it.
      HiddenMessages.Remove(kind);
      if (!show)
      {
        HiddenMessages.Add(kind);
      }
    }

    public static BBEditorSettings Load()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      // The cast holds because the base Load deserializes or creates exactly the type passed.
      BBEditorSettings settings = (BBEditorSettings)Load(FileName, typeof(BBEditorSettings));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return settings;
    }

    public void Save(bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      Save(FileName, this, null, checkLoad);
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }
  }
}
