using BBLogLibraryCore;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace IxdeRix
{
    /// <summary>
    /// An update offered by the web service. The installer is fetched in the background into the
    /// temp folder as soon as the update is known; InstallUpdate runs it when the application
    /// exits. A null version or url means there is no update.
    /// </summary>
    public class FBXUpdate
    {
        private readonly string version;
        private readonly string url;
        private readonly string installerPath;
        private readonly CancellationTokenSource cancelDownload = new CancellationTokenSource();
        private readonly Task download;

        public FBXUpdate(string version, string url)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, version {0}, url {1}", version, url);
            this.version = version;
            this.url = url;
            if (IsAvailableUpdate)
            {
                installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                download = Task.Run(() => DownloadUpdate(cancelDownload.Token));
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public bool IsAvailableUpdate
        {
            get { return !string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(url); }
        }

        /// <summary>
        /// Cancels a download still running and waits for it to end.
        /// </summary>
        public void StopDownloadUpdate()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (download != null)
            {
                cancelDownload.Cancel();
                download.Wait();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Runs the installer. A download that was stopped before it finished is done again here,
        /// since the user asked for the install.
        /// </summary>
        public void InstallUpdate()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (IsAvailableUpdate)
            {
                if (!File.Exists(installerPath))
                    DownloadUpdate(CancellationToken.None);
                if (File.Exists(installerPath))
                    Process.Start(installerPath);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Writes to a ".part" file first, so the installer path only ever holds a complete
        /// download. Errors and cancellation are logged, never thrown.
        /// </summary>
        private void DownloadUpdate(CancellationToken cancelToken)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, {0} to {1}", url, installerPath);
            string partPath = installerPath + ".part";
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancelToken).Result)
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream content = response.Content.ReadAsStreamAsync().Result)
                    using (FileStream file = File.Create(partPath))
                    {
                        content.CopyToAsync(file, 81920, cancelToken).Wait();
                    }
                }
                File.Delete(installerPath);
                File.Move(partPath, installerPath);
            }
            catch (Exception ex)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed: {0}", ex.Message);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
