namespace BBGamesRecorderCore
{
  /// <summary>
  /// Names, file names and addresses shared by the program, the editor and the log server.
  /// The web addresses point at a server on this machine.
  /// </summary>
  public static class BBConst
  {
    public static readonly string CompanyName = "BradeVan";
    public static readonly string AppNameShort = "BradeVan";
    public static readonly string AppNameLong = "BradeVan Recorder";
    public static readonly string AppNameLongNS = "BradeVanRecorder";

    public static readonly string MainRunningMutexName = "BradeVanRecorderMainRunning";
    public static readonly string LogServerRunningMutexName = "BradeVanRecorderLogServerRunning";

    public static readonly string CrashFileName = "CrashStat.json";
    public static readonly string EditorSoundSettingsFileName = "EditorSoundSettings.xml";
    public static readonly string EditorVisualSettingsFileName = "EditorVisualSettings.xml";
    public static readonly string VideolanX264Folder = "x264";

    public static readonly string FBXPrimeWebUrl = "http://localhost:8080";
    public static readonly string WebServiceUrl = "http://localhost:8080/api/";
    public static readonly string SendReportUrl2 = "http://localhost:8080/report/";
    public static readonly string SendReportEmail = "support@localhost";
  }
}
