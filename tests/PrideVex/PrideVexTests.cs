/*
 * Runs PrideVex's service clients against PrideVexLocalServer, whose handler plays the remote
 * service. Each client is subclassed so that its HttpClient base address points at the local
 * server. Tests then check both the parsed result and the recorded requests: path, query, headers
 * and body. Report sending is awaited through its completion and error callbacks, and the SOAP
 * update client is pointed at the server through its endpoint address. The web socket server is
 * driven only through its accept loop and Stop. Each test instance has its own temp folder for
 * input files, removed in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using PrideVex;
using PrideVex.Social;
using PrideVex.UpdatesService;
using Xunit;

namespace BradeVan.Tests
{
    /// <summary>
    /// The jobs of PrideVex (BBUtils.dll) against a local HttpListener: image search, video upload,
    /// token refresh, report sending, the update SOAP client and the web socket server. The
    /// clients' fixed service addresses are replaced through their own HttpClient base address.
    /// </summary>
    public class PrideVexTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "pridevex-tests-" + Guid.NewGuid().ToString("N"));

        public PrideVexTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Cleanup errors are ignored so they cannot hide the test result.
            try { Directory.Delete(folder, true); } catch (Exception) { }
        }

        class LocalGiphyClient : GiphyClient
        {
            /// <summary>
            /// Only the base address changes; the service paths the client adds stay the same,
            /// which the path assertions rely on.
            /// </summary>
            public LocalGiphyClient(string url) { httpClient.BaseAddress = new Uri(url); }
        }

        class LocalAzureClient : AzureClient
        {
            public LocalAzureClient(string url) { httpClient.BaseAddress = new Uri(url); }
        }

        class LocalGoogleClient : GoogleClient
        {
            public LocalGoogleClient(string url) { httpClient.BaseAddress = new Uri(url); }
        }

        class LocalFacebookClient : FacebookClient
        {
            public LocalFacebookClient(string url) { httpClient.BaseAddress = new Uri(url); }
        }

        /// <summary>
        /// Passes strings through unchanged, so web socket data needs no serializer.
        /// </summary>
        class TextFactory : WebSocketDataFactory
        {
            public override string Serialize(object obj) { return obj as string; }
            public override object Deserialize(string message) { return message; }
        }

        /// <summary>
        /// Reply with the given text as a JSON body; status defaults to 200.
        /// </summary>
        static PrideVexLocalServer.Reply Json(string body, int status = 200)
        {
            return new PrideVexLocalServer.Reply { Status = status, Body = body };
        }

        /// <summary>
        /// A port that was free and now has no listener, so connecting to it fails.
        /// </summary>
        static int ClosedPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        string MakeFile(string name, int size)
        {
            string path = Path.Combine(folder, name);
            // Bytes count up 0, 1, 2 and wrap after 255, so the content is known and easy to
            // compare.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void GiphySearch_StickersKindQueriesStickersAndParsesThePage()
        {
            using (var server = new PrideVexLocalServer(r => Json(
                "{\"data\":[{\"images\":{\"original\":{\"url\":\"http://o/1.gif\",\"width\":480,\"height\":270}," +
                "\"fixed_width_small\":{\"url\":\"http://p/1.gif\",\"width\":100,\"height\":56}}}]," +
                "\"pagination\":{\"total_count\":50,\"count\":1,\"offset\":0}}")))
            using (var client = new LocalGiphyClient(server.Url))
            {
                // Asks for 1 sticker result at offset 0 for the words cat and dog.
                ImageSearch res = client.Search(ImageSearchKind.stickers, "cat dog", 1, 0).Result;

                Assert.Equal("/stickers/search", server.Requests[0].Path);
                // The space in the search words is sent as %20.
                Assert.Contains("q=cat%20dog", server.Requests[0].Query);
                Assert.Equal(50, res.pagination.total_count);
                Assert.Equal("http://o/1.gif", res.data[0].url);
                // The main url comes from the original image and the preview url and size from
                // fixed_width_small.
                Assert.Equal("http://p/1.gif", res.data[0].previewUrl);
                Assert.Equal(100, res.data[0].previewWidth);
                Assert.Equal(56, res.data[0].previewHeight);
            }
        }

        [Fact]
        public void GiphySearch_ErrorStatusGivesNull()
        {
            using (var server = new PrideVexLocalServer(r => Json("{}", 500)))
            using (var client = new LocalGiphyClient(server.Url))
            {
                // A 500 answer gives a null result instead of an exception.
                Assert.Null(client.Trending(ImageSearchKind.gifs, 10, 0).Result);
            }
        }

        [Fact]
        public void BingImageSearch_ParsesTheResults()
        {
            using (var server = new PrideVexLocalServer(r => Json(
                "{\"totalEstimatedMatches\":100,\"currentOffset\":20,\"value\":[{\"contentUrl\":\"http://c/1.gif\",\"thumbnailUrl\":\"http://t/1.jpg\"}]}")))
            using (var client = new LocalAzureClient(server.Url))
            {
                // The Bing client gets 1 result at offset 20.
                ImageSearch res = client.Search(ImageSearchKind.gifs, "cat", 1, 20).Result;

                Assert.Equal("/search", server.Requests[0].Path);
                // The gifs kind is sent as imageType=AnimatedGif.
                Assert.Contains("imageType=AnimatedGif", server.Requests[0].Query);
                // The reply has no count field; the count equals the one entry in value, and the
                // offset comes from currentOffset.
                Assert.Equal(1, res.pagination.count);
                Assert.Equal(20, res.pagination.offset);
                Assert.Equal("http://c/1.gif", res.data[0].url);
                Assert.Equal("http://t/1.jpg", res.data[0].previewUrl);
            }
        }

        [Fact]
        public void UploadVideo_SendsTheFileThroughTheSessionAndReturnsTheVideo()
        {
            string path = MakeFile("clip.mp4", 1000);
            PrideVexLocalServer server = null;
            // Assigned after the declaration so that the handler can read server.Url for the
            // Location header.
            server = new PrideVexLocalServer(r =>
            {
                // The POST opens the upload session; its Location header names the URL the file is
                // then PUT to.
                if (r.Method == "POST" && r.Path == "/upload/youtube/v3/videos")
                {
                    var reply = Json("{}");
                    reply.Headers["Location"] = server.Url + "session1";
                    return reply;
                }
                if (r.Method == "PUT" && r.Path == "/session1")
                    return Json("{\"id\":\"vid42\"}");
                return Json("{}", 404);
            });
            using (server)
            using (var client = (GoogleClient)new LocalGoogleClient(server.Url))
            {
                client.SetAccessToken("id", "user", "token1");

                Assert.True(client.UploadVideo(path, "My title", "About", VideoPrivacy.Unlisted, out string resultUrl));

                // The id from the PUT reply becomes the watch URL.
                Assert.Equal("https://www.youtube.com/watch?v=vid42", resultUrl);
                // The first request carries the Unlisted setting in lower case and the token as a
                // Bearer header.
                Assert.Contains("\"privacyStatus\":\"unlisted\"", server.Requests[0].Body);
                Assert.Equal("Bearer token1", server.Requests[0].Authorization);
                // The PUT body is the file, byte for byte.
                Assert.Equal(File.ReadAllBytes(path), server.Requests[1].RawBody);
            }

            // The upload phases are told apart by upload_phase: start opens a session for bytes 0
            // to 1000, transfer answers 1000 to 1000 so nothing is left to send, and every other
            // request finishes with success.
            using (var fbServer = new PrideVexLocalServer(r => Json(
                r.Query.Contains("upload_phase=start") ? "{\"video_id\":\"fb9\",\"upload_session_id\":\"s1\",\"start_offset\":0,\"end_offset\":1000}" :
                r.Query.Contains("upload_phase=transfer") ? "{\"start_offset\":1000,\"end_offset\":1000}" : "{\"success\":true}")))
            using (var fbClient = new LocalFacebookClient(fbServer.Url))
            {
                // The 1000-byte file matches the end offset the start phase gives.
                Assert.True(fbClient.UploadVideo(path, "t", "d", VideoPrivacy.SELF, out string fbUrl));

                Assert.Equal("https://www.facebook.com/watch/?v=fb9", fbUrl);
                // The privacy setting travels URL-encoded in the query of the last, finishing
                // request.
                Assert.Contains("privacy={\"value\":\"SELF\"}", Uri.UnescapeDataString(fbServer.Requests.Last().Query));
            }
        }

        [Fact]
        public void UploadVideo_RefusedTokenIsRetriedWithTheTokenFromAuthUpdateEvent()
        {
            string path = MakeFile("clip.mp4", 10);
            PrideVexLocalServer server = null;
            server = new PrideVexLocalServer(r =>
            {
                // Any token other than fresh is refused with 401.
                if (r.Authorization != "Bearer fresh")
                    return Json("{\"error\":\"invalid token\"}", 401);
                if (r.Method == "POST")
                {
                    var reply = Json("{}");
                    reply.Headers["Location"] = server.Url + "session1";
                    return reply;
                }
                return Json("{\"id\":\"vid7\"}");
            });
            using (server)
            using (var client = new LocalGoogleClient(server.Url))
            {
                int asked = 0;
                // Starts with a token the server refuses.
                client.SetAccessToken(null, null, "expired");
                // After the 401, the event is asked for a new token, and the retry with fresh
                // succeeds.
                client.AuthUpdateEvent += (s, e) => { asked++; e.NewAccessToken = "fresh"; };

                Assert.True(client.UploadVideo(path, "t", "d", VideoPrivacy.Private, out string resultUrl));

                // The event fired exactly once.
                Assert.Equal(1, asked);
                Assert.Equal("https://www.youtube.com/watch?v=vid7", resultUrl);
            }
        }

        [Fact]
        public void UploadVideo_RefusedTokenWithoutNewTokenFails()
        {
            string path = MakeFile("clip.mp4", 10);
            using (var server = new PrideVexLocalServer(r => Json("{\"error\":\"invalid token\"}", 401)))
            using (var client = new LocalGoogleClient(server.Url))
            {
                // Nothing handles AuthUpdateEvent, so there is no retry: one request, false and a
                // null URL.
                Assert.False(client.UploadVideo(path, "t", "d", VideoPrivacy.Public, out string resultUrl));
                Assert.Null(resultUrl);
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public void UploadVideo_LostConnectionIsThrownAsConnectFailure()
        {
            string path = MakeFile("clip.mp4", 10);
            int closedPort = ClosedPort();
            using (var server = new PrideVexLocalServer(r =>
            {
                var reply = Json("{}");
                // The session URL points at a port with no listener, so sending the file cannot
                // connect.
                reply.Headers["Location"] = "http://127.0.0.1:" + closedPort + "/session1";
                return reply;
            }))
            using (var client = new LocalGoogleClient(server.Url))
            {
                // This failure is thrown as a WebException with ConnectFailure rather than
                // returned as false.
                var ex = Assert.Throws<WebException>(() => client.UploadVideo(path, "t", "d", VideoPrivacy.Public, out string resultUrl));
                Assert.Equal(WebExceptionStatus.ConnectFailure, ex.Status);
            }
        }

        [Fact]
        public void GetAccessTokenState_RefreshStoresTheNewToken()
        {
            using (var server = new PrideVexLocalServer(r =>
            {
                // The token endpoint hands out new-token; tokeninfo answers only for that token,
                // with a scope that includes the YouTube one and the user id in sub.
                if (r.Path == "/oauth2/v3/token")
                    return Json("{\"access_token\":\"new-token\",\"expires_in\":3600}");
                if (r.Path == "/oauth2/v3/tokeninfo" && r.Query.Contains("access_token=new-token"))
                    return Json("{\"scope\":\"https://www.googleapis.com/auth/youtube other\",\"sub\":\"user-1\"}");
                // Everything else, including tokeninfo for the old token, is refused with 400.
                return Json("{\"error\":\"invalid_token\"}", 400);
            }))
            using (var client = new LocalGoogleClient(server.Url))
            {
                string refreshToken = "refresh-1", accessToken = "old-token";

                // Cast to the Google result type to read the user id and streaming flag.
                var res = (GetAccessTokenStateGoogleResult)client.GetAccessTokenState("cid", "secret", ref refreshToken, ref accessToken, out bool connectionError);

                Assert.True(res.Result);
                Assert.Equal("new-token", accessToken);
                // The reply carries no refresh token, so the old one stays.
                Assert.Equal("refresh-1", refreshToken);
                Assert.Equal("user-1", res.UserId);
                // With the YouTube scope listed in tokeninfo, streaming is reported as allowed.
                Assert.True(res.IsStreamingAllowed);
                Assert.False(connectionError);
                var tokenRequest = server.Requests.Single(r => r.Path == "/oauth2/v3/token");
                // The refresh is posted as a form body with grant_type=refresh_token and the
                // stored refresh token.
                Assert.Contains("grant_type=refresh_token", tokenRequest.Body);
                Assert.Contains("refresh_token=refresh-1", tokenRequest.Body);
            }
        }

        [Fact]
        public void GetAccessTokenState_RefusedRefreshKeepsTheOldToken()
        {
            // Every request is refused with 400 invalid_grant.
            using (var server = new PrideVexLocalServer(r => Json("{\"error\":\"invalid_grant\"}", 400)))
            using (var client = new LocalGoogleClient(server.Url))
            {
                string refreshToken = "revoked", accessToken = "old-token";

                var res = client.GetAccessTokenState("cid", "secret", ref refreshToken, ref accessToken, out bool connectionError);

                Assert.False(res.Result);
                // The server did answer, so this is no connection error, and both tokens are left
                // as they were.
                Assert.False(connectionError);
                Assert.Equal("old-token", accessToken);
                Assert.Equal("revoked", refreshToken);
            }
        }

        /// <summary>
        /// Runs SendReport2 and waits up to 30 s for either callback. It returns false if
        /// ErrorEvent fired; cancelled receives the completion argument, or stays null when
        /// completion never fired.
        /// </summary>
        bool SendReport(string url, string attachment, out bool? cancelled)
        {
            var done = new ManualResetEventSlim();
            bool error = false;
            bool? completed = null;
            var sender = new ReportSender
            {
                CompleteEvent = c => { completed = c; done.Set(); },
                ErrorEvent = () => { error = true; done.Set(); },
            };
            var props = new LogProperties
            {
                AppName = "App",
                Subject = "Problem",
                Message = "line1\r\nline2",
                FreshdekTicketInfo = new FreshdeskTicketInfo { Status = FreshdeskTicketStatus.Open, Priority = FreshdeskTicketPriority.Low },
            };
            sender.SendReport2(url, props, attachment, CancellationToken.None);
            Assert.True(done.Wait(30000));
            cancelled = completed;
            return !error;
        }

        [Fact]
        public void SendReport2_PostsThePropertiesAndTheZip()
        {
            string zip = MakeFile("report.zip", 5000);
            byte[] zipBytes = File.ReadAllBytes(zip);
            // Lower-case hex MD5 of the zip, as the request must carry it.
            string md5 = string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(zipBytes).Select(b => b.ToString("x2")));
            using (var server = new PrideVexLocalServer(r => Json("OK")))
            {
                Assert.True(SendReport(server.Url + "report", zip, out bool? cancelled));

                Assert.False(cancelled.Value);
                var req = server.Requests.Single();
                Assert.StartsWith("multipart/form-data", req.ContentType);
                // The posted properties carry the MD5, the message with CRLF turned into <br/>,
                // and the zip as a file part named report.zip.
                Assert.Contains("\"MD5\":\"" + md5 + "\"", req.Body);
                Assert.Contains("line1<br/>line2", req.Body);
                Assert.Contains("filename=report.zip", req.Body);
                // The zip bytes appear unchanged inside the multipart body.
                Assert.True(Contains(req.RawBody, zipBytes));
                // The file is deleted after the completion event is raised.
                Assert.True(SpinWait.SpinUntil(() => !File.Exists(zip), 5000));
            }
        }

        [Fact]
        public void SendReport2_ErrorStatusRaisesErrorEvent()
        {
            string zip = MakeFile("report.zip", 10);
            using (var server = new PrideVexLocalServer(r => Json("fail", 500)))
            {
                Assert.False(SendReport(server.Url + "report", zip, out bool? cancelled));
                // Completion never fired, so cancelled stays null.
                Assert.Null(cancelled);
            }
        }

        /// <summary>
        /// Naive search for part as one contiguous run inside data; an empty part matches at
        /// position 0.
        /// </summary>
        static bool Contains(byte[] data, byte[] part)
        {
            // i stops where part would run past the end: with 5 bytes of data and a 3-byte part,
            // only i = 0, 1, 2 are tried.
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                    return true;
            return false;
        }

        [Fact]
        public void UpdatesSoapClient_GetProductLastBuildRoundTrips()
        {
            using (var server = new PrideVexLocalServer(r => new PrideVexLocalServer.Reply
            {
                ContentType = "text/xml; charset=utf-8",
                Body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                       "<GetProductLastBuildResponse xmlns=\"http://tempuri.org/\"><GetProductLastBuildResult>true</GetProductLastBuildResult>" +
                       "<version>2.1.0</version><updateUrl>http://updates/setup.msi</updateUrl></GetProductLastBuildResponse></soap:Body></soap:Envelope>",
            }))
            {
                // The endpoint address points the SOAP client at the local server.
                var client = new UpdatesSoapClient(new BasicHttpBinding(), new EndpointAddress(server.Url + "updates.asmx"));

                // The response elements come back as the return value and the two out parameters.
                bool res = client.GetProductLastBuild("Product", true, false, out string version, out string updateUrl);

                Assert.True(res);
                Assert.Equal("2.1.0", version);
                Assert.Equal("http://updates/setup.msi", updateUrl);
                string body = server.Requests.Single().Body;
                // Each argument is sent as its own element in the SOAP body, booleans as true or
                // false.
                Assert.Contains("<productName>Product</productName>", body);
                Assert.Contains("<release>true</release>", body);
                Assert.Contains("<forceUpdate>false</forceUpdate>", body);
                client.Close();
            }
        }

        /// <summary>
        /// Mono's HttpListener accepts no web socket upgrade, so the message exchange itself can
        /// only run on Windows; this covers the accept loop: a plain request is refused with 400
        /// and Stop ends the pending accept through AsCancellable.
        /// </summary>
        [Fact]
        public void WebSocketServer_RefusesPlainRequestsAndStops()
        {
            var server = new WebSocketServer(new TextFactory());
            Assert.True(server.Start());
            try
            {
                // The listener is private, so reflection reads it to learn the address it listens
                // on.
                var listener = (HttpListener)typeof(WebSocketServer).GetField("httpListener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
                var request = (HttpWebRequest)WebRequest.Create(listener.Prefixes.Single());
                // A plain request with no upgrade is refused with 400, which HttpWebRequest throws
                // as a WebException.
                var ex = Assert.Throws<WebException>(() => request.GetResponse());
                Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)ex.Response).StatusCode);
                // No client is connected, so sending returns false.
                Assert.False(server.SendDataAsync("nobody").Result);
            }
            finally
            {
                // Stop runs on its own thread with 10 s to finish, so a hang fails the test
                // instead of blocking it.
                var stop = new Thread(() => server.Stop());
                stop.Start();
                Assert.True(stop.Join(10000));
            }
            // After Stop the server reports that it is not started.
            Assert.False(server.IsStarted);
        }
    }
}
