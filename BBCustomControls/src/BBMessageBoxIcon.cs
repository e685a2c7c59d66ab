namespace BBCustomControls
{
    /// <summary>
    /// Icon of a BBDialog. Info is another spelling of Information; Success shows no icon.
    /// </summary>
    public enum BBMessageBoxIcon
    {
        None,
        Asterisk,
        Exclamation,
        Hand,
        Information,
        Error,
        Stop,
        Question,
        Warning,
        Success,
        Info = Information
    }
}
