/*
 * Fourteen distinct event values, followed by eight aliases such as FullscreenToggle and Remove
 * that reuse an earlier member's number, so each alias compares equal to that member.
 */
using System.Windows;
using BBLogLibraryCore;

namespace PelnoRo
{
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
    JoinVideoTest,
    FullscreenToggle = FullscreenSwitch,
    MergeVideos = JoinVideoTest,
    ToggleFavorite = StarSwitch,
    Remove = Delete,
    UploadFacebook = ShareFacebook,
    UploadYouTube = ShareYoutube,
    UploadTwitch = ShareTwitch,
    EditStart = Edit
  }
}
