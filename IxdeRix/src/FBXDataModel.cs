/*
 * Plain data holders for the program's account, feedback, statistics and auth exchanges. Most
 * request shapes carry a UserId with a Token, and result shapes expose a Success or Result flag or
 * wrap an FBXWebResult beside their payload. The movie stat update types are the only ones with
 * behaviour: the base constructor turns a string id into a Guid, and each subclass sets one field,
 * so a caller picks the subclass that matches the change it records.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxdeRix
{
	public class FBX_TicketResult
	{
		public bool Success;
	}

	/// <summary>
	/// Adds the user and token ids to the inherited Success flag; the guest account result below
	/// repeats the same three fields without inheriting.
	/// </summary>
	public class FBX_TicketLoginResult: FBX_TicketResult
	{
		public string UserId;
		public string TokenId;
	}

	public class FBX_CreateGuestAccountResult
	{
		public bool Success;
		public string UserId;
		public string TokenId;
	}

	public class FBX_Feedback
	{
		public string UserId;
		public string Token;
		public FBX_FeedbackKind Kind;
		public string Message;
		public string Version;
	}

	public class FBX_CommonStat
	{
		public string UserId;
		public string Token;
		public Guid HardwareId;
		public string OS;
		public string NETVersions;
		public string Browsers;
		public string Version;
		public int MonitorsCount;
		public string PerformanceStat;
		public string CrashInfo;
		public string[] SoftInstalled;
	}

	public class FBX_MovieStatItem
	{
		public string n;
		public string t;
		public string v;
	}

	public class FBX_MovieStat
	{
		public FBX_MovieStatItem[] Items;
	}

	public class FBX_UserMovieStats
	{
		public string UserId;
		public string Token;
		public FBX_MovieStat[] Stats;
	}
	public class FBX_UpdateMovieStatBase
	{
		public Guid Id { get; set; }
		/// <summary>
		/// Any id that Guid.TryParse rejects, including null or an empty string, leaves Id as
		/// Guid.Empty instead of throwing, so a bad id still produces an object; for example,
		/// "not-a-guid" yields Guid.Empty.
		/// </summary>
		public FBX_UpdateMovieStatBase(string id)
		{
			Guid result;
			if (Guid.TryParse(id, out result))
			{
				Id = result;
			}
			else
			{
				this.Id = Guid.Empty;
			}
		}
	}
	public class FBX_UpdateMovieStatFBUpload: FBX_UpdateMovieStatBase
	{
		public bool FacebookUploaded { get; set; }
		/// <summary>
		/// FacebookUploaded is always set true here; the constructor takes no parameter that could
		/// set it false.
		/// </summary>
		public FBX_UpdateMovieStatFBUpload(string id) : base(id)
		{
			FacebookUploaded = true;
		}
	}
	public class FBX_UpdateMovieStatYouTubeUpload : FBX_UpdateMovieStatBase
	{
		public bool YouTubeUploaded { get; set; }
		public FBX_UpdateMovieStatYouTubeUpload(string id) : base(id)
		{
			YouTubeUploaded = true;
		}
	}
	public class FBX_UpdateMovieStatEditObjectsCount : FBX_UpdateMovieStatBase
	{
		public int VOCount { get; set; }
		public FBX_UpdateMovieStatEditObjectsCount(string id,int value) : base(id)
		{
			VOCount = value;
		}
	}
	public class FBX_UpdateMovieStatEdited : FBX_UpdateMovieStatBase
	{
		public bool Edited { get; set; }
		public FBX_UpdateMovieStatEdited(string id,bool value) : base(id)
		{
			Edited = value;
		}
	}
	public class FBX_UsageStat
	{
		public string Action;
		public long Count;
	}

	public class FBX_UsageStats
	{
		public string UserId;
		public string Token;
		public string Version;
		public FBX_UsageStat[] Stats;
	}

	/// <summary>
	/// Unlike FBX_UsageStats, this holds only the version and a growable List, with no user or
	/// token fields.
	/// </summary>
	public class FBX_UsageStatsStored
	{
		public string Version;
		public List<FBX_UsageStat> Stats;
	}

	public class FBX_EditStat
	{
		public string Version;
		public string Id;
		public string OriginId;
		public string CreatedBy;
		public DateTime Time;
		public double Duration;
		public int Width;
		public int Height;
	}

	public class FBX_EditStats
	{
		public string UserId;
		public string Token;
		public FBX_EditStat[] Stats;
	}

	public class FBX_AuthTokenResult
	{
		public string ClientId;
		public string UserId;
		public string AccessToken;
		public string PictureUrl;
		public string Username;
		public string Email;
		public bool Result;
	}
	public class GetAuthProviderTokenResult
	{
		public FBXWebResult Result;
		public FBX_AuthTokenResult AuthToken;
	}

	public class GetUserDetailsByTokenResult
	{
		public FBXWebResult Result;
		public BBGamesRecorderCore.BBUserDetails UserDetails;
	}

	public class FBXTicketResult
	{
		public FBXWebResult Result;
		public string Ticket;
	}
}
