using System.Windows;
using BBLogLibraryCore;
using BBUtils;

namespace PelnoRo
{
  /// <summary>
  /// Implicit values follow declaration order; reordering changes their numbers.
  /// </summary>
  public enum CaptureEventKind
  {
    Rename,
    Delete,
    OpenFolder,
    ShareYoutube,
    ShareFacebook,
    ShareTwitch,
    Back,
    Edit,
    StarSwitch,
    ExportMP4,
    ExportGIF,
    AddVideo,
    FullscreenSwitch,
    JoinVideoTest
  }
}
