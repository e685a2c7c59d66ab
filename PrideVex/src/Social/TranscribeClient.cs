using System.Net.Http.Headers;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using BBLogLibraryCore;
using Newtonsoft.Json;
using System.Threading.Tasks;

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

	/// <summary>
	/// Base of the speech-to-subtitle services: TranscribeAudio fills TranscribeId and
	/// TranscribeSRT on success and reports its stages through TranscribeProgressEvent.
	/// </summary>
	public abstract class TranscribeClient : RESTClient
	{
		public delegate void TranscribeProgressEventHandler(object sender, TranscribeClientStatus status, int progress);

		/// <summary>
		/// Progress is a percentage, or -1 while the length of the stage is unknown.
		/// </summary>
		public event TranscribeProgressEventHandler TranscribeProgressEvent;

		public string TranscribeId { get; protected set; }

		public string TranscribeSRT { get; set; }

		public abstract Task<TranscribeClientStatus> TranscribeAudio(string filePath, string existingId, string preferredLang, int duration);

		public abstract void Cancel();

		protected void RaiseTranscribeProgressEvent(TranscribeClientStatus status, int progress)
		{
			TranscribeProgressEvent?.Invoke(this, status, progress);
		}
	}
}
