using System.Collections.Generic;
using System.Reflection;
using BBLogLibraryCore;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// The library of recordings and screenshots, kept in the settings folder.
  /// </summary>
  public class BBRecordsList
  {
    private const string FileName = "RecordsList.xml";

    public List<BBRecordingInfo> files = new List<BBRecordingInfo>();

    /// <summary>
    /// Removes every entry of path.
    /// </summary>
    public void Remove(string path)
    {
      files.RemoveAll(x => x.Path == path);
    }

    public static BBRecordsList Load()
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
      BBRecordsList list = (BBRecordsList)BBSettings.Load(FileName, typeof(BBRecordsList));
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, {0} files", list.files.Count);
      return list;
    }

    public void Save(bool checkLoad)
    {
      BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} files", files.Count);
      BBSettings.Save(FileName, this, null, checkLoad);
      BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
    }
  }
}
