using System.Net.Http.Headers;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using BBLogLibraryCore;
using Newtonsoft.Json;

namespace PrideVex.Social
{
	/// <summary>
	/// Lifecycle of one transcription job, in order.
	/// </summary>
	public enum TranscribeClientStatus
	{
		Uploading,
		Queued,
		Processing,
		Completed,
		Error,
		Cancelled
	}

	public enum TranscribeProviders
	{
		AssemblyAI,
		OpenAI
	}
}
