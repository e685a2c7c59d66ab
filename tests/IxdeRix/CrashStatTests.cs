/*
 * Checks how CrashStat keeps session states in the crash file under the settings path, a JSON list
 * of BBCrashItem. ReadFile reads that file directly, so each assertion sees what CrashStat has
 * written so far, independent of what GetStat reports.
 */
using BBGamesRecorderCore;
using IxdeRix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BradeVan.Tests
{
    public class CrashStatTests
    {
        private static List<BBCrashItem> ReadFile()
        {
            // FileShare.ReadWrite lets the file open even while another handle has it open for
            // writing; an empty file deserializes to null, which becomes an empty list.
            using (var stream = new FileStream(BBSettings.GetPath(BBConst.CrashFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<List<BBCrashItem>>(reader.ReadToEnd()) ?? new List<BBCrashItem>();
            }
        }

        /// <summary>
        /// The running session's state stays in the file until the next state replaces it; an
        /// error is kept once even when repeated, and survives FinishStat for the next start,
        /// while a clean state is removed.
        /// </summary>
        [Fact]
        public void RecordsStatesAndFinishesTheFile()
        {
            var stat = new CrashStat();
            // Removes entries left by earlier runs so the counts below start from an empty file.
            stat.ClearStat(stat.GetStat());

            stat.AddStat(BBGamesRecorderState.Init);
            var items = ReadFile();
            Assert.Single(items);
            Assert.Equal(BBGamesRecorderState.Init, items[0].State);
            // The only entry belongs to the running session, so GetStat lists nothing yet.
            Assert.Empty(stat.GetStat());

            stat.AddStat(new BBGamesRecorderStateEventArgs { State = BBGamesRecorderState.Recording, Error = BBGamesRecorderError.InstallHookError });
            // The same state and error twice still leaves a single entry in the file.
            stat.AddStat(new BBGamesRecorderStateEventArgs { State = BBGamesRecorderState.Recording, Error = BBGamesRecorderError.InstallHookError });
            items = ReadFile();
            Assert.Single(items);
            Assert.Equal(BBGamesRecorderError.InstallHookError, items[0].Error);

            stat.AddStat(BBGamesRecorderState.Idle);
            stat.FinishStat();
            items = ReadFile();
            Assert.Single(items);
            Assert.Equal(BBGamesRecorderError.InstallHookError, items[0].Error);

            // Leaves the file empty for the next run.
            stat.ClearStat(stat.GetStat());
            Assert.Empty(ReadFile());
        }
    }
}
