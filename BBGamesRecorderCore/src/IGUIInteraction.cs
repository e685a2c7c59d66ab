using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// What the recorder may ask of the main window: the recordings on disk, the disk-space limit,
  /// full-screen recording and hotkey texts. Not visible to COM, so that the window's script
  /// interface stays its own.
  /// </summary>
  [ComVisible(false)]
  public interface IGUIInteraction
  {
    void ClearRecordingListAndCheckNewRecording();
    List<BBRecordingInfo> GetListOfTheLatestRecording();
    List<BBRecordingInfo> GetListOfFilesOnDiskWithoutLast();
    long GetSizeOfLast();
    int RemoveFilesOnDisk(long LimitGB, bool fake);
    void StartFullscreenRecording();
    void StopFullscreenRecording();
    string HotkeyToDisplayHotkey(string hotkey);
  }
}
