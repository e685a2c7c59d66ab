using BBGamesRecorderCore;
using BBLogLibraryCore;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace PrideVex
{
    /// <summary>
    /// Settings of the main window shared across sessions, stored as XML (XmlSerializer) in
    /// PrideVexSettings.xml in the program's settings folder (BBSettings.GetPath).
    /// </summary>
    public class PrideVexSettings
    {
        private const string FileName = "PrideVexSettings.xml";

        public Rect MainWindowRect;
        public WindowState MainWindowState = WindowState.Normal;
        public double PanelOpacity = 1.0;
        public int XCloseOption;
        public bool XCloseNoWarning;
        public bool ShowFeedback = true;
        public bool UseCustomHomeUrl;
        public string CustomHomeUrl;
        public bool InstallHookErrorWarning = true;
        public bool FullscreenRecordingSnapToBorders = true;
        public string FBXUserId;
        public string FBXToken;
        public string CustomBackground;
        public YoutubeStreamSettings YoutubeStream;

        /// <summary>
        /// Path of the custom main window background, or null for none.
        /// </summary>
        public string GetCustomBackground()
        {
            return string.IsNullOrEmpty(CustomBackground) ? null : CustomBackground;
        }

        /// <summary>
        /// null resets to the default background.
        /// </summary>
        public void SetCustomBackground(string path)
        {
            CustomBackground = path;
        }

        private static string GetPath()
        {
            return BBSettings.GetPath(FileName);
        }

        /// <summary>
        /// Returns the stored settings, or defaults when there is no file or it cannot be read.
        /// </summary>
        public static PrideVexSettings Load()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            string path = GetPath();
            try
            {
                if (File.Exists(path))
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return (PrideVexSettings)new XmlSerializer(typeof(PrideVexSettings)).Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            return new PrideVexSettings();
        }

        /// <summary>
        /// Writes the settings file. With checkLoad the written file is read back, and a file
        /// that does not load is reported in the log.
        /// </summary>
        public void Save(bool checkLoad = false)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            string path = GetPath();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var stream = File.Create(path))
                {
                    new XmlSerializer(typeof(PrideVexSettings)).Serialize(stream, this);
                }
                if (checkLoad)
                {
                    using (var stream = File.OpenRead(path))
                    {
                        new XmlSerializer(typeof(PrideVexSettings)).Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
        }
    }

    /// <summary>
    /// Title, description, tags and privacy (combo index) of a live stream.
    /// </summary>
    public class YoutubeStreamSettings
    {
        public string Title;
        public string Description;
        public string Tags;
        public int Privacy;
    }
}
