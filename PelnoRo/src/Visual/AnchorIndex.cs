namespace PelnoRo.Visual
{
  /// <summary>
  /// Index into the corner anchors of a control, in the clockwise order CreateAnchors builds
  /// them from the top-left corner.
  /// </summary>
  public enum AnchorIndex
  {
    LeftTop = 0,
    RightBottom = 2
  }
}
