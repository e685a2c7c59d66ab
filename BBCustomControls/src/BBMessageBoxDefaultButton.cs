namespace BBCustomControls
{
    /// <summary>
    /// Button of a BBDialog that takes the focus first.
    /// </summary>
    public enum BBMessageBoxDefaultButton
    {
        Button1,
        Button2,
        Button3
    }
}
