/*
 * Six distinct outcomes; crSuccess, Finished and OK equal Success, Failure equals Failed, and
 * Cancel equals Cancelled.
 */
using System.Windows;
using BBLogLibraryCore;
using System.Windows.Controls;

namespace PelnoRo
{
  public enum CommandResult
  {
    Success,
    Cancelled,
    Failed,
    NotEnoughSpace,
    FailedProjectIsEmpty,
    FailedCorruptProject,
    crSuccess = Success,
    Finished = Success,
    OK = Success,
    Failure = Failed,
    Cancel = Cancelled
  }
}
