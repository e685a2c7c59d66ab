/*
 * Uploads a local video file to Dropbox through an upload session and publishes it with a shared
 * link, and also checks, refreshes and revokes OAuth2 tokens and builds the PKCE browser login.
 * InitVideoUpload opens the session and sets the first chunk range. VideoUpload is then called
 * repeatedly, sending one chunk per call and returning an advanced copy of the session.
 * FinishVideoUpload commits the file and stores the link URL in VideoId. All requests share the
 * Authorization header set by SetAccessToken, and most methods retry once after
 * RaiseAuthUpdateEvent supplies a new token.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using BBLogLibraryCore;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Reflection;
using PrideVex.Social;

namespace PrideVex.Social
{
	public class DropboxClient : SocialClient
	{
		/// <summary>
		/// Chunk size of 1 MiB (1024 * 1024). Each chunk is read fully into memory before it is
		/// sent.
		/// </summary>
		private const int ChunkSize = 1048576;
    	/// <summary>
    	/// Upload calls go to the content host with absolute URLs ("start", "append_v2" or "finish"
    	/// is appended), while the other calls use paths relative to the BaseAddress set in the
    	/// constructor.
    	/// </summary>
    	private const string UploadVideoEndpoint = "https://content.dropboxapi.com/2/files/upload_session/";
    	private const string OAuth2Endpoint = "oauth2/";

		public DropboxClient() : base()
		{
			// Relative paths such as "2/check/user" and "oauth2/token" resolve against this host.
			this.httpClient.BaseAddress = new Uri("https://api.dropboxapi.com/");
		}

		/// <summary>
		/// clientId and userId are ignored; only the bearer header is replaced, and it applies to
		/// every later request made by this instance.
		/// </summary>
		public override void SetAccessToken(string clientId, string userId, string accessToken)
		{
			this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
		}

		/// <summary>
		/// Posts an empty body to "start" and keeps the returned session_id. The first range is [0,
		/// min(ChunkSize, file length)), so a 2621440-byte file gets EndOffset 1048576. VideoId
		/// stays a placeholder until FinishVideoUpload sets the link URL.
		/// </summary>
		public override VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			bool refreshTokenDone = false;

			while (true)
			{
				try
				{
					// finfo.Length is only read after a successful start; a missing file throws
					// there and lands in the catch below as a failed attempt.
					FileInfo finfo = new FileInfo(filePath);
					if (finfo == null)
					{
						BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, file not found");
						return null;
					}

					using (ByteArrayContent content = new ByteArrayContent(new byte[] { }))
					{
						content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

						HttpResponseMessage res = this.Post(UploadVideoEndpoint + "start", content);
						if ((res != null) && (res.IsSuccessStatusCode))
						{
							var j = JsonConvert.DeserializeObject<dynamic>(res.Content.ReadAsStringAsync().Result);
							VideoUploadSession s = new VideoUploadSession { SessionData = j.session_id, VideoId = "dummy", StartOffset = 0, EndOffset = Math.Min(ChunkSize, finfo.Length), };
							BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
							return s;
						}

						string msg = (res == null) ? "res = null" : res.Content.ReadAsStringAsync().Result;
						BBLog.Error(MethodInfo.GetCurrentMethod(), "Request returned " + msg);
					}
				}
				catch (Exception ex)
				{
					BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
				}


				// The first failure asks for a new token and loops once more. A second failure
				// breaks out and returns null, and a refused refresh returns null at once.
				if (!refreshTokenDone)
				{
					BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed init upload");

					refreshTokenDone = true;

					string refreshedAccessToken;
					if (RaiseAuthUpdateEvent(out refreshedAccessToken))
					{
						this.SetAccessToken(null, null, refreshedAccessToken);
					}
					else
					{
						BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");

						return null;
					}
				}
				else
					break;
			}

			BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");

			return null;
		}

		/// <summary>
		/// Works on a clone, so the caller's session is untouched until it takes the returned one.
		/// Null means failure, and connectionError is set only when PostAsync throws for a reason
		/// other than cancellation. For a 2621440-byte file, successive calls move the range to
		/// [1048576, 2097152), then [2097152, 2621440), then Start = End = 2621440.
		/// </summary>
		public override VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken)
		{
			BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

			session = (VideoUploadSession) session.Clone();

			connectionError = false;

			// Start >= End is the signal that every byte has been sent, so callers can loop until
			// it holds.
			if (session.StartOffset >= session.EndOffset)
			{
				BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit no more upload chunks");

				return session;
			}

			while (true)
			{
				bool refreshTokenDone = false;

				while (true)
				{
					try
					{
						FileInfo finfo = new FileInfo(filePath);
						if (finfo == null)
						{
							BBLog.Error(MethodInfo.GetCurrentMethod(), "Exit, file not found");
							return null;
						}

						using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							long size = session.EndOffset - session.StartOffset;

							stream.Position = session.StartOffset;

							// size is at most ChunkSize, so the int cast cannot overflow.
							byte[] data = new byte[size];
							stream.Read(data, 0, (int) size);

							using (ByteArrayContent content = new ByteArrayContent(data))
							{
								var o = new
								{
									cursor = new
									{
										session_id = session.SessionData,
										offset = session.StartOffset,
									}
								};

								// The body carries raw bytes, so the arguments travel as JSON in
								// this header. The offset must equal the number of bytes the
								// server has already received for this session.
								content.Headers.Add("Dropbox-API-Arg", JsonConvert.SerializeObject(o));
								content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

								HttpResponseMessage res = null;
								try
								{
									if (cancelToken != null)
										res = this.httpClient.PostAsync(UploadVideoEndpoint + "append_v2", content, (CancellationToken)cancelToken).Result;
									else
										res = this.httpClient.PostAsync(UploadVideoEndpoint + "append_v2", content).Result;
								}
								catch (Exception e)
								{
									// Blocking on .Result wraps failures in an AggregateException,
									// so a cancellation shows up as the inner
									// TaskCanceledException.
									if (e.InnerException is TaskCanceledException)
									{
										BBLog.Error(MethodInfo.GetCurrentMethod(), "PutAsync cancelled");

										// The range is not advanced, so a later call resends the
										// same chunk from the same offset.
										return session;
									}

									BBLog.Error(MethodInfo.GetCurrentMethod(), "PutAsync exception");
									BBLog.Exception(MethodInfo.GetCurrentMethod(), e);

									connectionError = true;

									return null;
								}

								if (res != null)
								{
									try
									{
										if (res.IsSuccessStatusCode)
										{
											// The new window starts where the sent chunk ended and
											// is clipped to the file length.
											session.StartOffset = session.EndOffset;
											session.EndOffset = Math.Min(session.StartOffset + ChunkSize, finfo.Length);

											BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit");

											return session;
										}

										string msg = res.Content.ReadAsStringAsync().Result;
										BBLog.Error(MethodInfo.GetCurrentMethod(), "Request returned " + msg);
									}
									finally
									{
										// The response is disposed on both the success and the
										// failure path.
										res.Dispose();
									}
								}
								else
								{
									BBLog.Error(MethodInfo.GetCurrentMethod(), "PostAsync returned null");
								}
							}
						}
					}
					catch (Exception ex)
					{
						BBLog.Exception(MethodInfo.GetCurrentMethod(), ex);
					}

					if (!refreshTokenDone)
					{
						BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed upload");

						refreshTokenDone = true;

						string refreshedAccessToken;
						if (RaiseAuthUpdateEvent(out refreshedAccessToken))
						{
							this.SetAccessToken(null, null, refreshedAccessToken);
						}
						else
						{
							BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");

							return null;
						}
					}
					else
						break;
				}

				BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed");

				return null;
			}

		}

		/// <summary>
		/// Has two phases. First it commits the session to "/" + title, with offset StartOffset,
		/// which equals the file length after the last chunk; autorename avoids overwriting an
		/// existing file. It then creates a shared link on the committed path_lower. Returns true
		/// only if both phases succeed.
		/// </summary>
		public override bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError)
		{
			connectionError = false;

			bool ok1 = false;
			string path = null;

			bool refreshDone = false;
			while (true)
			{
				try
				{

					var o = new
					{
						cursor = new
						{
							session_id = session.SessionData,
							offset = session.StartOffset,
						},
						commit = new
						{
							path = "/" + title,
							mode = "add",
							autorename = true,
							mute = false,
							strict_conflict = true,
						},
					};

					using (ByteArrayContent content = new ByteArrayContent(new byte[] { }))
					{
						content.Headers.Add("Dropbox-API-Arg", JsonConvert.SerializeObject(o, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii }));
						content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

						dynamic r = this.Post<dynamic>(UploadVideoEndpoint + "finish", content);
						if (r != null)
						{
							path = r.path_lower;
							ok1 = true;
						}
					}

					// Only an empty result triggers the one token-refresh retry here. An exception
					// sets connectionError and ends the phase without a retry.
					if ((!ok1) && (!refreshDone))
					{
						BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed finishing upload");

						refreshDone = true;

						string newAccessToken;
						if (RaiseAuthUpdateEvent(out newAccessToken))
						{
							BBLog.Info(MethodInfo.GetCurrentMethod(), "Got new access token, retry");
							this.SetAccessToken(null, null, newAccessToken);
							continue;
						}
					}
				}
				catch (Exception e)
				{
					BBLog.Error(MethodInfo.GetCurrentMethod(), "Get<GoogleDriveFile> exception");
					BBLog.Exception(MethodInfo.GetCurrentMethod(), e);

					connectionError = true;
				}

				break;
			}

			if (ok1)
			{
				bool ok2 = false;
				bool refreshTokenDone = false;
				while (true)
				{
					try
					{
						// Public maps to "public"; every other privacy value maps to "no_one".
						string privacyValue = privacy == VideoPrivacy.Public ? "public" : "no_one";

						var o = new
						{
							path = path,
							settings = new
							{
								audience = privacyValue,
								access = "viewer",
								allow_download = true,
								require_password = false,
							},
						};

						dynamic r = this.Post<dynamic>("2/sharing/create_shared_link_with_settings", o);
						if (r != null)
						{
							session.VideoId = r.url;
							ok2 = true;
						}
					}
					catch (Exception e)
					{
						BBLog.Error(MethodInfo.GetCurrentMethod(), "Get exception");
						BBLog.Exception(MethodInfo.GetCurrentMethod(), e);

						connectionError = true;
					}

					// Unlike the commit phase, an exception here also triggers the single
					// refresh-and-retry.
					if (!ok2 && !refreshTokenDone)
					{
						BBLog.Warning(MethodInfo.GetCurrentMethod(), "Failed creating shared link");

						refreshTokenDone = true;

						string newAccessToken;
						if (RaiseAuthUpdateEvent(out newAccessToken))
						{
							BBLog.Info(MethodInfo.GetCurrentMethod(), "Got new access token, retry");
							this.SetAccessToken(null, null, newAccessToken);
						}
						else
							break;
					}
					else
						break;
				}

				// The overall result reflects the link step, even though the file is already
				// committed.
				ok1 = ok2;
			}

			return ok1;
		}

		/// <summary>
		/// Makes no server call, so an open session is left as is.
		/// </summary>
		public override bool CancelVideoUpload(VideoUploadSession session)
		{
			return true;
		}

		/// <summary>
		/// First recurses with a null refresh token to test the current access token; the null
		/// makes the recursion one level deep. If that fails, it refreshes through oauth2/token,
		/// updates both ref values (keeping the old refresh token when none is returned) and tests
		/// again. Returns null when the refresh fails with a connection error.
		/// </summary>
		public override GetAccessTokenStateResult GetAccessTokenState(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
		{
			connectionError = false;

			if (!string.IsNullOrEmpty(refreshToken))
			{
				string empty = null;
				GetAccessTokenStateResult checkRefreshResult = GetAccessTokenState(clientId, clientSecret, ref empty, ref accessToken, out connectionError);
				if (checkRefreshResult.Result)
					return checkRefreshResult;
			}

			GetAccessTokenStateResult result = new GetAccessTokenStateResult() { Result = false };

			try
			{
				if (!string.IsNullOrEmpty(refreshToken))
				{
					RefreshTokenResult refreshResult = this.RefreshToken(OAuth2Endpoint + "token", clientId, clientSecret, refreshToken, out connectionError);
					if (refreshResult != null)
					{
						if (!string.IsNullOrEmpty(refreshResult.RefreshToken))
							refreshToken = refreshResult.RefreshToken;
						accessToken = refreshResult.AccessToken;
					}
					else
					{
						if (connectionError)
							return null;
					}
				}

				this.SetAccessToken(null, null, accessToken);

				var o = new
				{
					query = RESTClient.randomDataBase64url(32)
				};

				dynamic r = this.Post<dynamic>("2/check/user", o);
				// The token counts as valid only if "2/check/user" echoes back the random 32-byte
				// query unchanged.
				if ((r != null) && (r.result == o.query))
				{
					result.Result = true;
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
		/// Best effort: every exception is swallowed and nothing is reported.
		/// </summary>
		public override void RevokePermissions(string clientId, string clientSecret, string refreshToken, string accessToken, string userId = null, string permissions = null)
		{
			try
			{
				this.SetAccessToken(userId, null, accessToken);
				this.Post("2/auth/token/revoke");
			}
			catch { }
		}

		/// <summary>
		/// Follows the same pattern as GetAccessTokenState: it tries the current token first, then
		/// refreshes, and treats a non-null account response as success. The ref parameters may
		/// hold new tokens on return.
		/// </summary>
		public UserInfoResult GetUserInfo(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
		{
			connectionError = false;

			if (!string.IsNullOrEmpty(refreshToken))
			{
				string empty = null;
				UserInfoResult checkRefreshResult = this.GetUserInfo(clientId, clientSecret, ref empty, ref accessToken, out connectionError);
				if (checkRefreshResult != null)
					return checkRefreshResult;
			}

			try
			{
				if (!string.IsNullOrEmpty(refreshToken))
				{
					RefreshTokenResult refreshResult = this.RefreshToken(OAuth2Endpoint + "token", clientId, clientSecret, refreshToken, out connectionError);
					if (refreshResult != null)
					{
						if (!string.IsNullOrEmpty(refreshResult.RefreshToken))
							refreshToken = refreshResult.RefreshToken;
						accessToken = refreshResult.AccessToken;
					}
					else
					{
						if (connectionError)
							return null;
					}
				}

				// The current access token, refreshed or not, is applied to the request headers
				// before this call.
				this.SetAccessToken(null, null, accessToken);
				dynamic r = this.Post<dynamic>("2/users/get_current_account");
				if (r != null)
				{
					UserInfoResult result = new UserInfoResult
					{
						Email = r.email,
						PictureUrl = r.profile_photo_url,
						Name = r.name.display_name,
					};

					return result;
				}
			}
			catch (Exception e)
			{
				BBLog.Exception(MethodInfo.GetCurrentMethod(), e);

				connectionError = true;
			}

			return null;
		}

		/// <summary>
		/// Builds a PKCE request. state and code_verifier are random, and the challenge is the
		/// unpadded base64url form of SHA-256(code_verifier) with method S256. offline access asks
		/// for a refresh token. The returned data must be kept, because ExchangeAuthCode needs its
		/// code_verifier.
		/// </summary>
		public static AuthInBrowserData CreateAuthData(string clientId, string[] scopes)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter, scopes: {0}", scopes);

			AuthInBrowserData result = new AuthInBrowserData();

			result.state = RESTClient.randomDataBase64url(32);
			result.code_verifier = RESTClient.randomDataBase64url(32);
			string code_challenge = RESTClient.base64urlencodeNoPadding(RESTClient.sha256(result.code_verifier));

			result.url = "https://www.dropbox.com/oauth2/authorize?scope=" + string.Join(" ", scopes) + "&response_type=code&token_access_type=offline&force_reapprove=true&client_id=" + clientId + "&state=" + result.state + "&code_challenge=" + code_challenge + "&code_challenge_method=S256";

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");

			return result;
		}

		/// <summary>
		/// Only opens the authorize URL in a browser; no authorization code is read here.
		/// </summary>
		public static bool AuthenticateInBrowser(string clientId, string clientSecret, AuthInBrowserData data)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			if (!BBUtils.NavigateWeb(data.url))
			{
				BBLog.Error(MethodInfo.GetCurrentMethod(), "Failed opening web browser, but we proceed");
				return false;
			}

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with true");

			return true;
		}

		/// <summary>
		/// Uses a short-lived client disposed after the call. It sends data.code_verifier and
		/// data.redirectURI with the code and returns null on any failure.
		/// </summary>
		public static RefreshTokenResult ExchangeAuthCode(string clientId, string clientSecret, AuthInBrowserData data, string code)
		{
			BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

			RefreshTokenResult res = null;

			try
			{
				using (DropboxClient c = new DropboxClient())
				{
					res = c.ExchangeAuthCodeAsync(OAuth2Endpoint + "token", clientId, clientSecret, data.code_verifier, data.redirectURI, code).Result;
				}
			}
			catch (Exception e)
			{
				BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
			}

			BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit with {0}", res != null);

			return res;
		}

	}
}
