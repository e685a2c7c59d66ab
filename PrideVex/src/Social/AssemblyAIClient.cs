/*
 * Uploads a local audio file to a remote transcription API, asks for a transcript of the uploaded
 * audio, and polls until the job leaves the queued and processing states. On completion it stores
 * the job id in TranscribeId and the transcript as SRT subtitles in TranscribeSRT. Progress goes
 * out through RaiseTranscribeProgressEvent: an upload percentage while uploading, then -1 while
 * queued or processing. Each TranscribeAudio call creates a CancellationTokenSource that Cancel
 * signals.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace PrideVex.Social
{
    public class AssemblyAIClient : TranscribeClient
    {

        #region Member Variables

        /// <summary>
        /// Replaced on every TranscribeAudio call, so Cancel only affects the most recent run.
        /// </summary>
        CancellationTokenSource cancellationToken;

        #endregion

        #region Construction

        /// <summary>
        /// Relative request paths such as "upload" and "transcript" resolve against this base
        /// address. The key is sent as the raw authorization header value, with no scheme prefix.
        /// </summary>
        public AssemblyAIClient(string apiKey) : base()
        {
            httpClient.BaseAddress = new Uri("https://api.assemblyai.com/v2/");
            httpClient.DefaultRequestHeaders.Add("authorization", apiKey);
        }

        #endregion

        #region Public Methods

        public override void Cancel()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Null until the first TranscribeAudio call, so Cancel does nothing before then.
            if (cancellationToken != null)
            {
                cancellationToken.Cancel();
            }


            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Returns Completed, Cancelled or Error.
        /// </summary>
        public override async Task<TranscribeClientStatus> TranscribeAudio(string filePath, string existingId, string preferredLang, int duration)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");

            // Cleared first so a failed or cancelled run never leaves results from an earlier
            // call.
            this.TranscribeId = null;
            this.TranscribeSRT = null;

            cancellationToken = new CancellationTokenSource();
            try
            {
                // Upload file

                FileInfo fileInfo = new FileInfo(filePath);

                if (fileInfo == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
                    // File not found
                    return TranscribeClientStatus.Error;
                }

                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "upload");
                request.Headers.Add("Transfer-Encoding", "chunked");

                HttpResponseMessage response = null;


                using (Stream fileStream = File.OpenRead(filePath))
                {
                    using (StreamContent fileContent = new StreamContent(fileStream))
                    {
                        request.Content = fileContent;
                        // Not awaited, so the loop below can report upload progress while the send
                        // runs.
                        var httpRequest = httpClient.SendAsync(request, cancellationToken.Token);

                        while (!httpRequest.IsCanceled && !httpRequest.IsCompleted)
                        {
                            // Multiplying before dividing keeps integer precision: 2,500,000 of
                            // 10,000,000 bytes gives 250,000,000 / 10,000,000 = 25.
                            RaiseTranscribeProgressEvent(TranscribeClientStatus.Uploading, (int)((fileStream.Position * 100) / fileStream.Length));

                            await Task.Delay(100);
                        }

                        // A cancelled or faulted task also counts as completed. Reading Result
                        // then throws an AggregateException, which the catch handles.
                        if (httpRequest.IsCompleted)
                        {
                            response = httpRequest.Result;
                        }
                    }
                }

                if (response == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file upload cancelled");
                    return TranscribeClientStatus.Cancelled;
                }

                var responseString = await response.Content.ReadAsStringAsync();

                if (response == null || !response.IsSuccessStatusCode)
                {
                    // Keeps the HTTP status of the failed upload in lastErrorCode.
                    lastErrorCode = response.StatusCode;
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file upload returned: " + responseString);
                    return TranscribeClientStatus.Error;
                }

                // This API doesn't provide progress for pending status
                RaiseTranscribeProgressEvent(TranscribeClientStatus.Queued, -1);

                dynamic uploadObject = JsonConvert.DeserializeObject(responseString);
                // The upload reply carries the location of the stored audio, which becomes
                // audio_url in the transcript request.
                string uploadLocation = (string)uploadObject.upload_url;

                dynamic requestObject = new
                {
                    audio_url = uploadLocation
                };

                // Send transcribe request

                requestObject = await PostAsync<object>("transcript", requestObject);

                if (requestObject == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, transcript failed");
                    return TranscribeClientStatus.Error;
                }


                // Polls every 100 ms. The loop ends on a null reply, on cancellation, or on any
                // status other than queued or processing. Cancellation is only seen between polls.
                while (requestObject != null &&
                       !cancellationToken.IsCancellationRequested &&
                       ((string)requestObject.status == "queued" || (string)requestObject.status == "processing"))
                {
                    RaiseTranscribeProgressEvent((string)requestObject.status == "queued" ? TranscribeClientStatus.Queued : TranscribeClientStatus.Processing, -1);

                    await Task.Delay(100);

                    // Request updates

                    requestObject = await GetAsync<object>("transcript/" + (string)requestObject.id);
                }


                if (requestObject == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, transcript failed");
                    return TranscribeClientStatus.Error;
                }

                if ((string)requestObject.status == "completed")
                {
                    this.TranscribeId = (string)requestObject.id;

                    // The SRT is read before the delete below removes the remote transcript.
                    responseString = await GetAsync<string>("transcript/" + (string)requestObject.id + "/srt");

                    this.TranscribeSRT = responseString;
                }

                // Runs for every non-null final reply, whether completed, cancelled during polling
                // or failed.
                await DeleteAsync("transcript/" + (string)requestObject.id);

                if ((string)requestObject.status == "completed")
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with Completed");
                    return TranscribeClientStatus.Completed;
                }

                // Reached when Cancel was called while the job was still queued or processing.
                if (cancellationToken.IsCancellationRequested)
                {
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with Cancelled");
                    return TranscribeClientStatus.Cancelled;
                }

                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit with status: {0}", (string)requestObject.status);
                return TranscribeClientStatus.Error;
            }
            catch (Exception e)
            {
                // A cancelled upload surfaces here as a TaskCanceledException wrapped by Result.
                // Any other exception is logged and falls through to Error.
                if (e.InnerException is TaskCanceledException)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file upload cancelled");
                    return TranscribeClientStatus.Cancelled;
                }

                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }

            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return TranscribeClientStatus.Error;

        }

        #endregion

    }

}
