namespace BBGamesRecorderCore
{
  /// <summary>
  /// BBErrorSuccess, BB_OK and Success all mean "no error".
  /// </summary>
  public enum BBGamesRecorderError
  {
    BBErrorSuccess,
    InstallHookError,
    BB_OK = BBErrorSuccess,
    Success = BBErrorSuccess
  }
}
