using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// Success is 0; every other value is a failure reason.
  /// </summary>
  public enum RevertResult
  {
    Success,
    NoProject,
    OriginalFileLocked,
    ProjectFolderLocked
  }
}
