using System.Reflection;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Settings with no page in the program; set by editing the file.
  /// </summary>
  public class BBHiddenSettings : BBSettings
  {
    private const string FileName = "HiddenSettings.xml";

    public bool UseTestInstallHookErrorDlg { get; set; } = false;

    public static BBHiddenSettings Load()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      BBHiddenSettings settings = (BBHiddenSettings)Load(FileName, typeof(BBHiddenSettings));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
      return settings;
    }
  }
}
