namespace BBCustomControls
{
    /// <summary>
    /// Position chosen in a BBEdgeSelector: the corners and edge centres, row by row. Stored as an int in the settings.
    /// </summary>
    public enum BBEdgeSelectorEdge
    {
        LeftTop,
        CenterTop,
        RightTop,
        LeftCenter,
        RightCenter,
        LeftBottom,
        CenterBottom,
        RightBottom
    }
}
