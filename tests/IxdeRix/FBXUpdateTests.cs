/*
 * Checks FBXUpdate with and without an offered update. With one, the installer named at the end of
 * the given address is fetched from a local server into the temp folder under that same file name.
 */
using IxdeRix;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace BradeVan.Tests
{
    public class FBXUpdateTests
    {
        [Fact]
        public void NoUpdateIsOfferedWhenNoneIsGiven()
        {
            // Null version and address mean nothing is offered; stopping and installing must then
            // return without throwing.
            var update = new FBXUpdate(null, null);

            Assert.False(update.IsAvailableUpdate);
            update.StopDownloadUpdate();
            update.InstallUpdate();
        }

        [Fact]
        public void GivenUpdateFetchesTheInstaller()
        {
            byte[] installer = new byte[200000];
            // The fixed seed gives the same 200000 bytes on every run.
            new Random(1).NextBytes(installer);
            string name = "setup-" + Guid.NewGuid().ToString("N") + ".exe";
            string path = Path.Combine(Path.GetTempPath(), name);
            using (var server = new IxdeRixTestServer(req => Tuple.Create(200, installer)))
            {
                try
                {
                    var update = new FBXUpdate("99.0.0.0", server.Url + "download/" + name);
                    Assert.True(update.IsAvailableUpdate);

                    // Polls up to 100 times at 100 ms, about ten seconds, for the download to
                    // appear.
                    for (int i = 0; i < 100 && !File.Exists(path); i++)
                        Thread.Sleep(100);
                    update.StopDownloadUpdate();

                    Assert.Equal("/download/" + name, server.LastPathAndQuery);
                    // The saved file must match the served bytes exactly.
                    Assert.Equal(installer, File.ReadAllBytes(path));
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }
    }
}
