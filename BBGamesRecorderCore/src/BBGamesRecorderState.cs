namespace BBGamesRecorderCore
{
  /// <summary>
  /// States raised by the recorder, followed by the states the program records for crash reports.
  /// States are stored as numbers in the crash file, and only states below FM_CANCELING are
  /// reported there, so new members go before FM_CANCELING and existing ones keep their values.
  /// </summary>
  public enum BBGamesRecorderState
  {
    Disabled,
    Idle,
    Warmup,
    InstallHookProcess,
    Recording,
    BBGamesRecorderState_Paused,
    TimelimitReached,
    FinishingState,
    FM_INITIALIZING,
    Init,
    UIInit,
    Exit,
    Recorder_,
    ScreenCapture_,
    SHOWINGIMAGE,
    SHOWINGVIDEO,
    EDITOR_IDLE,
    PLAYER_IDLE,
    IMAGEVIEWER_IDLE,
    ExportMP4,
    YouTubeUploadOngoing,
    VideoEditing,
    VideoEditSlomo,
    VideoEditTimelapse,
    VideoEditFreeze,
    VideoEditTrim,
    VideoEditExport,
    VideoEditExportGif,
    FM_CANCELING,
    FM_STOPPED,
    FM_IDLE = Idle,
    FM_RECORDING = Recording,
    BBGamesRecorderState_Recording = Recording
  }
}
