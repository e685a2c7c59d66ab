using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// Implicit values in declaration order; inserting members shifts later ones.
  /// </summary>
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
    CrashStatInfo
  }
}
