/*
 * Failed is -1 and Success is 0, so the default value is Success; the rest run 1 to 3.
 */
namespace PelnoRo.Visual
{
  public enum VisualObjectEditResult
  {
    Failed = -1,
    Success = 0,
    Cancel = 1,
    FreezeFrameIntersect = 2,
    SoundError = 3,
  }
}
