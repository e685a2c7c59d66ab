namespace BBGamesRecorderCore.WPFBugFixes
{
  /// <summary>
  /// Workarounds for WPF faults; none is needed by the program now.
  /// </summary>
  public static class BBWPFBugFixes
  {
  }
}

namespace BBGamesRecorderCore.ReplayManager
{
  /// <summary>
  /// Layouts of the replay manager; none is used by the program now.
  /// </summary>
  public static class Tlayouts
  {
  }
}

namespace BBGamesRecorderCore
{
  /// <summary>
  /// Base of the editor's visual objects; the editor uses its own PelnoRo.Visual.VOBase.
  /// </summary>
  public class VisualObjectBase
  {
  }
}
