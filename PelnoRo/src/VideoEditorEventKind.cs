/*
 * Nine distinct event values, then six aliases, such as AddNewRecordingInfo for NewClip and
 * BBGamesRecorderState for CrashStatInfo, that share those numbers.
 */
using BBLogLibraryCore;

namespace PelnoRo
{
  public enum VideoEditorEventKind
  {
    Close,
    NewClip,
    UpdateRecording,
    EditRecording,
    StatAction,
    OperationStart,
    OperationEnd,
    UpdateOutFilePath,
    CrashStatInfo,
    AddNewRecordingInfo = NewClip,
    NewRecordingAdded = UpdateRecording,
    UpdatedOutFilePath = UpdateOutFilePath,
    OpenVideoEditor = EditRecording,
    ShareAnalyticsAction = StatAction,
    BBGamesRecorderState = CrashStatInfo
  }
}
