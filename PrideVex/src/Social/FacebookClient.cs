/*
 * Uploads videos to Facebook in resumable chunks and starts and stops live streams, sending each
 * request through the inherited Post helper. An upload runs InitVideoUpload (start phase, which
 * yields a session id and the first byte range), then VideoUpload once per chunk (transfer phase,
 * with the next range taken from each reply), then FinishVideoUpload, or CancelVideoUpload to
 * abandon it. Every request carries the token kept by SetAccessToken, so that must be called
 * first. Most failures are logged and turned into null, false or a result code rather than thrown.
 */
using BBLogLibraryCore;
using System;
using System.Net.Http;
using System.Reflection;

namespace PrideVex.Social
{
    public class FacebookClient : SocialClient
    {
        /// <summary>
        /// Set only by SetAccessToken and appended to the query string of every request made in
        /// this class.
        /// </summary>
        private string accessToken;

        public FacebookClient()
        {
            // Base address of the inherited HttpClient; the paths handed to Post below, such as
            // "me/videos", are relative.
            httpClient.BaseAddress = new Uri(@"https://graph-video.facebook.com/");
        }

        /// <summary>
        /// Only the token is kept; clientId and userId are not used by this client.
        /// </summary>
        public override void SetAccessToken(string clientId, string userId, string accessToken)
        {
            this.accessToken = accessToken;
        }

        public override VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            VideoUploadSession result = null;
            try
            {
                var fileInfo = new System.IO.FileInfo(filePath);
                if (fileInfo == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
                    return result;
                }
                // The start phase sends the total file size; the reply supplies the video id, the
                // upload session id and the first byte range to send.
                dynamic requestResult = Post<dynamic>("me/videos", null, String.Format("access_token={0}&upload_phase=start&file_size={1}", accessToken, fileInfo.Length));
                if (requestResult == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, start failed");
                    return result;
                }
                // Offsets are taken as given, e.g. start 0 and end 1048576 means the first
                // VideoUpload call sends bytes 0 to 1048575.
                result = new VideoUploadSession { VideoId = requestResult.video_id, SessionData = requestResult.upload_session_id, StartOffset = requestResult.start_offset, EndOffset = requestResult.end_offset };
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
                return null;
            }
            return result;
        }

        public override bool CancelVideoUpload(VideoUploadSession session)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            try
            {
                // The reply is ignored; success just means Post did not throw.
                Post("me/videos", null, "access_token=" + accessToken + "&upload_phase=cancel&upload_session_id=" + session.SessionData);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Success");
                return true;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return false;
        }

        public override bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            connectionError = false;
            try
            {
                // Title and description go straight into the query string, so they are escaped;
                // privacy is written as a JSON object {"value":"..."} holding the enum's name.
                title = Uri.EscapeDataString(title);
                description = Uri.EscapeDataString(description);
                dynamic requestResult = Post<dynamic>("me/videos", null, String.Format("access_token={0}&upload_phase=finish&upload_session_id={1}&title={2}&description={3}&privacy={{\"value\":\"{4}\"}}&content_category=VIDEO_GAMING", accessToken, session.SessionData, title, description, privacy));
                BBLog.Info(MethodBase.GetCurrentMethod(), "Success");
                // Rewrites VideoId on the caller's own session object from the bare id into a
                // watch page URL.
                session.VideoId = "https://www.facebook.com/watch/?v=" + session.VideoId;
                // The reply's success flag is the result; if the field is missing or not a
                // boolean, the cast throws and is reported below as a connection error.
                return (bool)requestResult.success;
            }
            catch (Exception e)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Post<dynamic> exception");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                connectionError = true;
                return false;
            }
        }

        public override VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, System.Threading.CancellationToken? cancelToken = null)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            // Works on a clone so the caller's session keeps its offsets when a chunk fails or is
            // cancelled; the updated clone is what gets returned.
            session = (VideoUploadSession)session.Clone();
            connectionError = false;
            // Start at or past end means no bytes remain to send, so the unchanged clone comes
            // back without a request and the upload is ready for FinishVideoUpload.
            if (session.StartOffset >= session.EndOffset)
            {
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit no more upload chunks");
                return session;
            }
            try
            {
                var fileInfo = new System.IO.FileInfo(filePath);
                if (fileInfo == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
                    return null;
                }
                using (MultipartFormDataContent uploadContent = new MultipartFormDataContent())
                using (System.IO.FileStream fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    // The chunk is exactly the range the last reply asked for, e.g. start 1048576
                    // and end 2097152 reads 1048576 bytes starting at offset 1048576.
                    var chunkLength = session.EndOffset - session.StartOffset;
                    fileStream.Position = (long)session.StartOffset;
                    var chunkBytes = new byte[chunkLength];
                    fileStream.Read(chunkBytes, 0, (int)chunkLength);
                    using (ByteArrayContent chunkContent = new ByteArrayContent(chunkBytes))
                    {
                        // Sent as the multipart field "video_file_chunk", with a file name that
                        // keeps the source file's extension.
                        uploadContent.Add(chunkContent, "video_file_chunk", "chunk" + System.IO.Path.GetExtension(filePath));
                        dynamic requestResult = null;
                        try {
                            requestResult = Post<dynamic>("me/videos", uploadContent, String.Format("access_token={0}&upload_phase=transfer&start_offset={1}&upload_session_id={2}", accessToken, session.StartOffset, session.SessionData), cancelToken);
                        } catch (Exception e)
                        {
                            // Cancellation through cancelToken shows up as a TaskCanceledException
                            // inside the thrown exception; the clone returns with unchanged
                            // offsets so the same chunk can be sent again, and connectionError
                            // stays false.
                            if (e.InnerException is System.Threading.Tasks.TaskCanceledException)
                            {
                                BBLog.Error(MethodBase.GetCurrentMethod(), "Post<dynamic> cancelled");
                                return session;
                            }
                            else
                            {
                                // Other request failures set connectionError and return null
                                // without cancelling the session, leaving the caller free to
                                // retry.
                                BBLog.Error(MethodBase.GetCurrentMethod(), "Post<dynamic> exception");
                                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                                connectionError = true;
                                return null;
                            }

                        }
                        if (requestResult != null)
                        {
                            // The reply gives the next range; once start equals end, the next call
                            // returns at the early check above.
                            session.StartOffset = requestResult.start_offset;
                            session.EndOffset = requestResult.end_offset;
                            return session;
                        }
                    }
                }
            }
            catch (Exception e) { BBLog.Exception(MethodBase.GetCurrentMethod(), e); }
            // Reached when the reply is null or a step outside the request throws; the upload
            // session is cancelled before returning null, with connectionError left false.
            CancelVideoUpload(session);
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return null;
        }

        public override VideoStreamResult GetStreamingParams(out VideoStreamParams streamParams)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            streamParams = null;
            try 
            {
                // Creates a live video that starts broadcasting immediately; the reply carries its
                // id and secure stream URL.
                dynamic requestResult = Post<dynamic>("me/live_videos", null, "status=LIVE_NOW&access_token=" + accessToken);
                if (requestResult != null)
                {
                    streamParams = new VideoStreamParams { VideoId = requestResult.id, URL = requestResult.secure_stream_url };
                    streamParams.Key = "";
                    var lastSeparator = streamParams.URL.LastIndexOf('/');
                    if (lastSeparator != -1)
                    {
                        streamParams.Key = streamParams.URL.Substring(lastSeparator + 1);
                        streamParams.URL = streamParams.URL.Remove(lastSeparator + 1);
                    }
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with success");
                    return VideoStreamResult.Success;
                }
            }
            catch (Exception e) 
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with connection problem");
                return VideoStreamResult.ConnectionProblem;
            }
            // A null reply counts as Error, while a thrown exception counts as ConnectionProblem.
            BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with error");
            return VideoStreamResult.Error;
        }

        /// <summary>
        /// Ends a broadcast by posting end_live_video to the video's own path, such as the VideoId
        /// from GetStreamingParams; not an override, so callers need a FacebookClient reference.
        /// </summary>
        public VideoStreamResult StopStream(string videoId)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            try
            {
                // A null id becomes an empty relative path instead of throwing.
                dynamic requestResult = Post<dynamic>(videoId ?? "", null, "end_live_video=true&access_token=" + accessToken);
                if (requestResult != null)
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with success");
                    return VideoStreamResult.Success;
                }
            }
            catch (Exception e) 
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with connection problem");
                return VideoStreamResult.ConnectionProblem;
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with error");
            return VideoStreamResult.Error;
        }
    }
}
