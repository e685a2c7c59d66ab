namespace BBCustomControls
{
    /// <summary>
    /// Result of a BBDialog. Cancel is the zero value, so a dialog closed without a button click reports Cancel.
    /// Ok is another spelling of OK.
    /// </summary>
    public enum BBDialogResult
    {
        Cancel,
        OK,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Close,
        Install,
        Ok = OK
    }
}
