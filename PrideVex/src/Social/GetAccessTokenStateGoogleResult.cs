/*
 * Turns the OAuth scope strings in the inherited Scopes collection into YouTube and Google Drive
 * permission flags, each recomputed on every read. The full youtube scope alone enables upload,
 * partner access and streaming.
 */
using System;
using System.Linq;

namespace PrideVex.Social {
	public class GetAccessTokenStateGoogleResult : GetAccessTokenStateResult
	{
		public bool IsVideoUploadAllowed
		{
			get
			{
				return Scopes.Contains("https://www.googleapis.com/auth/youtube") || Scopes.Contains("https://www.googleapis.com/auth/youtube.upload");
			}
		}
		public bool IsYoutubePartner
		{
			get
			{
				return Scopes.Contains("https://www.googleapis.com/auth/youtube") || Scopes.Contains("https://www.googleapis.com/auth/youtubepartner");
			}
		}
		public bool IsStreamingAllowed
		{
			get
			{
				// Streaming has no narrower scope that also allows it, unlike upload and partner
				// access.
				return Scopes.Contains("https://www.googleapis.com/auth/youtube");
			}
		}

		public bool IsVideoUploadDriveAllowed
		{
			get
			{
				return Scopes.Contains("https://www.googleapis.com/auth/drive") || Scopes.Contains("https://www.googleapis.com/auth/drive.file");
			}
		}

	}
}
