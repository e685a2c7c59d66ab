namespace BBCustomControls
{
    /// <summary>
    /// Button set of a BBDialog. Ok, OkCancel and Yes_No are other spellings of OK, OKCancel and YesNo.
    /// </summary>
    public enum BBMessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel,
        Close,
        Ok = OK,
        OkCancel = OKCancel,
        Yes_No = YesNo
    }
}
