/*
 * Declares the enumerations for licence state and type, for the actions reported as usage and edit
 * statistics, and for the editor messages a user can hide.
 */
namespace BBGamesRecorderCore
{
  public enum BBLicenceStates
  {
    FreeTier,
    Active,
    Pastdue,
    Blocked
  }

  public enum BBLicenceType
  {
    Subscription,
    Lifetime
  }

  /// <summary>
  /// Sent to the web service by name.
  /// </summary>
  public enum UsageStatAction
  {
    /// <summary>
    /// Because members are sent by name, renaming one changes the text the service receives, while
    /// reordering or inserting members does not.
    /// </summary>
    EditAddSound,
    EditAddSticker,
    EditorRedo,
    EditorUndo,
    EffectFreeze,
    EffectSlowMo,
    EffectTimelapse,
    ExportMP4,
    ExportMP4Editor,
    ExportMP4WithLogo,
    ExportSaveAsGif,
    ExportSaveAsMp4,
    ExportSaveAsWatermarkedGif,
    ExportSaveAsWatermarkedMp4,
    FacebookUpload,
    FacebookUploadSuccess,
    FacebookUploadSuccessWithWatermark,
    FreezeControlAddMarker,
    FreezeControlCustomSoundAdd,
    FreezeControlCustomStickerAdd,
    FreezeControlFreeze,
    FreezeControlFreezevideoStickerAdd,
    FreezeControlFreezevideoTextboxAdd,
    FreezeControlPanelSoundClone,
    FreezeControlPanelStickerClone,
    FreezeControlPanelTexboxClone,
    FreezeControlSaveClip,
    FreezeControlSelect,
    FreezeControlSlowMo,
    FreezeControlSoundAdd,
    FreezeControlSoundAddOrChange,
    FreezeControlStickerAdd,
    FreezeControlTexboxAdd,
    FreezeControlTimelapse,
    Markers,
    StartEdit,
    TwitchUpload,
    TwitchUploadSuccess,
    TwitchUploadSuccessWithWatermark,
    UsageStatsInstallHookError,
    YouTubeUpload,
    YouTubeUploadSuccess,
    YouTubeUploadSuccessWithWatermark,
    action_fullscreenmode_recordings
  }

  /// <summary>
  /// Sent to the web service by name.
  /// </summary>
  public enum EditStatCreateAction
  {
    RecordStop,
    Modified,
    Trim
  }

  /// <summary>
  /// Values are saved by name in BBEditorSettings.HiddenMessages, so renaming a member makes
  /// XmlSerializer reject a saved file that still holds the old name. The editor settings then fall
  /// back to the .bak file or to defaults.
  /// </summary>
  public enum BBMessageKind
  {
    MessageKindUndo,
    MessageKindScreenshot,
    MessageKindWatermark
  }
}
