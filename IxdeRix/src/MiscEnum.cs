/*
 * Declares a COM-visible callback interface and the enumerations used for feedback, account,
 * close, web, upload and splash states, plus internal value sets for memory allocation and trust
 * checking.
 */
namespace IxdeRix
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM clients bind to this interface through the fixed GUID, so changing it breaks any client
    /// already bound to it. Each call passes a command name and its parameters as a single string.
    /// </summary>
    [Guid("CC95656C-CDED-4977-ADDC-AF72B253ACB4")]
    [ComVisible(true)]
    public interface IFBXWebComm
    {
        void OnWebCommand(string command, string jsonParams);
    }

    public enum FBX_FeedbackKind
    {
        Other,
        RecordProblem,
        OverlayProblem,
        DontRecordNow
    }

    internal enum AllocMethod
    {
        HGlobal = 0,
        CoTaskMem = 1
    }

    internal enum RevocationCheckFlags
    {
        None = 0,
        WholeChain = 1
    }

    internal enum StateAction
    {
        Ignore = 0,
        Verify = 1,
        Close = 2,
        AutoCache = 3,
        AutoCacheFlush = 4
    }

    /// <summary>
    /// Each value is a distinct power of two, so members can be combined with bitwise OR. The enum
    /// has no [Flags] attribute, so ToString on a combined value prints the number.
    /// </summary>
    internal enum TrustProviderFlags
    {
        UseIE4Trust = 1,
        NoIE4Chain = 2,
        NoPolicyUsage = 4,
        RevocationCheckNone = 0x10,
        RevocationCheckEndCert = 0x20,
        RevocationCheckChain = 0x40,
        RecovationCheckChainExcludeRoot = 0x80,
        Safer = 0x100,
        HashOnly = 0x200,
        UseDefaultOSVerCheck = 0x400,
        LifetimeSigning = 0x800
    }

    internal enum UIContext
    {
        Execute = 0,
        Install = 1
    }

    internal enum UiChoice
    {
        All = 1,
        NoUI = 2,
        NoBad = 3,
        NoGood = 4
    }

    internal enum UnionChoice
    {
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Cert = 5
    }

    public enum CheckTicketResult
    {
        Success,
        Failed,
        Processing,
        ConnectionProblem
    }

    public enum FBXAccountState
    {
        Guest,
        Free,
        FreeBeforeV3,
        ProSubscriber,
        ProLifetime
    }

    public enum FBXCloseMode
    {
        Normal,
        Silent,
        AccountSwitch,
        /// <summary>
        /// AppExit has the value 0, the same as Normal, so the two compare equal and cannot be told
        /// apart at run time.
        /// </summary>
        AppExit = Normal
    }

    public enum FBXWebResult
    {
        Success,
        Failed,
        ConnectionProblem,
        /// <summary>
        /// OK is an alias of Success; both have the value 0.
        /// </summary>
        OK = Success
    }

    public enum SendMovieStatRes
    {
        Success,
        NetworkError,
        ParseError
    }

    public enum SplashState
    {
        Init,
        Login,
        Load,
        HomeLoad
    }

    public enum UploadVideoProvider
    {
        Facebook,
        YouTube,
        Twitch
    }

    public enum UploadVideoResult
    {
        Ok,
        Cancel,
        ChangeAccount
    }
}
