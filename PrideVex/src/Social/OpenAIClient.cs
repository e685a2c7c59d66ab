/*
 * Transcribes an audio file into SRT text through the OpenAI audio transcription endpoint, using
 * the whisper-1 model. The constructor puts the base address and bearer key on the inherited
 * httpClient. TranscribeAudio enforces a size limit, posts the file as multipart form data while
 * reporting upload progress, and stores the reply text in TranscribeSRT. Cancel triggers the token
 * source created by the latest TranscribeAudio call, which aborts the request.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace PrideVex.Social
{
    public class OpenAIClient : TranscribeClient
    {
        /// <summary>
        /// Replaced on every TranscribeAudio call, so Cancel before the first call does nothing.
        /// </summary>
        private CancellationTokenSource cancellationToken;
        public OpenAIClient(string apiKey)
        {
            httpClient.BaseAddress = new Uri("https://api.openai.com/v1/");
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        }
        public override void Cancel()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            if (cancellationToken != null)
            {
                cancellationToken.Cancel();
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }

        public override async Task<TranscribeClientStatus> TranscribeAudio(string filePath, string existingId, string preferredLang, int duration)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            TranscribeSRT = null;
            cancellationToken = new CancellationTokenSource();
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
                    return TranscribeClientStatus.Error;
                }
                // The limit is 25 × 1024 × 1024 = 26,214,400 bytes. Larger files are rejected
                // before any upload starts.
                if (fileInfo.Length > 25*1024*1024)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file size too big: {0}", fileInfo.Length);
                    return TranscribeClientStatus.Error;
                }
                RaiseTranscribeProgressEvent(TranscribeClientStatus.Uploading, 0);
                using (FileStream fileReader = File.OpenRead(filePath))
                {
                    using (MultipartFormDataContent content = new MultipartFormDataContent())
                    {
                        using (ProgressStreamContent sc = new ProgressStreamContent(fileReader))
                        {
                            // Once every byte is sent (current reaches total), the report switches
                            // to Processing with -1, since no percentage is available while the
                            // transcript is produced.
                            sc.ProgressChanged += (current, total) =>
                            {
                                if (current < total)
                                {
                                    RaiseTranscribeProgressEvent(TranscribeClientStatus.Uploading, (int)(current * 100 / total));
                                }
                                else
                                {
                                    RaiseTranscribeProgressEvent(TranscribeClientStatus.Processing, -1);
                                }
                            };
                            // The file part is named "file" and keeps the original file name. The
                            // model field selects whisper-1, and response_format "srt" makes the
                            // reply body SRT text, which is read as a string.
                            content.Add(sc, "file", Path.GetFileName(filePath));
                            content.Add(new StringContent("whisper-1"), "model");
                            content.Add(new StringContent("srt"), "response_format");
                            TranscribeSRT = await PostAsync<string>("audio/transcriptions", content, null, cancellationToken.Token);
                        }
                    }
                }
                // A null reply counts as failure, and TranscribeSRT stays null.
                if (TranscribeSRT == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, transcript failed");
                    return TranscribeClientStatus.Error;
                }
                BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with Completed");
                return TranscribeClientStatus.Completed;
            }
            catch (Exception e)
            {
                // Cancel surfaces as an exception wrapping a TaskCanceledException and gives
                // Cancelled. Any other exception is logged and ends in Error.
                if (e.InnerException is TaskCanceledException)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file upload cancelled");
                    return TranscribeClientStatus.Cancelled;
                }
                else
                {
                    BBLog.Exception(MethodBase.GetCurrentMethod(), e);
                }
            }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return TranscribeClientStatus.Error;
        }
    }
}
