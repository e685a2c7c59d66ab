using System;

namespace BBLogLibraryCore
{
  /// <summary>
  /// Log levels, from the most detailed. The settings combo lists them in this order, so its
  /// index is the value.
  /// </summary>
  public enum BBLogLevel
  {
    Verbose,
    Debug,
    Info,
    Warning,
    Error
  }

  /// <summary>
  /// Notifications a process sends to the log server with BBLog.Notify.
  /// </summary>
  public enum BBLogNotify
  {
    Exception,
    ServerRequest,
    ServerStop,
    ShowSendReport
  }

  /// <summary>
  /// The state the log server reports through BBLog.StateChanged.
  /// </summary>
  public enum BBLogLibState
  {
    ServerStop,
    ServerRequest
  }

  /// <summary>
  /// How StartReadMessages reads.
  /// </summary>
  public enum BBLogMode
  {
    Client,
    Server
  }

  /// <summary>
  /// Which log sessions a report collects; the order follows the report window's combo.
  /// </summary>
  public enum BBLogCollect
  {
    LastDay,
    Last2Days,
    Last5Days,
    LastTwoSessions
  }

  /// <summary>
  /// One log session: the folder the server wrote during one of its runs.
  /// </summary>
  public class BBLogSession
  {
    public string path;
  }

  /// <summary>
  /// Event data of BBLog.StateChanged.
  /// </summary>
  public class BBLogLibStateEventArgs : EventArgs
  {
    public BBLogLibState State { get; set; }

    /// <summary>
    /// The message sent with the notification, or null.
    /// </summary>
    public string Msg { get; internal set; }
  }

  /// <summary>
  /// What a send-report request carries; sent as JSON with BBLogNotify.ShowSendReport.
  /// </summary>
  public class BBSendLogParams
  {
    public string Email { get; set; }
    public string Subject { get; set; }
    public string Text { get; set; }
    public string TextBottom { get; set; }
    public bool Silent { get; set; }
    public BBLogCollect? LogCollect { get; set; }
  }
}
