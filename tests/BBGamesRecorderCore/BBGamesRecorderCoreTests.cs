/*
 * Checks that editor settings, secure settings, the records list and hot keys come back from a
 * save and load, and that the games list in the repository resolves a game. Editor, secure and
 * records files live at the shared BBSettings.GetPath location. For that reason the constructor
 * and Dispose both delete them, along with their .tmp and .bak companions. Tests that save to an
 * explicit folder use tempDir instead. It is unique per test-class instance and is removed in
 * Dispose. xUnit builds a new instance for each test, so no two tests share a tempDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using BBGamesRecorderCore;
using Xunit;

namespace BradeVan.Tests
{
  /// <summary>
  /// Settings, the records list and the games list of BBGamesRecorderCore. The settings files go
  /// to the user's settings folder (BBSettings.GetPath); each test starts with none of its files
  /// there. BBRecordSettings holds WPF types and does not load under Mono, so the settings round
  /// trip goes through the editor and secure settings.
  /// </summary>
  public class BBGamesRecorderCoreTests : IDisposable
  {
    private static readonly string[] files = { "EditorSettings.xml", "SecureSettings.dat", "RecordsList.xml" };
    private readonly string tempDir = Path.Combine(Path.GetTempPath(), "BBGamesRecorderCoreTests-" + Guid.NewGuid());

    public BBGamesRecorderCoreTests()
    {
      // Clears anything an earlier run left at the shared path, so each Load below starts from no
      // file.
      DeleteSettingsFiles();
      Directory.CreateDirectory(tempDir);
    }

    public void Dispose()
    {
      DeleteSettingsFiles();
      Directory.Delete(tempDir, true);
    }

    private static void DeleteSettingsFiles()
    {
      foreach (string file in files)
      {
        // The empty entry stands for the file itself, so that path is used unchanged rather than
        // passed through ChangeExtension. File.Delete does nothing for a file that does not exist.
        foreach (string ext in new[] { "", ".tmp", ".bak" })
        {
          File.Delete(ext == "" ? BBSettings.GetPath(file) : Path.ChangeExtension(BBSettings.GetPath(file), ext));
        }
      }
    }

    [Fact]
    public void EditorSettingsLoadDefaultsWithNoFileAndKeepSavedValues()
    {
      // With no file present these are the defaults: auto save on, volume 100, and the undo
      // message shown.
      BBEditorSettings settings = BBEditorSettings.Load();
      Assert.True(settings.EditAutoSave);
      Assert.Equal(100, settings.MasterVolume);
      Assert.True(settings.DoShowMessage(BBMessageKind.MessageKindUndo));

      settings.ProjectsFolder = Path.Combine(tempDir, "Projects");
      settings.EditAutoSave = false;
      settings.MasterVolume = 42;
      settings.ShowMessage(BBMessageKind.MessageKindWatermark, false);
      settings.Save(true);

      // The values changed before Save(true) must come back. The undo message was never touched,
      // so it keeps its default.
      BBEditorSettings loaded = BBEditorSettings.Load();
      Assert.Equal(Path.Combine(tempDir, "Projects"), loaded.ProjectsFolder);
      Assert.False(loaded.EditAutoSave);
      Assert.Equal(42, loaded.MasterVolume);
      Assert.False(loaded.DoShowMessage(BBMessageKind.MessageKindWatermark));
      Assert.True(loaded.DoShowMessage(BBMessageKind.MessageKindUndo));
    }

    [Fact]
    public void SecureSettingsLoadBackOnlyUnderTheirKey()
    {
      string key = Guid.NewGuid().ToString();
      // A fresh random key and no file give an empty StreamingCustomKey.
      BBSecureSettings settings = BBSecureSettings.Load(key);
      Assert.Equal("", settings.StreamingCustomKey);

      settings.StreamingCustomKey = "live_secret";
      settings.Save(key, false);

      Assert.Equal("live_secret", BBSecureSettings.Load(key).StreamingCustomKey);
      // The saved file must not contain the value as plain text. Loading with a different key
      // yields the empty default, not the value.
      Assert.DoesNotContain("live_secret", File.ReadAllText(BBSettings.GetPath("SecureSettings.dat")));
      Assert.Equal("", BBSecureSettings.Load(Guid.NewGuid().ToString()).StreamingCustomKey);
    }

    [Fact]
    public void RecordsListKeepsRecordingsAcrossSaveAndLoad()
    {
      BBRecordsList list = BBRecordsList.Load();
      Assert.Empty(list.files);

      var record = new BBRecordingInfo(@"C:\Videos\a.mp4", @"C:\Videos\a.mp4") { Title = "Game 1", Duration = 12500, StatId = Guid.NewGuid().ToString(), Starred = true };
      record.RecordedMarkers.Add(new BBRecordMarker { Time = 4000000 });
      list.files.Add(record);
      // A duration of -1 is stored and read back as is.
      list.files.Add(new BBRecordingInfo(@"C:\Videos\b.png", @"C:\Videos\b.png") { Duration = -1 });
      list.Save(false);

      BBRecordsList loaded = BBRecordsList.Load();
      Assert.Equal(2, loaded.files.Count);
      BBRecordingInfo a = loaded.files[0];
      Assert.Equal(@"C:\Videos\a.mp4", a.Path);
      Assert.Equal(a.Path, a.SourcePath);
      Assert.Equal("Game 1", a.Title);
      Assert.Equal(12500, a.Duration);
      Assert.Equal(record.StatId, a.StatId);
      Assert.True(a.Starred);
      Assert.Equal(4000000, Assert.Single(a.RecordedMarkers).Time);
      // CreationTime is never set in the test, so it must have been filled in when the record was
      // created. One minute leaves room for a slow run.
      Assert.True(DateTime.Now - a.CreationTime < TimeSpan.FromMinutes(1));
      Assert.Equal(-1, loaded.files[1].Duration);

      // Removing by path drops only the entry whose Path matches, leaving the png record.
      loaded.Remove(@"C:\Videos\a.mp4");
      Assert.Equal(@"C:\Videos\b.png", Assert.Single(loaded.files).Path);
    }

    [Fact]
    public void GamesListResolvesAGameByItsExecutableName()
    {
      // RepoRoot is two folders above this source file, so the list read here is the one kept in
      // the repository.
      string path = Path.Combine(RepoRoot(), "IxdeRix", "src", "GamesList.xml");
      BBGamesList list;
      using (FileStream fs = File.OpenRead(path))
      {
        list = (BBGamesList)new XmlSerializer(typeof(BBGamesList)).Deserialize(fs);
      }

      // Executable names are compared ignoring case, so CS2.EXE matches whatever casing the list
      // uses.
      BBGameInfo game = list.Games.FirstOrDefault(g => g.ExeNames != null && g.ExeNames.Any(x => string.Compare(x, "CS2.EXE", true) == 0));
      Assert.NotNull(game);
      Assert.Equal("Counter-Strike 2", game.Name);
      Assert.Contains("^Minecraft", list.Games.Single(g => g.ExeNames.Contains("javaw.exe")).GameNamePatterns);
    }

    [Fact]
    public void HotKeysKeepTheirNamesAcrossSaveAndLoad()
    {
      var hotKeys = new BBHotKeysList();
      hotKeys[THotKeysCore.Name(THotKeysCore.RECORD)] = "Ctrl+F9";
      hotKeys[THotKeysCore.Name(THotKeysCore.PushToTalk)] = "Alt+T";
      // The keys are the strings THotKeysCore.Name returns, and the file goes to tempDir, not the
      // shared folder.
      BBSettings.Save("HotKeys.xml", hotKeys, tempDir, true);

      var loaded = (BBHotKeysList)BBSettings.Load("HotKeys.xml", typeof(BBHotKeysList), tempDir);
      Assert.Equal("Ctrl+F9", loaded[THotKeysCore.Name(THotKeysCore.RECORD)]);
      Assert.Equal("Alt+T", loaded[THotKeysCore.Name(THotKeysCore.PushToTalk)]);
      Assert.NotEqual(THotKeysCore.Name(THotKeysCore.RECORD), THotKeysCore.Name(THotKeysCore.PAUSE));
      // PAUSE was never assigned and its name differs from RECORD's, so looking it up throws
      // KeyNotFoundException.
      Assert.Throws<KeyNotFoundException>(() => loaded[THotKeysCore.Name(THotKeysCore.PAUSE)]);
    }

    [Fact]
    public void LoadFallsBackToThePreviousSaveWhenTheFileIsDamaged()
    {
      BBSettings.Save("Editor.xml", new BBEditorSettings { MasterVolume = 10 }, tempDir, false);
      BBSettings.Save("Editor.xml", new BBEditorSettings { MasterVolume = 20 }, tempDir, false);
      // Two saves are made, then the file is overwritten with cut-off XML. Load is expected to
      // fail to parse it and return the first save's value, 10, rather than the damaged second
      // one.
      File.WriteAllText(Path.Combine(tempDir, "Editor.xml"), "<BBEditorSettings><MasterVolume>");

      var loaded = (BBEditorSettings)BBSettings.Load("Editor.xml", typeof(BBEditorSettings), tempDir);
      Assert.Equal(10, loaded.MasterVolume);
    }

    private static string RepoRoot([CallerFilePath] string file = "")
    {
      // CallerFilePath is filled in at compile time with this source file's path, so the root is
      // two levels above that file's folder.
      return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
    }
  }
}
