/*
 * Two image formats, PNG and JPG; JPEG is an alias equal to JPG.
 */
using BBLogLibraryCore;
using BBCustomControls;

namespace PelnoRo
{
  public enum VideoEditorExportScreenshotFormat
  {
    PNG,
    JPG,
    JPEG = JPG
  }
}
