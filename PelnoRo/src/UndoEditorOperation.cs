/*
 * Internal enum: Undefined is 0, then SlowMo, FreezeFrames, Timelapse as 1 to 3.
 */
using BBLogLibraryCore;

namespace PelnoRo
{
  internal enum UndoEditorOperation
  {
    Undefined = 0,
    SlowMo = 1,
    FreezeFrames = 2,
    Timelapse = 3
  }
}
