/*
 * Client for the Twitch Helix API built on SocialClient. SetAccessToken stores the user id and
 * sets the bearer and Client-Id headers on the shared httpClient. GetStreamingParams then uses
 * that client to fetch the stream key, and a separate client to read the public ingest list for a
 * server URL. SetAccessToken must run first, because the key query uses UserId. The video upload
 * overrides make no requests.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using System.Reflection;
using System.Net.Http.Headers;
using System.Linq;
using BBLogLibraryCore;

namespace PrideVex.Social
{
    public class TwitchClient : SocialClient
    {
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes.
        /// </summary>
        const int ChunkSize = 1024 * 1024 * 5;
        /// <summary>
        /// Set by SetAccessToken and sent as broadcaster_id.
        /// </summary>
        string UserId;

        public TwitchClient() : base() 
        {
            // The trailing slash lets relative paths append to it, so "streams/key" resolves to
            // .../helix/streams/key.
            httpClient.BaseAddress = new Uri("https://api.twitch.tv/helix/");
        }

        public override void SetAccessToken(string clientId, string userId, string accessToken)
        {
            UserId = userId;

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            
            // Add appends rather than replaces, so removing first keeps a single Client-Id when
            // this is called again.
            httpClient.DefaultRequestHeaders.Remove("Client-Id");
            httpClient.DefaultRequestHeaders.Add("Client-Id", clientId);
        }

        /// <summary>
        /// Logs and returns null without sending a request.
        /// </summary>
        public override VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");
            
            return null;
        }

        public override VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken = null)
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

            // Out parameters must be assigned on every path.
            connectionError = false;
            BBLog.Error(MethodInfo.GetCurrentMethod() , "Failed");
            return null;
        }

        /// <summary>
        /// Reports success and no connection error without sending a request.
        /// </summary>
        public override bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError)
        {
            connectionError = false;
            return true;
        }

        public override bool CancelVideoUpload(VideoUploadSession session)
        {
            return true;
        }

        public override VideoStreamResult GetStreamingParams(out VideoStreamParams streamParams)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            // Every failure path, including the catch, returns with this left null.
            streamParams = null;

            try
            {
                var info = Get<ChannelInfoResult>("streams/key", $"broadcaster_id={UserId}");
                if (info != null)
                {
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Got channel info");

                    streamParams = new VideoStreamParams();
                    // Only the first entry of data is read.
                    streamParams.Key = info.data[0].stream_key;

                    using (var client = new HttpClient())
                    {
                        client.BaseAddress = new Uri("https://ingest.twitch.tv/ingests");

                        var ingestsRes = Get<IngestsResult>(client, "ingests");
                        if ((ingestsRes != null)
                            && (ingestsRes.ingests != null)
                            && (ingestsRes.ingests.Count() > 0))
                        {
                            // Ascending order puts the lowest priority number first.
                            var ingests = ingestsRes.ingests.OrderBy(x => x.priority).ToArray();

                            streamParams.URL = ingests[0].url_template.Replace("{stream_key}", "");
                        }
                        else
                        {
                            BBLog.Error(MethodInfo.GetCurrentMethod(), "Can't get ingest");
                        }
                    }

                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with success");

                    // Returned even when the ingest lookup failed, in which case URL is left
                    // unset.
                    return VideoStreamResult.Success;
                }
                else if (lastErrorCode == HttpStatusCode.Forbidden)
                {
                    // A null result with Forbidden as the last status is reported as
                    // TwoFARequired.
                    BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit with forbidden error");

                    return VideoStreamResult.TwoFARequired;
                }
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit with connection problem");

                // Any exception in the try block, from the requests or from reading their results,
                // maps here.
                return VideoStreamResult.ConnectionProblem;
            }

            BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit with error");

            // Reached when the key query gave null and the last status was not Forbidden.
            return VideoStreamResult.Error;
        }

        public class TwitchApiResult<T>
        {
            public T[] data;
        }

        public class ChannelInfo
        {
            public string stream_key;
        }

        public class ChannelInfoResult : TwitchApiResult<ChannelInfo>
        {
        }

        public class Ingest
        {
            public UInt64 _id;
            public double availability;
            /// <summary>
            /// "default" is a C# keyword, so the field takes another name and is mapped back to the
            /// JSON key.
            /// </summary>
            [JsonProperty("default")]
            public bool _default;
            public string name;
            public string url_template;
            /// <summary>
            /// Sort key for choosing the ingest server.
            /// </summary>
            public UInt64 priority;
        }

        public class IngestsResult
        {
            public Ingest[] ingests;
        }
    }
}
