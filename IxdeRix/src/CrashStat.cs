/*
 * Keeps a JSON list of crash items in a file. Each AddStat call records the current state as
 * lastCrash. On the next call, that entry is removed if it had no error, so error-free entries
 * stay in the file only until a later call arrives, and FinishStat removes the last one. GetStat
 * returns the stored entries except this process's current one, and ClearStat deletes entries by
 * Id. All three lock the same FileStream, which stays open for the object's lifetime.
 */
using BBGamesRecorderCore;
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using PrideVex;
using System.Text;

namespace IxdeRix
{
    public class CrashStat
    {
        /// <summary>
        /// Opened with FileShare.Read, so other handles can read the file while this one is open
        /// but cannot write to it. The stream is also the lock object for every method.
        /// </summary>
        private FileStream crashStatFile = null;
        /// <summary>
        /// The entry written for the most recent state in this process. It is null before the first
        /// recorded state and after FinishStat.
        /// </summary>
        private BBCrashItem lastCrash = null;
        private String ProductVersion = BBUtils.GetApplicationVersion();

        public CrashStat()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            String path = BBSettings.GetPath(BBConst.CrashFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            crashStatFile = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public void FinishStat()
        {
            // Null adds no entry but still removes the previous error-free entry. After an orderly
            // sequence this leaves only error entries in the file.
            AddStat((BBGamesRecorderStateEventArgs)null);
        }

        public void AddStat(BBGamesRecorderState state)
        {
            AddStat(new BBGamesRecorderStateEventArgs { State = state, Error = BBGamesRecorderError.BBErrorSuccess });
        }

        public void AddStat(BBGamesRecorderStateEventArgs e)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            try
            {
                lock (crashStatFile)
                {
                    List<BBCrashItem> stat = null;
                    bool enableHandleCrash = true;

                    try
                    {
                        crashStatFile.Seek(0, SeekOrigin.Begin);
                        String oldStat = null;
                        using (StreamReader sr = new StreamReader(crashStatFile, System.Text.Encoding.UTF8, false, 4096, true))
                        {
                            oldStat = sr.ReadToEnd();
                        }

                        stat = JsonConvert.DeserializeObject<List<BBCrashItem>>(oldStat);
                    }
                    catch
                    {
                    }

                    // An empty or malformed file leaves stat null, which becomes an empty list.
                    // The bad content is then overwritten instead of blocking new entries.
                    if (stat == null)
                    {
                        stat = new List<BBCrashItem>();
                    }

                    if (e != null && e.Error != BBGamesRecorderError.BBErrorSuccess)
                    {
                        BBLog.Info(MethodBase.GetCurrentMethod(), "State with error: {0}", e.Error);

                        // A repeat of the last error keeps the existing entry and adds no new one.
                        // For example, two consecutive reports of the same error code produce a
                        // single item.
                        if (lastCrash != null && lastCrash.Error == e.Error)
                        {
                            enableHandleCrash = false;
                        }
                    }

                    // The previous entry is dropped only if it had no error, since a later call
                    // has now arrived. Error entries stay in the file.
                    if (lastCrash != null && lastCrash.Error == BBGamesRecorderError.BBErrorSuccess)
                    {
                        var item = stat.Where(x => x.Id == lastCrash.Id).FirstOrDefault();
                        if (item != null)
                        {
                            stat.Remove(item);
                        }
                    }

                    // Every call except a repeated error replaces lastCrash. With e null,
                    // lastCrash becomes null and nothing is added.
                    if (enableHandleCrash)
                    {
                        lastCrash = null;

                        if (e != null)
                        {
                            lastCrash = new BBCrashItem(e.StateDetails)
                            {
                                Id = Guid.NewGuid(),
                                State = e.State,
                                Error = e.Error,
                                Version = ProductVersion,
                                Time = DateTime.UtcNow,
                            };

                            stat.Add(lastCrash);
                        }
                    }

                    // Truncating before writing stops shorter JSON from leaving an old tail. With
                    // no entries, the file stays empty rather than holding an empty array.
                    crashStatFile.SetLength(0);
                    if (stat.Count > 0)
                    {
                        String str = JsonConvert.SerializeObject(stat);
                        using (StreamWriter sw = new StreamWriter(crashStatFile, System.Text.Encoding.UTF8, 4096, true))
                        {
                            sw.Write(str);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "In catch block: {0}", ex.Message);
            }

            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public List<BBCrashItem> GetStat()
        {
            try
            {
                lock (crashStatFile)
                {
                    crashStatFile.Seek(0, SeekOrigin.Begin);
                    String str = null;
                    using (StreamReader sr = new StreamReader(crashStatFile, System.Text.Encoding.UTF8, false, 4096, true))
                    {
                        str = sr.ReadToEnd();
                    }

                    List<BBCrashItem> stat = JsonConvert.DeserializeObject<List<BBCrashItem>>(str);
                    // This process's own last entry is excluded, so only entries left by earlier
                    // runs or by earlier states are returned.
                    if (lastCrash != null)
                    {
                        stat.RemoveAll(x => x.Id == lastCrash.Id);
                    }

                    return stat;
                }
            }
            catch
            {
            }

            // Any read or parse failure ends up here and returns null.
            return null;
        }

        public void ClearStat(List<BBCrashItem> stat)
        {
            if (stat == null)
            {
                return;
            }

            try
            {
                lock (crashStatFile)
                {
                    crashStatFile.Seek(0, SeekOrigin.Begin);
                    string oldStat = null;

                    using (StreamReader sr = new StreamReader(crashStatFile, System.Text.Encoding.UTF8, false, 4096, true))
                    {
                        oldStat = sr.ReadToEnd();
                    }
                    List<BBCrashItem> newStat = JsonConvert.DeserializeObject<List<BBCrashItem>>(oldStat);
                    // Entries are matched by Id only. Ids in stat that are not in the file are
                    // ignored, and any failure is swallowed.
                    newStat.RemoveAll(x => stat.Any(y => y.Id == x.Id));

                    crashStatFile.SetLength(0);
                    if (newStat.Count > 0)
                    {
                        string str = JsonConvert.SerializeObject(newStat);
                        using (StreamWriter sw = new StreamWriter(crashStatFile, System.Text.Encoding.UTF8, 4096, true))
                        {
                            sw.Write(str);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
