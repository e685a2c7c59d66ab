/*
 * Uploads a video file to the OneDrive app folder through Microsoft Graph resumable upload
 * sessions, and signs the user in with an OAuth2 browser flow. InitVideoUpload opens a session and
 * returns the first byte range. VideoUpload is then called again and again with each returned
 * session, sending one chunk per call and taking the next range from the server's
 * nextExpectedRanges. The upload is done when StartOffset and EndOffset both equal the file
 * length. FinishVideoUpload then turns the item id into a web URL, and CancelVideoUpload deletes
 * an unfinished session. All Graph calls share the inherited httpClient's default Authorization
 * header. SetAccessToken sets it, the session-URL methods clear it, and it stays cleared until
 * SetAccessToken runs again.
 */
using System;
using System.Collections.Generic;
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
using Newtonsoft.Json;
using BBLogLibraryCore;

namespace PrideVex.Social
{
	// OneDrive chunk size should be aligned to 320kB
	public class MicrosoftClient : SocialClient
	{
		/// <summary>
		/// 320 * 1024 * 4 = 1,310,720 bytes, four 320 KiB units. A 3,000,000-byte file is sent as
		/// 0–1,310,719, then 1,310,720–2,621,439, then 2,621,440–2,999,999, one range per
		/// VideoUpload call.
		/// </summary>
		private const int ChunkSize = 320 * 1024 * 4;

		/// <summary>
		/// Concatenated with OAuth2APIAddress and "token" or "authorize" to build the OAuth2
		/// endpoint URLs used by the token refresh, code exchange and CreateAuthData.
		/// </summary>
		private const string OAuth2Endpoint = "common/oauth2/v2.0/";
		private const string OAuth2APIAddress = "https://login.microsoftonline.com/";
		private const string GraphAPIAddress = "https://graph.microsoft.com/v1.0/";

		/// <summary>
		/// Cancelled is produced only when the cancellation token fires while AuthenticateInBrowser
		/// waits for the browser redirect.
		/// </summary>
		public enum ErrorCode
		{
			Unknown = -1,
			Success = 0,
			Cancelled = 1
		}

		public MicrosoftClient()
		{
		}

		/// <summary>
		/// clientId and userId are ignored; only the shared bearer header is replaced, which every
		/// later Graph request in this class relies on.
		/// </summary>
		public override void SetAccessToken(string clientId, string userId, string accessToken)
		{
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);			
		}

		// Create an upload session
		public override VideoUploadSession InitVideoUpload(string filePath, string title, string description, VideoPrivacy privacy)
		{
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

			// The loop makes at most two attempts: the first, then one more after a single token
			// refresh through RaiseAuthUpdateEvent. If the refresh is refused or the second
			// attempt fails, the method returns null.
			bool refreshTokenAndRetry = true;

			while (true)
			{
				try
				{
					FileInfo fileInfo = new FileInfo(filePath);
					if (fileInfo == null)
					{
						BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
						return null;
					}

					// Serialized as the createUploadSession body; "rename" asks Graph to give the
					// new item a different name instead of failing when an item named title
					// already exists.
					UploadRequest uploadRequest = new UploadRequest();
					uploadRequest.item = new UploadItem();
					uploadRequest.item.conflictBehavior = "rename";
					uploadRequest.item.name = title;

					// create an upload session
					HttpResponseMessage res = GetAsync(GraphAPIAddress + "me/drive/special/approot").Result;
					// A missing app folder (404) returns a session flagged NoAppFolder at once,
					// without the token-refresh retry, so callers can tell this case apart from
					// the null returned for other failures.
					if (res.StatusCode == HttpStatusCode.NotFound)
					{
						VideoUploadSession sessionError = new VideoUploadSession
						{
							Error = VideoSessionError.NoAppFolder
						};

						BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed getting app folder");
						return sessionError;
					}

					if (res != null && res.IsSuccessStatusCode)
					{
						// The escaped title becomes the item's path directly under the app folder.
						string url = GraphAPIAddress + "me/drive/special/approot:/" + Uri.EscapeDataString(title) + ":/createUploadSession";
						res = Post(url, uploadRequest);
						if (res != null && res.IsSuccessStatusCode)
						{
							dynamic session = JsonConvert.DeserializeObject(res.Content.ReadAsStringAsync().Result);

							// SessionData holds the upload URL that every later chunk, status
							// query and delete goes to. VideoId keeps this fixed text until the
							// final chunk's response replaces it with the item id. A 500,000-byte
							// file gets EndOffset 500,000 and is sent in one call.
							VideoUploadSession newSession = new VideoUploadSession
							{
								SessionData = (string)session.uploadUrl,
								VideoId = "dummy",
								StartOffset = 0,
								EndOffset = Math.Min(ChunkSize, fileInfo.Length)
							};

							BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
							return newSession;
						}
						else
						{
							string content = (res == null) ? "res = null" : res.Content.ReadAsStringAsync().Result;
							BBLog.Error(MethodBase.GetCurrentMethod(), "createUploadSession request returned " + content);
						}
					}
					else
					{
						string content = (res == null) ? "res = null" : res.Content.ReadAsStringAsync().Result;
						BBLog.Error(MethodBase.GetCurrentMethod(), "get special folder request returned " + content);
					}
				}
				catch (Exception ex)
				{
					BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
				}

				// failure, refresh token and try again
				if (refreshTokenAndRetry)
				{
					// Reached on any non-404 failure or exception in the attempt above.
					BBLog.Warning(MethodBase.GetCurrentMethod(), "Failed init upload");

					refreshTokenAndRetry = false;
					string accessToken;
					if (!RaiseAuthUpdateEvent(out accessToken))
					{
						break;
					}

					SetAccessToken(null, null, accessToken);
				}
				else
				{
					break;
				}
			}

			BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
			return null;
		}

		/// <summary>
		/// Sends the bytes [StartOffset, EndOffset) and returns a copy whose offsets describe the
		/// next chunk. Returns null on failure, with connectionError set only for transport
		/// exceptions. On cancellation it returns the copy with its offsets unchanged, so the same
		/// chunk can be sent again later.
		/// </summary>
		public override VideoUploadSession VideoUpload(VideoUploadSession session, string filePath, out bool connectionError, CancellationToken? cancelToken = null)
		{
			BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");

			// The upload URL carries its own authorization; this header stays cleared for later
			// Graph calls until SetAccessToken is called again.
			httpClient.DefaultRequestHeaders.Authorization = null;

			// Note: Don't return null or session.Error but return the session so the upload can be continued, return cancelled instead (and destroy the session)

			// Create a new instance to avoid data race
			session = (VideoUploadSession)session.Clone();
			connectionError = false;
			// Equal offsets are how a finished session is marked (both set to the file length
			// below), so a repeat call returns a copy without any network request.
			if (session.StartOffset >= session.EndOffset)
			{
				BBLog.Info(MethodBase.GetCurrentMethod(), "Exit no more upload chunks");
				return session;
			}

			try
			{
				FileInfo fileInfo = new FileInfo(filePath);
				if (fileInfo == null)
				{
					BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
					return null;
				}

				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// At most ChunkSize, so the int cast below cannot overflow.
					long bytesToRead = session.EndOffset - session.StartOffset;

					fileStream.Position = session.StartOffset;
					byte[] chunk = new byte[bytesToRead];
					fileStream.Read(chunk, 0, (int) bytesToRead);

					using (ByteArrayContent byteArrayContent = new ByteArrayContent(chunk))
					{
						byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("video/*");
						// The header's end is inclusive, hence EndOffset - 1: offsets 0 and
						// 1,310,720 on a 3,000,000-byte file give "bytes 0-1310719/3000000".
						byteArrayContent.Headers.ContentRange = new ContentRangeHeaderValue(session.StartOffset, session.EndOffset - 1, fileInfo.Length);

						// cancellable
						HttpResponseMessage res = null;
						try
						{
							// Note: session.SessionData is final URL with authentication included
							if (cancelToken != null)
							{
								res = PutAsync(session.SessionData, byteArrayContent, null, cancelToken.Value).Result;
							}
							else
							{
								res = PutAsync(session.SessionData, byteArrayContent).Result;
							}
						}
						catch (Exception exception)
						{
							// Blocking on .Result wraps cancellation in an AggregateException, so
							// the inner exception is checked to tell a cancel apart from a network
							// failure.
							if (exception.InnerException is TaskCanceledException)
							{
								BBLog.Error(MethodBase.GetCurrentMethod(), "PutAsync cancelled");
								return session;
							}
							else
							{
								BBLog.Error(MethodBase.GetCurrentMethod(), "PutAsync exception");
								BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
								connectionError = true;
								return null;
							}
						}
						if (res != null)
						{
							try
							{
								// 416 means the server disagrees with the range sent. A GET on the
								// upload URL returns the session status, and that reply goes
								// through the nextExpectedRanges branch below to resynchronize the
								// offsets.
								if (res.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
								{
									// get the new position
									res.Dispose();
									try
									{
										if (cancelToken != null)
										{
											res = GetAsync(session.SessionData, null, cancelToken.Value).Result;
										}
										else
										{
											res = GetAsync(session.SessionData, null).Result;
										}
									}
									catch (Exception exception)
									{
										if (exception.InnerException is TaskCanceledException)
										{
											BBLog.Error(MethodBase.GetCurrentMethod(), "GetAsync cancelled");
											return session;
										}
										else
										{
											BBLog.Error(MethodBase.GetCurrentMethod(), "GetAsync exception");
											BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
											connectionError = true;
											return null;
										}
									}
								}

								// 200 or 201 means the last chunk was accepted and the item
								// exists. Other 2xx replies, such as 202 Accepted, carry the
								// session status instead.
								if (res.StatusCode == HttpStatusCode.OK || res.StatusCode == HttpStatusCode.Created)
								{
									dynamic item = JsonConvert.DeserializeObject(res.Content.ReadAsStringAsync().Result);

									// complete
									session.StartOffset = session.EndOffset = fileInfo.Length;
									session.VideoId = (string)item.id; // id returned does not need to be the id of the video uploaded

									BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");
									return session;
								}
								else if (res.IsSuccessStatusCode)
								{
									// process next expected range
									dynamic uploadSession = JsonConvert.DeserializeObject(res.Content.ReadAsStringAsync().Result);
									// Only the first expected range is used; any further ranges
									// are left for later calls.
									var items = (IEnumerable<dynamic>)uploadSession.nextExpectedRanges;
									if (items == null || items.Count() == 0)
									{
										BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, no nextExpectedRanges");
										return null;
									}

									// Expected range can start before the current offset
									long newOffsetFrom = -1;
									long newOffsetTo = -1;
									try
									{
										// Accepts "from-to" or an open-ended "from-" with optional
										// spaces: "1310720-" sets only from, and "0-1310719" sets
										// both.
										var regex = new Regex(@"^\s*(?<from>[^=\s]+)\s*-\s*(?<to>[^=\s]+)?\s*$", RegexOptions.Compiled);

										foreach (Match match in regex.Matches((string)items.First()))
										{
											newOffsetFrom = Int64.Parse(match.Groups["from"].Value);

											if (!String.IsNullOrEmpty(match.Groups["to"].Value))
												newOffsetTo = Int64.Parse(match.Groups["to"].Value);
										}
									}
									catch (Exception exception)
									{
										BBLog.Error(MethodBase.GetCurrentMethod(), $"Failed parsing nextExpectedRanges: {items.First()}");
										BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
										return null;
									}

									// Example with length 3,000,000: "1310720-" gives StartOffset
									// 1,310,720 and EndOffset min(2,621,440, 3,000,000) =
									// 2,621,440. "1310720-1500000" caps EndOffset at 1,500,001,
									// because EndOffset is exclusive while the range end is
									// inclusive.
									if (newOffsetFrom >= 0)
									{
										session.StartOffset = newOffsetFrom;
										session.EndOffset = Math.Min(session.StartOffset + ChunkSize, fileInfo.Length);
										if (newOffsetTo >= 0)
											session.EndOffset = Math.Min(session.EndOffset, newOffsetTo + 1);

										BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit");
										return session;
									}

									BBLog.Error(MethodBase.GetCurrentMethod(), $"Failed parsing Range header: {items.First()}");
									return null;
								}
								else
								{
									// A non-success status is logged and leads to the null return
									// at the end, with connectionError left false.
									string response = res.Content.ReadAsStringAsync().Result;
									BBLog.Error(MethodBase.GetCurrentMethod(), "Request returned " + response);
								}
							}
							finally
							{
								// Note: Always have to dispose response messages when done with the response to free up system resources
								res.Dispose();
							}
						}
						else
						{
							BBLog.Error(MethodBase.GetCurrentMethod(), "PutAsync returned null");
						}
					}
				}
			}
			catch (Exception ex)
			{
					BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
			}

			BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
			return null; // error
		}

		/// <summary>
		/// Needs the item id that VideoUpload stored in session.VideoId and replaces it with a web
		/// URL on success. Public privacy creates a view link; any other privacy reads the item's
		/// webUrl. Failure gets one token refresh and retry, as in InitVideoUpload.
		/// </summary>
		public override bool FinishVideoUpload(VideoUploadSession session, string title, string description, VideoPrivacy privacy, out bool connectionError)
		{
			connectionError = false;
			bool res = false;
			bool refreshTokenAndRetry = true;

			while (true)
			{
				// Rebuilt on each attempt; VideoId changes only on success, so the retry uses the
				// same item id.
				string fileUrl = GraphAPIAddress + "me/drive/items/" + session.VideoId;

				// sets item sharing, sharable by anyone with a link
				if (privacy == VideoPrivacy.Public)
				{
					try
					{
						var request = new
						{
							type = "view",
						};

						dynamic item = Post<dynamic>(fileUrl + "/createLink", request);
						if (item != null)
						{
							session.VideoId = (string)item.link.webUrl;
							res = true;
						}
					}
					catch (Exception exception)
					{
						BBLog.Error(MethodBase.GetCurrentMethod(), "Post<dynamic> exception");
						BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
						connectionError = true;
					}
				}
				else
				{
					try
					{
						dynamic item = this.Get<dynamic>(fileUrl);
						if (item != null)
						{
							session.VideoId = (string)item.webUrl;
							res = true;
						}
					}
					catch (Exception exception)
					{
						BBLog.Error(MethodBase.GetCurrentMethod(), "Get<dynamic> exception");
						BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
						connectionError = true;
					}
				}

				// failure, refresh token and try again
				if (!res && refreshTokenAndRetry)
				{
					BBLog.Warning(MethodBase.GetCurrentMethod(), "Failed getting file info");

					refreshTokenAndRetry = false;
					string accessToken;
					if (!RaiseAuthUpdateEvent(out accessToken))
					{
						break;
					}

					BBLog.Info(MethodBase.GetCurrentMethod(), "Got new access token, retry");
					SetAccessToken(null, null, accessToken);
				}
				else
				{
					break;
				}
			}

			return res;
		}
		
		// Delete the current upload session
		public override bool CancelVideoUpload(VideoUploadSession session)
		{
			// Sends a DELETE to the upload URL and returns DeleteAsync's result. Exceptions are
			// logged and give false.
			BBLog.InfoD(MethodBase.GetCurrentMethod(), "Enter");

			httpClient.DefaultRequestHeaders.Authorization = null;

			// cancellable
			bool result = false;
			try
			{
				result = DeleteAsync(session.SessionData).Result;
			}
			catch (Exception exception)
			{
				if (exception.InnerException is TaskCanceledException)
				{
					BBLog.Error(MethodBase.GetCurrentMethod(), "GetAsync cancelled");
				}
				else
				{
					BBLog.Error(MethodBase.GetCurrentMethod(), "GetAsync exception");
					BBLog.Exception(MethodBase.GetCurrentMethod(), exception);
				}
			}

			BBLog.InfoD(MethodBase.GetCurrentMethod(), "Exit with {0}", result);
			return result;
		}

		// Algorithm:
		//   First try to use existing access token
		//   If fail, then use existing refresh token and get new access token with it and try again
		//   If fail, then return error
		public override GetAccessTokenStateResult GetAccessTokenState(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
		{
			// Calling itself with a null refresh token skips both refresh blocks, so the inner
			// call only tests the current access token against the "me" endpoint.
			connectionError = false;
			if (!String.IsNullOrEmpty(refreshToken))
			{
				string nullRefreshToken = null;
				GetAccessTokenStateResult existingResult = GetAccessTokenState(clientId, clientSecret, ref nullRefreshToken, ref accessToken, out connectionError);
				if (existingResult.Result)
				{
					return existingResult;
				}
			}

			GetAccessTokenStateResult result = new GetAccessTokenStateResult { Result = false };
			try
			{
				// The ref parameters return new tokens to the caller. The refresh token is
				// replaced only when the service returns a new one. A refresh that fails with a
				// connection error returns null instead of a result object. Other refresh failures
				// fall through and test the old access token.
				if (!String.IsNullOrEmpty(refreshToken))
				{
					RefreshTokenResult gat = RefreshToken(OAuth2APIAddress + OAuth2Endpoint + "token", clientId, clientSecret, refreshToken, out connectionError);
					if (gat != null)
					{
						if (!String.IsNullOrEmpty(gat.RefreshToken))
						{
							refreshToken = gat.RefreshToken;
						}

						accessToken = gat.AccessToken;
					}
					else if(connectionError)
					{
						return null;
					}
				}

				// Result is true only when the "me" request returns a user; its id becomes UserId.
				SetAccessToken(null, null, accessToken);
					
				var user = this.GetAsync<dynamic>(GraphAPIAddress + "me").Result;
				if (user != null)
				{
					result.Result = true;
					result.UserId = (string)user.id;
				}
			}
			catch (Exception ex)
			{
				BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
				connectionError = true;
			}

			return result;
		}

		public UserInfoResult GetUserInfo(string clientId, string clientSecret, ref string refreshToken, ref string accessToken, out bool connectionError)
		{
			connectionError = false;
			// Same two-step order as GetAccessTokenState: a non-null result from the current
			// access token is returned before any refresh is tried.
			if (!String.IsNullOrEmpty(refreshToken))
			{
				string nullRefreshToken = null;
				UserInfoResult nullResult = GetUserInfo(clientId, clientSecret, ref nullRefreshToken, ref accessToken, out connectionError);
				if(nullResult != null)
				{
					return nullResult;
				}
			}

			try
			{
				UserInfoResult userInfoResult = null;
				if (!String.IsNullOrEmpty(refreshToken))
				{
					RefreshTokenResult gat = RefreshToken(OAuth2APIAddress + OAuth2Endpoint + "token", clientId, clientSecret, refreshToken, out connectionError);
					if(gat != null)
					{
						if (!String.IsNullOrEmpty(gat.RefreshToken))
						{
							refreshToken = gat.RefreshToken;
						}

						accessToken = gat.AccessToken; 
					}
					else if (connectionError)
					{
						return null;
					}
				}

				SetAccessToken(null, null, accessToken);
				var userInfo = this.GetAsync<dynamic>(GraphAPIAddress + "me").Result;
				if (userInfo != null)
				{
					userInfoResult = new UserInfoResult();
					// Falls back to userPrincipalName when the account has no mail value.
					userInfoResult.Email = (string)(userInfo.mail != null ? userInfo.mail : userInfo.userPrincipalName);
					userInfoResult.Name = (string)userInfo.displayName;
				}

				// Get user picture
				if (userInfoResult != null)
				{
					// The photo bytes are fetched only when the photo metadata request returns
					// something, so accounts without a photo leave PictureStream unset.
					var photoInfo = this.GetAsync<dynamic>(GraphAPIAddress + "me/photo").Result;
					if (photoInfo != null)
					{
						var mediaContentType = photoInfo["@odata.mediaContentType"];
						byte[] data = GetAsByteArrayAsync(GraphAPIAddress + "me/photo/$value").Result;
						userInfoResult.PictureStream = new MemoryStream(data);
					}
				}
					
				return userInfoResult;
			}
			catch (Exception ex)
			{
				BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
				connectionError = true;
			}

			return null;
		}

		/// <summary>
		/// Token is filled only on the Success path of AuthenticateInBrowser.
		/// </summary>
		public class AuthResult
		{
			public ErrorCode Result { get; set; }
			public RefreshTokenResult Token { get; set; }
			
			public AuthResult(ErrorCode errorCode)
			{
				Result = errorCode;
			}
		}
		
		/// <summary>
		/// The returned data must be passed unchanged to AuthenticateInBrowser. Its listener
		/// prefix, state check and token exchange all reuse redirectURI and state.
		/// prompt=select_account asks the authorizer to show account selection.
		/// </summary>
		public static AuthInBrowserData CreateAuthData(string clientId, string[] scopes)
		{
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, scopes: {0}", scopes);
			var data = new AuthInBrowserData();

			// redirect_uri has to contain the port
			int port = GetRandomUnusedPort();
			data.redirectURI = $"http://{IPAddress.Loopback}:{port}/";

			// A random value that AuthenticateInBrowser compares against the state parameter of
			// the redirect, so a response not produced by this request is rejected.
			data.state = RESTClient.randomDataBase64url(32);

			// Authorizer expects space-separated scopes
			data.url = OAuth2APIAddress + OAuth2Endpoint + "authorize"
				+ "?scope=" + Uri.EscapeDataString(String.Join(" ", scopes))
				+ "&redirect_uri=" + Uri.EscapeDataString(data.redirectURI)
				+ "&response_type=code"
				+ "&prompt=select_account"
				+ "&client_id=" + clientId
				+ "&state=" + data.state;

			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
			return data;
		}

		// data is configuration created by function CreateAuthData()
		// On fail return error code
		public static async Task<AuthResult> AuthenticateInBrowser(string clientId, string clientSecret, string redirectUrl, AuthInBrowserData data, CancellationToken? cancelToken = default(CancellationToken?))
		{
			BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
			// The listener starts before the browser opens, so the redirect to the loopback prefix
			// cannot arrive before anything is listening.
			var httpListener = new HttpListener();
			httpListener.Prefixes.Add(data.redirectURI);
			httpListener.Start();

			// open browser and let user confirm/select the account
			if (!BBUtils.NavigateWeb(data.url)) // authorizes user
			{
				BBLog.Error(MethodBase.GetCurrentMethod(), "Failed opening web browser, but we proceed");
			}

			HttpListenerContext context = null;
			// With a token, the wait blocks this thread until a request arrives or the token
			// fires; a fired token returns Cancelled.
			if (cancelToken != null)
			{
				try
				{
					Task<HttpListenerContext> task = httpListener.GetContextAsync();
					task.Wait(cancelToken.Value);
					context = task.Result;
				}
				catch (OperationCanceledException exception)
				{
					BBLog.Warning(MethodBase.GetCurrentMethod(), "Exit, cancelled, error: {0}", exception.Message);
					return new AuthResult(ErrorCode.Cancelled);
				}
			}
			else
			{
				context = await httpListener.GetContextAsync();
			}

			// get response from browser
			HttpListenerResponse response = context.Response;

			// redirects browser to redirectUrl
			response.Redirect(redirectUrl);
			string responseString = string.Format("<html><head></head><body></body></html>");
			byte[] buffer = Encoding.UTF8.GetBytes(responseString);
			response.ContentLength64 = buffer.Length;
			System.IO.Stream responseOutput = response.OutputStream;
			// The continuation waits 500 ms after writing, then closes the stream and shuts down
			// the listener in the background. The checks below do not wait for it.
			Task responseTask = responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
			{
				Thread.Sleep(500);
				responseOutput.Close();
				httpListener.Stop();
				httpListener.Close();
			});

			// did user cancel confirmation or authorize?
			string error = context.Request.QueryString.Get("error");
			// An error parameter means the user declined or authorization failed, and the result
			// is Unknown.
			if (error != null)
			{
				string errorDesc = context.Request.QueryString.Get("error_description");
				BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, authorization error: {0}, description: {1}", error, errorDesc);
				return new AuthResult(ErrorCode.Unknown);
			}

			// The code is only exchanged after the state check below also passes.
			string code = context.Request.QueryString.Get("code");
			if (code == null)
			{
				BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, malformed authorization response: {0}", context.Request.QueryString);
				return new AuthResult(ErrorCode.Unknown);
			}

			if (context.Request.QueryString.Get("state") != data.state)
			{
				BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, state mismatch in authorization response");
				return new AuthResult(ErrorCode.Unknown);
			}

			// Get refresh and access token
			RefreshTokenResult token = null;
			try
			{
				// A temporary client is needed because this method is static; it is disposed once
				// the exchange finishes. The redirect URI must match the one sent to the authorize
				// endpoint.
				using (var client = new MicrosoftClient())
				{
					token = await client.ExchangeAuthCodeAsync(OAuth2APIAddress + OAuth2Endpoint + "token", clientId, clientSecret, null, data.redirectURI, code);
				}
			}
			catch (Exception ex)
			{
				BBLog.Exception(MethodBase.GetCurrentMethod(), ex);
			}

			// Handle result
			AuthResult result = new AuthResult((token != null) ? ErrorCode.Success : ErrorCode.Unknown);
			result.Token = token;
			BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with result {0}", result.Result);
			return result;
		}

		#region Upload Structures
		[Serializable]
		private class UploadItem
		{
			[JsonProperty("@microsoft.graph.conflictBehavior")]
			public string conflictBehavior { get; set; }

			public string name { get; set; }
			// here we can add all parameters from https://github.com/OneDrive/onedrive-api-docs/blob/master/general/item_facets.md ["fileSystemInfo"]
		}

		[Serializable]
		private class UploadRequest
		{
			public UploadItem item { get; set; }
		}
		#endregion
	}
}
