/*
 * Shared enums and one delegate for the namespace: mouse-button codes, path kinds, ticket fields,
 * session and capture notices, video privacy, and video session and stream outcomes. Several enums
 * give a second name to an existing value, so both names compare equal.
 */
using System;
using System.Security.Cryptography;

namespace PrideVex
{
    public enum BBMouseButton
    {
        /// <summary>
        /// Values are the Win32 virtual-key codes of the same names.
        /// </summary>
        VK_LBUTTON = 0x01,
        VK_RBUTTON = 0x02,
        VK_CANCEL = 0x03,
        VK_MBUTTON = 0x04,
        VK_XBUTTON1 = 0x05,
        VK_XBUTTON2 = 0x06
    }

    public enum BBPATH_TYPE
    {
        Registry,
        FileSystem,
    }

    public enum FreshdeskCustomFieldType
    {
        String,
        Number,
        Boolean,
    }

    public enum FreshdeskTicketPriority
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Urgent = 4,
    }

    public enum FreshdeskTicketSource
    {
        None = 0,
        Email = 1,
        Portal = 2,
        Phone = 3,
        Chat = 7,
        Mobihelp = 8,
        FeedbackWidget = 9,
        OutboundEmail = 10,
    }

    public enum FreshdeskTicketStatus
    {
        None = 0,
        /// <summary>
        /// The numbers skip 1, so they are fixed by hand; casting an int outside the listed values
        /// still succeeds but matches no member.
        /// </summary>
        Open = 2,
        Pending = 3,
        Resolved = 4,
        Closed = 5,
    }

    /// <summary>
    /// Receives the amount done so far and the full amount, for progress reporting.
    /// </summary>
    public delegate void ProgressStreamContentHandler(long current, long total);

    public enum SessionNotification
    {
        Lock,
        Unlock
    }

    public enum VertHoriLinesAlign
    {
        Start,
        End,
        Nearest,
        /// <summary>
        /// Left and Right share values with Start and End, so ToString on such a value may return
        /// either name.
        /// </summary>
        Left = Start,
        Right = End,
    }

    public enum VideoCaptureDeviceNotificationType
    {
        Added,
        Removed,
    }

    public enum VideoPrivacy
    {
        /// <summary>
        /// The first member is 0, the default for a field or variable of this type.
        /// </summary>
        Unassigned,
        EVERYONE,
        ALL_FRIENDS,
        FRIENDS_OF_FRIENDS,
        CUSTOM,
        SELF,
        Unlisted,
        Public,
        Private,
    }

    public enum VideoSessionError
    {
        Success,
        NoAppFolder,
    }

    public enum VideoSessionState
    {
        Invalid,
        Init,
        Progress,
        Complete,
    }

    public enum VideoStreamResult
    {
        Success,
        Error,
        ConnectionProblem,
        NoStreams,
        TwoFARequired,
        SetupFailed,
        /// <summary>
        /// Ok, DirectFailed and NoDefaultStream are aliases and equal Success, ConnectionProblem
        /// and NoStreams.
        /// </summary>
        Ok = Success,
        DirectFailed = ConnectionProblem,
        NoDefaultStream = NoStreams,
    }
}
