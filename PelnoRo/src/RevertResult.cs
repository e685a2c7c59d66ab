/*
 * Success is zero; the three other values give a reason the revert failed.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum RevertResult
  {
    Success,
    NoProject,
    OriginalFileLocked,
    ProjectFolderLocked
  }
}
