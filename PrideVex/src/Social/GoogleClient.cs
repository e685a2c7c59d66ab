/*
 * Drives Google's REST APIs through the inherited httpClient: resumable chunked uploads to YouTube
 * and Google Drive, caption upload, Drive sharing permissions, YouTube live broadcast lookup and
 * creation, and OAuth token checking, refresh, revocation and browser sign-in. Uploads run in a
 * fixed order. An init call posts metadata and returns a session holding the upload URL and the
 * first chunk range. Repeated chunk calls each PUT one range and advance the session until
 * StartOffset reaches EndOffset. A finish call then turns the id into a link, or fetches Drive
 * links and sets sharing. The Bearer header set by SetAccessToken is shared state, and several
 * calls refresh it once through the auth update event and retry a single time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BBLogLibraryCore;
using Newtonsoft.Json;

namespace PrideVex.Social
{
    /*
     * To use this driver - API keys need to be created:
       - Go to https://console.cloud.google.com/ 
       - Create a project
       - Application menu, "APIs & Auth", "APIs" menu
         - Enable: YouTube Data API v3, Google Drive API (if needed)
       - Application menu, "APIs & Auth" "Consent screen"
         - Setup simple E-mail/title info, save
       - Application menu, "APIs & Auth" "Credentials" menu
         - Create "OAuth 2.0 cient ID", Installed Application type
           - set client ID and secret in config

     * More info on YouTube Data API:
       - https://developers.google.com/youtube/v3/live/docs/liveBroadcasts
       - https://developers.google.com/youtube/v3/live/docs/liveStreams
       - https://developers.google.com/youtube/v3/docs/videos
       - https://developers.google.com/youtube/v3/docs/captions

     * More info on Google Drive API:
        - https://developers.google.com/drive/api/v3/reference/
        - https://developers.google.com/drive/api/v3/resumable-upload

     * More info on upload protocol
        - https://developers.google.com/youtube/v3/guides/using_resumable_upload_protocol
     */

    public class GoogleClient : SocialClient
    {
        /// <summary>
        /// Upper bound in bytes of one PUT; only the last chunk can be shorter. For a
        /// 2,500,000-byte file the ranges are 0-1048575, 1048576-2097151 and 2097152-2499999.
        /// </summary>
        const int ChunkSize = 1024 * 1024;

        #region Client init

        public GoogleClient()
        {
            // All endpoint constants below are relative and resolve against this base. The chunk
            // PUTs use the absolute session URL from the Location header instead.
            httpClient.BaseAddress = new Uri("https://www.googleapis.com/");
        }

        /// <summary>
        /// Only accessToken is used; clientId and userId are ignored, which is why the retry paths
        /// pass null for them.
        /// </summary>
        public override void SetAccessToken(string clientId, string userId, string accessToken)
        {
            // Replaces the header on the shared client, so every later request from this instance
            // carries the new token.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        #endregion

        #region Upload common

        /// <summary>
        /// Paths with the upload/ prefix receive media bytes; the data paths below take metadata
        /// requests only.
        /// </summary>
        const string UploadVideoEndpoint = "upload/youtube/v3/videos";
        const string UploadCaptionsEndpoint = "upload/youtube/v3/captions";
        const string UploadDriveEndpoint = "upload/drive/v3/files";
        const string YoutubeDataEndpoint = "youtube/v3/";
        const string DriveDataEndpoint = "drive/v3/files/";
        const string OAuth2Endpoint = "oauth2/v3/";

        /// <summary>
        /// Starts a resumable upload by posting the metadata JSON with headers that announce the
        /// whole file's size and type. Returns a session whose SessionData is the upload URL and
        /// whose range covers the first chunk, or null on failure. Both public init methods pass
        /// their own endpoint, query and metadata object here.
        /// </summary>
        protected virtual VideoUploadSession InitVideoUploadInternal(string filePath, string url, string args, object data)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Allows exactly one extra attempt, made after a token refresh.
            var tryAgain = true; 

            while (true)
            {
                try
                {
                    var fileInfo = new FileInfo(filePath);
                    if (fileInfo == null)
                    {
                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, file not found");
                        return null;
                    }

                    // A null data object sends an empty JSON body; the request still declares the
                    // media that follows.
                    using (StringContent stringContent = new StringContent(data != null ? JsonConvert.SerializeObject(data) : "", Encoding.UTF8, "application/json"))
                    {
                        // The declared total length must match the file later sent in chunks,
                        // because every Content-Range header repeats fileInfo.Length as the total.
                        stringContent.Headers.Add("X-Upload-Content-Length", fileInfo.Length.ToString());
                        stringContent.Headers.Add("X-Upload-Content-Type", "video/*");
                        var res = Post(url, stringContent, args);
                        if (res != null && res.IsSuccessStatusCode)
                        {
                            IEnumerable<string> values;
                            // Every chunk PUT goes to the URL in Location. Without it the upload
                            // cannot continue, so this returns null at once, with no token retry.
                            if (!res.Headers.TryGetValues("Location", out values) || values.Count() == 0)
                            {
                                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, no Location header");
                                return null;
                            }

                            // The session starts at offset 0 and EndOffset caps the first chunk. A
                            // 500,000-byte file gets EndOffset 500000 and goes up in one PUT; a 3
                            // MB file gets 1048576. VideoId receives its real value only when the
                            // final chunk completes.
                            var session = new VideoUploadSession()
                            {
                                SessionData = values.First(),
                                VideoId = "dummy",
                                StartOffset = 0,
                                EndOffset = Math.Min(ChunkSize, fileInfo.Length)
                            };

                            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
                            return session;
                        }
                        else
                        {
                            // A failed status logs the response body, then falls through to the
                            // token-refresh retry below.
                            var content = res == null ? "res = null" : res.Content.ReadAsStringAsync().Result;
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Request returned " + content);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and retried once like failed statuses. FileInfo.Length
                    // throws for a missing file, so that case ends up here too.
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                }

                // if we are here then the request failed,
                // if this is first try then request new access token
                if (!tryAgain) break;

                // Reached only on the first failure; the flag is cleared so a second failure exits
                // the loop.
                BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed init upload");
                tryAgain = false;

                string newAccessToken;
                // When the event yields no new token, the loop stops and the method returns null.
                if (!RaiseAuthUpdateEvent(out newAccessToken)) break;

                // The retry reuses the same file and metadata with the refreshed Bearer header.
                SetAccessToken(null, null, newAccessToken);
            }

            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");
            return null;
        }

        /// <summary>
        /// Uploads the single chunk named by the session's offsets; the caller loops until
        /// StartOffset equals EndOffset. Works on a clone, so the caller's object stays at the last
        /// known good position. It returns the advanced clone after a 308 reply, and a finished
        /// clone with the file length in both offsets and VideoId set on success. It returns the
        /// unchanged clone on cancellation and null on any error.
        /// </summary>
        protected virtual VideoUploadSession VideoUploadInternal(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken)
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");
            // Because the clone is returned and the original untouched, a caller receiving null
            // can resend the same session to retry that chunk.
            session = (VideoUploadSession)session.Clone();
            connectionError = false;

            // no more chunks 
            if (session.StartOffset >= session.EndOffset)
            {
                // After completion both offsets equal the file length, so calling again sends
                // nothing and returns the finished session.
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit no more upload chunks");
                return session;
            }

            var tryAgain = true;

            while (true)
            {
                try
                {
                    var fileInfo = new FileInfo(filePath);
                    if (fileInfo == null)
                    {
                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, file not found");
                        return null;
                    }

                    // open the file and extract specified chunk 
                    using (var stream          = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // chunkLen is at most ChunkSize, so the int cast below cannot overflow.
                        var chunkLen = session.EndOffset - session.StartOffset;
                        // Seeks to the first unsent byte; FileShare.Read lets other readers keep
                        // the file open meanwhile.
                        stream.Position = session.StartOffset;
                        var buffer = new byte[chunkLen];
                        stream.Read(buffer, 0, (int)chunkLen);

                        using (var byteArrayContent = new ByteArrayContent(buffer))
                        {
                            byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("video/*");
                            // Content-Range ends are inclusive, hence EndOffset - 1. The first
                            // chunk of a 2,500,000-byte file is sent as bytes 0-1048575/2500000.
                            byteArrayContent.Headers.ContentRange = new ContentRangeHeaderValue(session.StartOffset, session.EndOffset - 1, fileInfo.Length);

                            // call PutAsync with that content 
                            HttpResponseMessage res = null;

                            try
                            {
                                // A supplied token lets the caller abort a slow chunk; .Result
                                // blocks this thread either way.
                                if (cancelToken.HasValue)
                                {
                                    res = httpClient.PutAsync(session.SessionData, byteArrayContent, cancelToken.Value).Result;
                                }
                                else
                                {
                                    res = httpClient.PutAsync(session.SessionData, byteArrayContent).Result;
                                }
                            }
                            catch (Exception e)
                            {
                                // .Result wraps failures in an AggregateException, so cancellation
                                // is detected through InnerException. Cancelling returns the clone
                                // with its offsets unchanged, and the same chunk can be sent again
                                // later.
                                if (e.InnerException is TaskCanceledException)
                                {
                                    BBLog.Error(MethodInfo.GetCurrentMethod(), "PutAsync cancelled");
                                    return session;
                                }
                                else
                                {
                                    // Other transport failures set connectionError and return null
                                    // directly, skipping the token-refresh retry.
                                    BBLog.Error(MethodInfo.GetCurrentMethod(), "PutAsync exception");
                                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                                    connectionError = true;
                                }

                                return null;
                            }

                            if (res != null)
                            { 
                                try
                                {
                                    // Status 308 means the server holds part of the file and
                                    // expects more. It is compared by number, and the Range header
                                    // reports how many bytes arrived.
                                    if (res.StatusCode == (HttpStatusCode)308)
                                    {
                                        // get Range header 
                                        IEnumerable<string> values;
                                        if (!res.Headers.TryGetValues("Range", out values) || values.Count() == 0)
                                        {
                                            // A 308 reply without a Range header ends this call
                                            // with null.
                                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, no Range header");
                                            return null;
                                        }

                                        // parse the Range response header 
                                        long rangeStart = -1, rangeEnd = -1;
                                        try
                                        {
                                            // The pattern is anchored to the whole header, so at
                                            // most one match sets the values. "bytes=0-1048575"
                                            // gives from 0 and to 1048575. A value that does not
                                            // match leaves both at -1, which leads to the error
                                            // branch below.
                                            var regex = new Regex(@"^bytes\s*=\s*(?<from>[^=\s]+)\s*-\s*(?<to>[^=\s]+)\s*$", RegexOptions.Compiled);
                                            foreach (Match match in regex.Matches(values.First()))
                                            {
                                                rangeStart = long.Parse(match.Groups["from"].Value);
                                                rangeEnd = long.Parse(match.Groups["to"].Value);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed parsing Range header: " + values.First());
                                            BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                                            return null;
                                        }

                                        if (rangeStart >= 0 && rangeEnd >= 0)
                                        {
                                            // start next data chunk from the next offset 
                                            session.StartOffset = rangeEnd + 1;
                                            session.EndOffset = Math.Min(session.StartOffset + ChunkSize, fileInfo.Length);
                                            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");
                                            return session;
                                        }
                                        else
                                        {
                                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed parsing Range header: " + values.First());
                                            return null;
                                        }
                                    }
                                    else if (res.IsSuccessStatusCode)
                                    {
                                        // upload is complete 
                                        dynamic responseObject = JsonConvert.DeserializeObject<dynamic>(res.Content.ReadAsStringAsync().Result);
                                        // Setting both offsets to the length makes any further
                                        // call return at the early no-more-chunks check.
                                        session.StartOffset = session.EndOffset = fileInfo.Length;
                                        session.VideoId = (string)responseObject.id;
                                        BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");
                                        return session;
                                    }
                                    else
                                    {
                                        // Any other status logs its body and falls through to the
                                        // single token-refresh retry.
                                        var resultContent = res.Content.ReadAsStringAsync().Result;
                                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Request returned " + resultContent);
                                    }
                                }
                                finally
                                {
                                    // Disposes the response on every branch, including the returns
                                    // above.
                                    res.Dispose();
                                }
                            }
                            else
                            {
                                BBLog.Error(MethodInfo.GetCurrentMethod(), "PutAsync returned null");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                }

                // if we are here then the request failed,
                // if this is first try then request new access token
                if (!tryAgain) break;

                BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed upload");
                tryAgain = false;

                string newAccessToken;
                if (!RaiseAuthUpdateEvent(out newAccessToken)) break;

                SetAccessToken(null, null, newAccessToken);
            }

            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");
            return null;
        }

        /// <summary>
        /// Posts captions as multipart form data: JSON metadata naming the video and language, plus
        /// the SRT text as UTF-8 bytes. It needs the raw id stored by VideoUploadInternal, because
        /// after FinishVideoUpload that field holds a watch URL. It makes no token retry. Any
        /// exception, even one not caused by the network, sets connectionError.
        /// </summary>
        public bool VideoUploadSubtitles(VideoUploadSession session, string srt, string langCode, out bool connectionError)
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");
            connectionError = false;

            try
            {
                // The language code also serves as the caption track's name, e.g. "en" for both.
                var metadata = new
                {
                    snippet = new
                    {
                        videoId = session.VideoId,
                        language = langCode,
                        name = langCode
                    }
                };

                using (var content = new MultipartFormDataContent())
                {
                    using (var metadataContent = new StringContent(JsonConvert.SerializeObject(metadata), Encoding.UTF8, "application/json"))
                    {
                        content.Add(metadataContent, "metadata");

                        using (var srtContent = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(srt)))
                        {
                            content.Add(srtContent, "srt");

                            // Success is judged only by a non-null deserialized response; the
                            // content of the reply is not inspected.
                            var res = PostAsync<object>(UploadCaptionsEndpoint, content, "part=snippet").Result;
                            if (res != null)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                connectionError = true;
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
            }

            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");
            return false;
        }

        #endregion


        #region YouTube upload

        /// <summary>
        /// YouTube takes title, description and privacy here at init, unlike the Drive path.
        /// Privacy is the enum name in lower case, e.g. Unlisted becomes "unlisted". The category
        /// id is fixed for every upload.
        /// </summary>
        public override VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy)
        {
            var data = new
            {
                snippet = new
                {
                    title       = title,
                    description = description,
                    categoryId  = 20
                },
                status = new
                {
                    privacyStatus = privacy.ToString().ToLower()
                }
            };

            // Requests a resumable session and asks that the snippet and status parts of the
            // metadata be stored.
            return InitVideoUploadInternal(filePath, UploadVideoEndpoint, "uploadType=resumable&part=snippet,status", data);
        }

        public override VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken = null)
        {
            // Same chunk logic as Drive; repeat until the returned session's StartOffset equals
            // its EndOffset.
            return VideoUploadInternal(session, filePath, out connectionError, cancelToken);
        }

        public override bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError)
        {
            // YouTube metadata is set on init; only the video id becomes its watch address
            connectionError = false;
            // Rewrites VideoId on the caller's object, so it should run once per session and after
            // any caption upload. An id "abc" becomes the watch address ending in v=abc.
            session.VideoId = "https://www.youtube.com/watch?v=" + session.VideoId;
            return true;
        }

        public override bool CancelVideoUpload(VideoUploadSession session)
        {
            // Sends no request and always reports success.
            return true;
        }

        #endregion


        #region Google drive upload

        /// <summary>
        /// Sends initial upload request.
        /// Returns session object containing information about upload progress. 
        /// </summary>
        public VideoUploadSession InitVideoUploadDrive(string filePath, string fileName)
        {
            // The file name doubles as the Drive description.
            var data = new 
            {
                name = fileName,
                description = fileName
            };

            // Drive needs only the resumable upload type; the metadata object alone sets name and
            // description.
            return InitVideoUploadInternal(filePath, UploadDriveEndpoint, "uploadType=resumable", data);
        }


        /// <summary>
        /// Uploads next video chunk.
        /// Returns updated session object containing information about upload progress. 
        /// </summary>
        public VideoUploadSession VideoUploadDrive(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken = null)
        {
            // On the last chunk the stored VideoId is the Drive file id, which
            // FinishVideoUploadDrive uses to build its requests.
            return VideoUploadInternal(session, filePath, out connectionError, cancelToken);
        }
                
        /// <summary>
        ///  Tries to get sharing link to uploaded video
        /// </summary>
        public GoogleDriveFile FinishVideoUploadDrive(VideoUploadSession session, VideoPrivacy privacy, out bool connectionError)
        {
            // Fetches the uploaded file's view and download links, retrying once with a refreshed
            // token. For Public or Unlisted privacy it then adds a reader permission for anyone,
            // again with one retry. Returns the file with its links, or null if the fetch failed;
            // a permission failure still returns the file. Such a failure shows only through
            // connectionError and the log.
            connectionError = false;
            GoogleDriveFile file = null;
            var tryAgain = true;

            // get file webViewLink (video playing link) and webContentLink (direct download link)
            while (true)
            {
                try
                {
                    // The fields parameter limits the reply to the two links, so other
                    // GoogleDriveFile members stay unset.
                    file = Get<GoogleDriveFile>(DriveDataEndpoint + session.VideoId, "fields=webContentLink,webViewLink");
                }
                catch (Exception e)
                {
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Get<GoogleDriveFile> exception");
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                    connectionError = true;
                }

                // Stops when the file arrived or the single retry has been used.
                if (file != null || !tryAgain) break;

                BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed getting file info");
                tryAgain = false;

                string newAccessToken;
                if (!RaiseAuthUpdateEvent(out newAccessToken)) break;

                BBLog.Info(MethodInfo.GetCurrentMethod(), "Got new access token, retry");
                SetAccessToken(null, null, newAccessToken);
            }

            if (file != null)
            {
                // if we want to make this file accessible, we need to set the permissions 
                if (privacy == VideoPrivacy.Public || privacy == VideoPrivacy.Unlisted)
                {
                    var success = false;
                    tryAgain = true;

                    while (true)
                    {
                        try
                        {
                            // "anyone" with role "reader" lets anyone holding the link read the
                            // file. allowFileDiscovery is true only for Public, so an Unlisted
                            // file stays reachable by link alone.
                            var data = new
                            {
                                role = "reader",
                                type = "anyone",
                                allowFileDiscovery = privacy == VideoPrivacy.Public      // qq maybe not a good idea, but it's the easiest to implement
                            };

                            // The permission is created by posting to the file's own permissions
                            // collection, addressed by the Drive file id.
                            var res = Post(DriveDataEndpoint + session.VideoId + "/permissions", data);
                            
                            // Only the status is checked; the created permission in the body is
                            // not read.
                            success = res.IsSuccessStatusCode;
                            if (!success)
                            {
                                BBLog.Error(MethodInfo.GetCurrentMethod(), "Post for permissions returned {0}", res.StatusCode);
                            }
                        }
                        catch (Exception e)
                        {
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Get exception");
                            BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                            connectionError = true;
                        }

                        if (success || !tryAgain) break;

                        BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed creating permissions");
                        tryAgain = false;

                        string newAccessToken;
                        if (!RaiseAuthUpdateEvent(out newAccessToken)) break;

                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Got new access token, retry");
                        SetAccessToken(null, null, newAccessToken);
                    }
                }
            }

            // The links come from the first GET; the permission step does not change this object.
            return file;
        }


        public bool CancelVideoUploadDrive(VideoUploadSession session)
        {
            // Sends no request and always reports success.
            return true;
        }

        #endregion


        #region Live streaming

        /// <summary>
        /// Used lower-cased as the broadcast's privacyStatus, e.g. Unlisted becomes "unlisted".
        /// </summary>
        public enum LiveStreamPrivacy
        {
            Private,
            Unlisted,
            Public
        }


        /// <summary>
        /// Paging summary of list replies; field names match the JSON properties, so Newtonsoft
        /// fills them without attributes.
        /// </summary>
        public class PageInfo
        {
            public int totalResults;
            public int resultsPerPage;
        }

        /// <summary>
        /// Common envelope of list replies; only the first page is read, since no caller follows
        /// nextPageToken.
        /// </summary>
        public class BaseResult
        {
            public string kind;
            public string etag;
            public string nextPageToken;
            public string prevPageToken;
            public PageInfo pageInfo;
        }


        public class LiveStreamSnippet
        {
            public DateTime publishedAt;
            public string channelId;
            public string title;
            public string description;
            public bool isDefaultStream;
        }

        public class LiveStreamIngestionInfo
        {
            public string streamName;
            public string ingestionAddress;
            public string backupIngestionAddress;
        }

        /// <summary>
        /// ingestionInfo is where the streaming URL and key come from; only rtmp streams with it
        /// are used.
        /// </summary>
        public class LiveStreamCDN
        {
            public string ingestionType;
            public LiveStreamIngestionInfo ingestionInfo;
            public string resolution;
            public string frameRate;
        }

        public class LiveStreamContentDetails
        {
            public string closedCaptionsIngestionUrl;
            public bool isReusable;
        }

        /// <summary>
        /// Also sent as the request body when creating a stream; unset members serialize as null.
        /// </summary>
        public class LiveStream
        {
            public string kind;
            public string etag;
            public string id;
            public LiveStreamSnippet snippet;
            public LiveStreamCDN cdn;
            public LiveStreamContentDetails contentDetails;
        }

        public class LiveStreamResult : BaseResult
        {
            public LiveStream[] items;
        }


        public class VideoSnippet
        {
            public DateTime publishedAt;
            public string channelId;
            public string title;
            public string description;
            public string[] tags;
            public string categoryId;
        }

        /// <summary>
        /// Read and written back when tags are set on a new broadcast.
        /// </summary>
        public class Video
        {
            public string kind;
            public string etag;
            public string id;
            public VideoSnippet snippet;
        }

        public class VideoResult: BaseResult
        {
            public Video[] items;
        }


        public class LiveBroadcastSnippet
        {
            public string title;
            public string description;
            /// <summary>
            /// Kept as a string and filled in ISO 8601 round-trip format.
            /// </summary>
            public string scheduledStartTime;
        }

        public class LiveBroadcastStatus
        {
            public string lifeCycleStatus;
            public string privacyStatus;
            public string recordingStatus;
            public bool selfDeclaredMadeForKids;
        }

        public class LiveBroadcastContentDetails
        {
            /// <summary>
            /// Links a broadcast to the stream whose ingestion data it uses;
            /// GetAvailableLiveBroadcast follows it.
            /// </summary>
            public string boundStreamId;
            public string latencyPreference;
            public bool enableAutoStart;
            public bool enableAutoStop;
        }

        /// <summary>
        /// Serves as both the creation body and the parsed reply of broadcast requests.
        /// </summary>
        public class LiveBroadcast
        {
            public string kind;
            public string etag;
            public string id;
            public LiveBroadcastSnippet snippet;
            public LiveBroadcastStatus status;
            public LiveBroadcastContentDetails contentDetails;
        }


        public class LiveBroadcastResult : BaseResult
        {
            public LiveBroadcast[] items;
        }


        /// <summary>
        /// Looks up a stream by id and returns the first one that is rtmp with ingestion info, or
        /// null. Exceptions are not caught here and reach the caller's handler.
        /// </summary>
        LiveStream GetLiveStream(string streamId)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Only the id and cdn parts are requested, so snippet and contentDetails stay null on
            // returned streams.
            var liveStreamsResult = Get<LiveStreamResult>(YoutubeDataEndpoint + "liveStreams", "part=id,cdn&maxResults=20&id=" + streamId);

            // A stream with no cdn or ingestion data cannot supply a URL and key, so it is
            // filtered out before use.
            if (liveStreamsResult?.items != null && liveStreamsResult.items.Count() > 0)
            {
                // If's not "rtmp" of if there is no valid ingestionInfo then it will not work for streaming
                // Possible fix: bind another created "rtmp" live stream before going live 

                var suitableStreams = liveStreamsResult.items.Where(x => x.cdn != null && x.cdn.ingestionType == "rtmp" && x.cdn.ingestionInfo != null).ToArray();
                if (suitableStreams.Count() > 0)
                {
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with success");
                    return suitableStreams[0];
                }
                else
                {
                    BBLog.Warning(MethodInfo.GetCurrentMethod(), "Not a RTMP stream");
                }
            }
            else
            {
                BBLog.Warning(MethodInfo.GetCurrentMethod(), "No bound streams");
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with null");
            return null;
        }


        /// <summary>
        /// Lists up to 20 of the user's broadcasts and returns the first in "ready" state whose
        /// bound stream passes GetLiveStream's rtmp check. The result is Success with liveStream
        /// set, NoStreams when none qualify, or ConnectionProblem for any exception.
        /// </summary>
        VideoStreamResult GetAvailableLiveBroadcast(out LiveStream liveStream)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            liveStream = null;

            try
            {
                var liveBroadcastsResult = Get<LiveBroadcastResult>(YoutubeDataEndpoint + "liveBroadcasts", "part=id,snippet,contentDetails,status&maxResults=20&broadcastType=all&mine=true");
                if (liveBroadcastsResult != null)
                {
                    // The list is logged in full first, to show every broadcast's state before one
                    // is chosen.
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Found {0} broadcasts, enum", liveBroadcastsResult.items.Count());
                    foreach (var broadcast in liveBroadcastsResult.items)
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Broadcast {0}, status {1}", broadcast.id, broadcast.status?.lifeCycleStatus);
                    }
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "End broadcasts enum");

                    foreach (var broadcast in liveBroadcastsResult.items)
                    {
                        // lifeCycleStatus changes: live->liveStarting->liveStarting->created
                        // So when we end live stream (lifeCycleStatus "live") we immediately start new one.
                        // It can take about 30 sec for status change from "live" to "liveStarting". In the meantime we can get this same broadcast, 
                        // which will have 'boundStreamId' binded to stopped stream.

                        // qq90 removed "liveStarting" and "created" check as it does not work if stream is stopped and broadcast transition to complete but there are no new broadcast created
                        //          now its possible to have several broadcasts in "ready" state, we need to take one with correct binded stream

                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Check broadcast: {0}", broadcast.id);
                        // Only "ready" broadcasts are looked at; for any other state liveStream
                        // stays null and the loop moves on.
                        if (broadcast.status?.lifeCycleStatus == "ready")
                        {
                            // get info about attached live stream
                            liveStream = GetLiveStream(broadcast.contentDetails.boundStreamId);
                        }

                        // The first qualifying broadcast wins; later ones are not checked.
                        if (liveStream != null)
                        {
                            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with success");
                            return VideoStreamResult.Success;
                        }
                    }
                }
                
                // there are no active broadcasts
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with no default streams");

                // Also reached when the list request returns null.
                return VideoStreamResult.NoStreams;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit with connection problem");
                return VideoStreamResult.ConnectionProblem;
            }
        }

        /// <summary>
        /// Creates a broadcast, optionally tags it, creates a single-use rtmp stream and binds the
        /// stream to the broadcast, in that order. Success requires the bind to succeed, and only
        /// then is liveStream returned. An earlier failure returns NoStreams with the broadcast
        /// already created left in place; exceptions give ConnectionProblem.
        /// </summary>
        VideoStreamResult CreateLiveBroadcast(string title, string description, string tags, LiveStreamPrivacy privacy, out LiveStream liveStream)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            liveStream = null;

            try
            {
                // create broadcast
                if (string.IsNullOrEmpty(title)) title = "Untitled";
                // An empty or null title was replaced by "Untitled" just above.
                LiveBroadcast broadcast = new LiveBroadcast();
                broadcast.snippet = new LiveBroadcastSnippet();
                broadcast.snippet.title = title;
                broadcast.snippet.description = description;
                // Scheduled ten seconds ahead. The auto start and stop flags below let the service
                // move the broadcast with the bound stream's activity, and this class makes no
                // transition calls.
                broadcast.snippet.scheduledStartTime = DateTime.UtcNow.AddSeconds(10).ToString("o");
                broadcast.status = new LiveBroadcastStatus();
                broadcast.status.privacyStatus = privacy.ToString().ToLower();
                broadcast.status.selfDeclaredMadeForKids = false;
                broadcast.contentDetails = new LiveBroadcastContentDetails();
                broadcast.contentDetails.latencyPreference = "low";
                broadcast.contentDetails.enableAutoStart = true;
                broadcast.contentDetails.enableAutoStop = true;
                // The reply replaces the local object, giving it the server id; a null reply means
                // creation failed.
                broadcast = Post<LiveBroadcast>(YoutubeDataEndpoint + "liveBroadcasts", broadcast, "part=id,snippet,contentDetails,status");

                if (broadcast != null)
                {
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Created broadcast {0}, status {1}", broadcast.id, broadcast.status?.lifeCycleStatus);

                    // apply tags
                    if (!string.IsNullOrWhiteSpace(tags))
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Set broadcast tags");

                        // The broadcast id is used to fetch the matching video. Its snippet is
                        // read first, so the PUT sends back the existing title and category
                        // together with the new tags.
                        var resItems = Get<VideoResult>(YoutubeDataEndpoint + "videos", "part=id,snippet&id=" + broadcast.id);
                        if (resItems?.items != null && resItems.items.Count() > 0)
                        {
                            var item = resItems.items[0];
                            // The tag string is comma-separated and each entry trimmed: "music,
                            // live ,art" becomes music, live and art.
                            var tagsA = tags.Split(',');
                            for (int i=0; i < tagsA.Count(); i++)
                            {
                                tagsA[i] = tagsA[i].Trim();
                            }
                            item.snippet.tags = tagsA;
                            item = Put<Video>(YoutubeDataEndpoint + "videos", item, "part=id,snippet&id=" + broadcast.id);
                            if (item == null)
                            {
                                // A tag failure is only logged; the stream is created anyway.
                                BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed updating broadcast tags");
                            }
                        }
                    }

                    // create stream (we'll bind it to broadcast later due to YouTube API restrictions and workflow)
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Creating temporary live stream");

                    // isReusable false ties this stream key to one broadcast. Variable resolution
                    // and frame rate leave the format to the encoder.
                    liveStream = new LiveStream();
                    liveStream.snippet = new LiveStreamSnippet();
                    liveStream.snippet.title = "Temporary stream key";
                    liveStream.cdn = new LiveStreamCDN();
                    liveStream.cdn.frameRate = "variable";
                    liveStream.cdn.ingestionType = "rtmp";
                    liveStream.cdn.resolution = "variable";
                    liveStream.contentDetails = new LiveStreamContentDetails();
                    liveStream.contentDetails.isReusable = false;
                    // The reply includes cdn.ingestionInfo filled by the server, which the callers
                    // turn into the URL and key.
                    liveStream = Post<LiveStream>(YoutubeDataEndpoint + "liveStreams", liveStream, "part=id,cdn,snippet,contentDetails");
                    if (liveStream != null)
                    {
                        // The bind call has no body; both ids travel in the query string.
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Created new live stream, bind it to broadcast");

                        // bind new stream to broadcast
                        if (Post<LiveBroadcast>(YoutubeDataEndpoint + "liveBroadcasts/bind", null, "part=id&id=" + broadcast.id + "&streamId=" + liveStream.id) != null)
                        {
                            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with success");
                            return VideoStreamResult.Success;
                        }
                        else
                        {
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed binding created live stream");
                            // Cleared so callers never get a stream that is not bound to the
                            // broadcast.
                            liveStream = null;
                        }
                    }
                    else
                    {
                        BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed creating live stream");
                    }
                }
                else
                {
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed creating live broadcast");
                }
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with no streams");
                return VideoStreamResult.NoStreams;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit with connection problem");
                return VideoStreamResult.ConnectionProblem;
            }
        }


        /// <summary>
        /// Reuses an existing ready broadcast. It maps the stream's ingestion address to URL and
        /// its stream name to Key; on any other result streamParams stays null. GetLiveStream's
        /// filter ensures ingestionInfo is present on success.
        /// </summary>
        public override VideoStreamResult GetStreamingParams(out VideoStreamParams streamParams)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            streamParams = null;

            var res = GetAvailableLiveBroadcast(out var liveStream);
            if (res == VideoStreamResult.Success)
            {
                streamParams = new VideoStreamParams()
                {
                    URL = liveStream.cdn.ingestionInfo.ingestionAddress,
                    Key = liveStream.cdn.ingestionInfo.streamName
                };
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with result {0}", res);
            return res;
        }

        /// <summary>
        /// Same mapping as GetStreamingParams, but for a broadcast and stream created just now with
        /// the given metadata.
        /// </summary>
        public VideoStreamResult CreateNewStream(string title, string description, string tags, LiveStreamPrivacy privacy, out VideoStreamParams streamParams)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            streamParams = null;

            var res = CreateLiveBroadcast(title, description, tags, privacy, out var liveStream);
            if (res == VideoStreamResult.Success)
            {
                streamParams = new VideoStreamParams()
                {
                    URL = liveStream.cdn.ingestionInfo.ingestionAddress,
                    Key = liveStream.cdn.ingestionInfo.streamName
                };
            }
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with result {0}", res);
            return res;
        }
        #endregion


        #region Sign in

        /// <summary>
        /// With a refresh token it first checks the current access token by itself. Only if that
        /// fails does it refresh, store the new tokens in the ref parameters and check again.
        /// Success fills Scopes and UserId from the token info reply. A connection error during
        /// refresh returns null instead of a result object; other exceptions return Result false
        /// with connectionError set.
        /// </summary>
        public override GetAccessTokenStateResult GetAccessTokenState(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
        {
            connectionError = false;

            // if we have refreshToken then first try it, because accessToken could have expired
            if (!string.IsNullOrEmpty(refreshToken))
            {
                // The null refresh token makes the inner call skip refreshing and query token info
                // only, so recursion goes one level deep.
                string dummyRefreshToken = null;
                var res = GetAccessTokenState(clientId, clientSecret, ref dummyRefreshToken, ref accessToken, out connectionError);
                // A valid current token returns at once, without contacting the token endpoint.
                if (res.Result) return res;
            }

            var result = new GetAccessTokenStateGoogleResult()
            {
                Result = false
            };
            
            try
            {
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    // The token endpoint may omit a new refresh token; the old one is then kept.
                    var refreshTokenRes = RefreshToken("oauth2/v3/token", clientId, clientSecret, refreshToken, out connectionError);
                    // A null result without a connection error means the refresh was refused; the
                    // code goes on to check whichever access token it holds.
                    if (refreshTokenRes != null)
                    {
                        if (!string.IsNullOrEmpty(refreshTokenRes.RefreshToken))
                        {
                            refreshToken = refreshTokenRes.RefreshToken;
                        }
                        accessToken = refreshTokenRes.AccessToken;
                    }
                    else if (connectionError)
                    {
                        // early exit
                        return null;
                    }
                }

                // https://developers.google.com/identity/protocols/OAuth2UserAgent
                var info = GetAsync<dynamic>("oauth2/v3/tokeninfo", "access_token=" + accessToken).Result;
                if (info != null)
                {
                    result.Result = true;
                    // The scope value is space-separated, so "a b" yields two entries; sub
                    // identifies the account.
                    result.Scopes = ((string)info.scope).Split(' ');
                    result.UserId = (string)info.sub;
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                connectionError = true;
            }

            return result;
        }

        /// <summary>
        /// Revokes the refresh token when present, otherwise the access token. It uses its own
        /// client because the revoke URL is on a different host from the base address. Failures of
        /// every kind, including exceptions, are ignored; the ID and permission parameters are not
        /// used.
        /// </summary>
        public override void RevokePermissions(string clientId, string clientSecret, string refreshToken, string accessToken, string userId = null, string permissions = null)
        {
            try
            {
                var content = new Dictionary<string, string>() { { "token", string.IsNullOrEmpty(refreshToken) ? accessToken : refreshToken } };
                using (var client = new HttpClient())
                {
                    using (var httpResult = client.PostAsync("https://accounts.google.com/o/oauth2/revoke", GetPayload(content)).Result)
                    {
                        // status doesn't matter
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Same token order as GetAccessTokenState: the current access token first, then a refresh
        /// and a second try. It returns the profile's email, picture URL and name, or null on
        /// failure. A null return leaves connectionError as the only sign of whether the network
        /// failed.
        /// </summary>
        public UserInfoResult GetUserInfo(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
        {
            connectionError = false;

            // if we have refreshToken then first try it, because accessToken could have expired
            if (!string.IsNullOrEmpty(refreshToken))
            {
                string dummyRefreshToken = null;
                // The inner call has no refresh token, so it only queries the user info endpoint
                // with the current access token.
                var tmpRes = GetUserInfo(clientId, clientSecret, ref dummyRefreshToken, ref accessToken, out connectionError);
                if (tmpRes != null)
                {
                    return tmpRes;
                }
            }

            try
            {
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    var refreshTokenRes = RefreshToken("oauth2/v3/token", clientId, clientSecret, refreshToken, out connectionError);
                    if (refreshTokenRes != null)
                    {
                        if (!string.IsNullOrEmpty(refreshTokenRes.RefreshToken))
                        {
                            refreshToken = refreshTokenRes.RefreshToken;
                        }
                        accessToken = refreshTokenRes.AccessToken;
                    }
                    else if (connectionError)
                    {
                        // early exit
                        return null;
                    }
                }

                // GET https://www.googleapis.com/oauth2/v3/userinfo?access_token=???
                var info = GetAsync<dynamic>("oauth2/v3/userinfo", "access_token=" + accessToken).Result;
                // A null reply falls through to return null without setting connectionError.
                if (info != null)
                {
                    var ret = new UserInfoResult();
                    ret.Email = (string)info.email;
                    ret.PictureUrl = (string)info.picture;
                    ret.Name = (string)info.name;
                    return ret;
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                connectionError = true;
            }

            return null;
        }

        #endregion


        #region User authentication

        /// <summary>
        /// Prepares a browser sign-in with state and a code challenge. State and code_verifier are
        /// random base64url strings, and the challenge is the unpadded base64url SHA-256 of the
        /// verifier, sent with method S256. The returned data must be passed unchanged to
        /// AuthenticateInBrowser, which listens on redirectURI and checks state and the verifier.
        /// Scopes are joined with '+', the encoded form of a space.
        /// </summary>
        public static AuthInBrowserData CreateAuthData(string clientId, string[] scopes)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter, scopes: {0}", scopes);

            AuthInBrowserData data = new AuthInBrowserData();
            data.state = RESTClient.randomDataBase64url(32);
            data.code_verifier = RESTClient.randomDataBase64url(32);
            var code_challenge = RESTClient.base64urlencodeNoPadding(RESTClient.sha256(data.code_verifier));

            // The port is picked here but bound only when AuthenticateInBrowser starts its
            // listener.
            var port = RESTClient.GetRandomUnusedPort();

            data.redirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, port);

            data.url =  "https://accounts.google.com/o/oauth2/auth" +
                        "?scope=" + string.Join("+", scopes) +
                        "&redirect_uri=" + Uri.EscapeDataString(data.redirectURI) +
                        "&response_type=code" +
                        "&client_id=" + clientId +
                        "&state=" + data.state +
                        "&code_challenge=" + code_challenge +
                        "&code_challenge_method=S256";

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
            return data;
        }

        /// <summary>
        /// Receives the authorization code on the loopback address and exchanges it for tokens. It
        /// starts a listener, opens the browser, waits for one request and redirects the browser to
        /// redirectUrl. It then checks the query for error, code and state and exchanges the code
        /// with the verifier. It returns null on cancellation, authorization error, missing values,
        /// a state mismatch or an exchange exception.
        /// </summary>
        public static async Task<RefreshTokenResult> AuthenticateInBrowser(string clientId, string clientSecret, string redirectUrl, AuthInBrowserData data, CancellationToken? cancelToken = null)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Creates an HttpListener to listen for requests on that redirect URI.
            var httpListener = new HttpListener();
            httpListener.Prefixes.Add(data.redirectURI);
            // The listener starts before the browser opens, so the redirect cannot arrive before
            // anything is listening.
            httpListener.Start();

            // Opens request in the browser.
            if (!BBUtils.NavigateWeb(data.url))
            {
                // A failed browser launch is not fatal; the user can still open data.url some
                // other way and the listener keeps waiting.
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed opening web browser, but we proceed");
            }

            // Waits for the OAuth authorization response.
            HttpListenerContext context = null;

            if (cancelToken.HasValue)
            {
                try
                {
                    var t = httpListener.GetContextAsync();
                    // Wait with a token blocks this thread and throws OperationCanceledException
                    // when the token fires, unlike the awaited path below.
                    t.Wait(cancelToken.Value);
                    context = t.Result;
                }
                catch (OperationCanceledException e)
                {
                    BBLog.Warning(MethodInfo.GetCurrentMethod(), "Exit, cancelled, error: {0}", e.Message);
                    return null;
                }
            }
            else
            {
                context = await httpListener.GetContextAsync();
            }


            // Sends an HTTP response to the browser.
            var response = context.Response;
            // The browser gets a redirect to redirectUrl, so the user leaves the loopback page
            // after sign-in.
            response.Redirect(redirectUrl);

            string responseString = string.Format("<html><head></head><body></body></html>");

            var      buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            var responseOutput = response.OutputStream;
            // The write is not awaited. Its continuation waits 500 ms, then closes the output and
            // stops the listener while the method goes on to read the query.
            responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith(task =>
            {
                Thread.Sleep(500);      // sleep so response has time to reach the browser
                responseOutput.Close();
                httpListener.Stop();
                httpListener.Close();
            });

            // Checks for errors.
            var errorResponse = context.Request.QueryString.Get("error");
            // An error value means the user or the server refused authorization, e.g.
            // access_denied.
            if (errorResponse != null)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, authorization error: {0}", errorResponse);
                return null;
            }
            // A reply missing code or state cannot be checked or exchanged and is rejected.
            if (context.Request.QueryString.Get("code") == null || context.Request.QueryString.Get("state") == null)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, malformed authorization response: {0}", context.Request.QueryString);
                return null;
            }

            // extracts the code
            var code = context.Request.QueryString.Get("code");
            var incomingState = context.Request.QueryString.Get("state");

            // Compares the receieved state to the expected value, to ensure that
            // this app made the request which resulted in authorization.
            if (incomingState != data.state)
            {
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, received request with invalid state: {0}", incomingState);
                return null;
            }

            RefreshTokenResult res = null;

            try
            {
                // A fresh client with no Bearer header is enough, because the exchange
                // authenticates with client id, secret, code and verifier.
                using (GoogleClient client = new GoogleClient())
                {
                    // The redirect URI must equal the one in the authorization URL, and the
                    // verifier must hash to the challenge sent there.
                    res = await client.ExchangeAuthCodeAsync("oauth2/v3/token", clientId, clientSecret, data.code_verifier, data.redirectURI, code);
                }
            }
            catch(Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
            }

            // Logs only whether tokens were obtained, never their values.
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", res != null);
            return res;
        }
        #endregion
    }
}
