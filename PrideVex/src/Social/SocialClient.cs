using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace PrideVex.Social
{
    /// <summary>
    /// State of one chunked upload. [StartOffset, EndOffset) is the next chunk to send; the upload
    /// is done when StartOffset reaches EndOffset.
    /// </summary>
    public class VideoUploadSession : ICloneable
    {
        public string SessionData { get; set; }
        public string VideoId { get; set; }
        public long StartOffset { get; set; }
        public long EndOffset { get; set; }
        public VideoSessionError Error { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class VideoStreamParams
    {
        public string URL { get; set; }
        public string Key { get; set; }
        public string VideoId { get; set; }
    }

    /// <summary>
    /// Data of one browser sign-in, made by CreateAuthData and handed to AuthenticateInBrowser.
    /// </summary>
    public class AuthInBrowserData
    {
        public string state { get; set; }
        public string code_verifier { get; set; }
        public string redirectURI { get; set; }
        public string url { get; set; }
    }

    public class GetAccessTokenStateResult
    {
        public bool Result { get; set; }
        public string UserId { get; set; }
        public string[] Scopes { get; set; }
    }

    public class UserInfoResult
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string PictureUrl { get; set; }
        public Stream PictureStream { get; set; }
    }

    /// <summary>
    /// Reply of an OAuth2 token endpoint. RefreshToken may be empty on a refresh.
    /// </summary>
    public class RefreshTokenResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }

    public class AuthUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Set by the handler; null or empty means no new token.
        /// </summary>
        public string NewAccessToken { get; set; }
    }

    /// <summary>
    /// Base of the video sharing clients: chunked upload sessions, stream parameters and the
    /// OAuth2 token calls they share.
    /// </summary>
    public abstract class SocialClient : RESTClient
    {
        /// <summary>
        /// Raised when a request failed and a fresh access token may help; the handler puts the
        /// new token into the event arguments.
        /// </summary>
        public event EventHandler<AuthUpdateEventArgs> AuthUpdateEvent;

        /// <summary>
        /// Returns the client of the given provider name ("Google", "Microsoft", "Dropbox",
        /// "Facebook", "Twitch"), or null for an unknown name.
        /// </summary>
        public static SocialClient GetClient(string providerName)
        {
            switch (providerName)
            {
                case "Google":
                    return new GoogleClient();
                case "Microsoft":
                    return new MicrosoftClient();
                case "Dropbox":
                    return new DropboxClient();
                case "Facebook":
                    return new FacebookClient();
                case "Twitch":
                    return new TwitchClient();
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Unknown provider {0}", providerName);
            return null;
        }

        public abstract void SetAccessToken(string clientId, string userId, string accessToken);

        public abstract VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy);

        public abstract VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken = null);

        public abstract bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError);

        public abstract bool CancelVideoUpload(VideoUploadSession session);

        public virtual VideoStreamResult GetStreamingParams(out VideoStreamParams streamParams)
        {
            streamParams = null;
            return VideoStreamResult.Error;
        }

        public virtual GetAccessTokenStateResult GetAccessTokenState(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
        {
            connectionError = false;
            return new GetAccessTokenStateResult { Result = false };
        }

        public virtual void RevokePermissions(string clientId, string clientSecret, string refreshToken, string accessToken, string userId = null, string permissions = null)
        {
        }

        /// <summary>
        /// Runs a whole upload: init, the chunk loop, then finish. resultUrl gets the session's
        /// VideoId after finish, which each client's finish makes the video's address. A failed
        /// connection is thrown as a WebException with status ConnectFailure.
        /// </summary>
        public bool UploadVideo(string path, string title, string description, VideoPrivacy privacy, out string resultUrl)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            resultUrl = null;
            bool connectionError;

            VideoUploadSession session = InitVideoUpload(path, title, description, privacy);
            if (session == null || session.Error != VideoSessionError.Success)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, init failed");
                return false;
            }

            while (session.StartOffset < session.EndOffset)
            {
                VideoUploadSession next = VideoUpload(session, path, out connectionError);
                if (next == null)
                {
                    CancelVideoUpload(session);
                    if (connectionError)
                        throw new WebException("Upload failed", WebExceptionStatus.ConnectFailure);
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, upload failed");
                    return false;
                }
                session = next;
            }

            if (!FinishVideoUpload(session, title, description, privacy, out connectionError))
            {
                if (connectionError)
                    throw new WebException("Finish failed", WebExceptionStatus.ConnectFailure);
                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, finish failed");
                return false;
            }

            resultUrl = session.VideoId;
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with {0}", resultUrl);
            return true;
        }

        /// <summary>
        /// Asks the AuthUpdateEvent handler for a new access token; false when there is none.
        /// </summary>
        protected bool RaiseAuthUpdateEvent(out string newAccessToken)
        {
            var e = new AuthUpdateEventArgs();
            AuthUpdateEvent?.Invoke(this, e);
            newAccessToken = e.NewAccessToken;
            return !string.IsNullOrEmpty(newAccessToken);
        }

        /// <summary>
        /// Gets a new access token for the refresh token. Null on failure; connectionError is set
        /// when the request itself threw.
        /// </summary>
        protected RefreshTokenResult RefreshToken(string endpoint, string clientId, string clientSecret, string refreshToken, out bool connectionError)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            connectionError = false;
            var data = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", clientId },
                { "client_secret", clientSecret },
                { "refresh_token", refreshToken },
            };
            try
            {
                var res = Post<RefreshTokenResult>(endpoint, data);
                if (res != null && !string.IsNullOrEmpty(res.AccessToken))
                    return res;
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                connectionError = true;
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return null;
        }

        /// <summary>
        /// Trades the code of a browser sign-in for the tokens. codeVerifier is left out when
        /// null. Null on failure.
        /// </summary>
        protected async Task<RefreshTokenResult> ExchangeAuthCodeAsync(string endpoint, string clientId, string clientSecret, string codeVerifier, string redirectUri, string code)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            var data = new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "redirect_uri", redirectUri },
                { "client_id", clientId },
                { "client_secret", clientSecret },
            };
            if (codeVerifier != null)
                data.Add("code_verifier", codeVerifier);
            var res = await PostAsync<RefreshTokenResult>(endpoint, data);
            return (res != null && !string.IsNullOrEmpty(res.AccessToken)) ? res : null;
        }

        protected HttpResponseMessage Post(string endpoint)
        {
            return Post(endpoint, (HttpContent)null);
        }

        protected T Post<T>(string endpoint)
        {
            return Post<T>(endpoint, (HttpContent)null);
        }
    }
}
