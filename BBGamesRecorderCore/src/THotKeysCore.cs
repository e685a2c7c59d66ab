namespace BBGamesRecorderCore
{
  /// <summary>
  /// The recorder's hotkeys. Name gives the key under which a hotkey is stored in
  /// BBRecordSettings.HotKeys.
  /// </summary>
  public class THotKeysCore
  {
    public const int RECORD = 0;
    public const int PAUSE = 1;
    public const int CAPTUREFRAME = 2;
    public const int SAVENLASTSECONDS = 3;
    public const int Add_Marker = 4;
    public const int Mute_Microphone = 5;
    public const int Radial_Menu = 6;
    public const int PushToTalk = 7;

    private static readonly string[] names = { "RECORD", "PAUSE", "CAPTUREFRAME", "SAVENLASTSECONDS", "Add_Marker", "Mute_Microphone", "Radial_Menu", "PushToTalk" };

    public static string Name(int hotKey)
    {
      return names[hotKey];
    }
  }
}
