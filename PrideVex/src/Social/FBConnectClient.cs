/*
 * Drives a remote service through two handlers: fbv6subtitle.ashx turns an audio or video file
 * into SRT subtitles, and imagegeneration.ashx produces images from a prompt, optionally seeded
 * with an init image. Both flows follow the same sequence. An init call returns a job id and an
 * upload target, and the payload goes straight to that target through a separate HttpClient. The
 * job is then polled once a second while its state is Process, and finally the result is fetched
 * or the job is cancelled on the server. Progress is reported through events. A single
 * CancellationTokenSource field, replaced at the start of each flow and triggered by Cancel, stops
 * whichever flow started last.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace PrideVex.Social
{
    /// <summary>
    /// Holds a reply from imagegeneration.ashx. InitImage carries the upload target and form fields
    /// used by UploadInitImage. GenerateResult carries the image URLs once State is Completed.
    /// </summary>
    public class ImageGenerationResult
    {
        public ImageGenerationErrorCodes Result { get; set; }
        public string ErrorMessage { get; set; }
        public ImageGenerationState State { get; set; }
        public string Id { get; set; }
        public ImageGenerationInitImageResult InitImage { get; set; }
        public ImageGenerationGenerateResult GenerateResult { get; set; }
    }

    /// <summary>
    /// Request body for mode=init. ImagesCount defaults to ImagesPerRequest, which is currently 1.
    /// </summary>
    public class ImageGenerationInit
    {
        public uint ImagesCount { get; set; } = FBConnectClient.ImagesPerRequest;
        public string User { get; set; }
        public string UserLicenseKey { get; set; }
        public string UserHardwareId { get; set; }
        public bool InitImage { get; set; }
        public string InitImageExtension { get; set; }
    }

    public class ImageGenerationGenerate
    {
        public string Prompt { get; set; }
        public string NegativePrompt { get; set; }
        /// <summary>
        /// Receives the initImageStrength argument of GenerateImage, which defaults to 0.3.
        /// </summary>
        public double InitStrength { get; set; }
    }

    /// <summary>
    /// Progress is a percentage from 0 to 100 during upload, or -1 while processing, when no
    /// percentage is known.
    /// </summary>
    public class ImageGenerationProgressEventArgs
    {
        public ImageGenerationProgressEventArgs(ImageGenerationStatus State, int Progress)
        {
            this.State = State;
            this.Progress = Progress;
        }
        public ImageGenerationStatus State { get; set; }
        public int Progress { get; set; }
    }

    public class FBConnectClient : TranscribeClient
    {

        public delegate void ImageGenerationProgressEventHandler(object sender, ImageGenerationProgressEventArgs e);
        public event ImageGenerationProgressEventHandler ImageGenerationProgressEvent;

        /// <summary>
        /// The null-conditional invoke means raising the event with no subscribers does nothing.
        /// </summary>
        protected virtual void RaiseImageGenerationProgressEvent(ImageGenerationStatus State, int Progress)
        {
            ImageGenerationProgressEventArgs e = new ImageGenerationProgressEventArgs(State, Progress);
            ImageGenerationProgressEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Replies from fbv6subtitle.ashx are compared against these values, so their numbers must
        /// stay as they are.
        /// </summary>
        private enum FBV6SubtitleErrorCodes
        {
            Success = 0,
            BadParameters = 1,
            BadLicense = 2,
            LargeFileSize = 3,
            AssemblyAIError = 4,
        }

        /// <summary>
        /// Only Process keeps the polling loop in TranscribeAudio running, and only Completed leads
        /// to the SRT download. Error and Cancelled end the flow as a failure.
        /// </summary>
        public enum FBOFBV6SubtitleState
        {
            Error = -1,
            Upload = 0,
            Process = 1,
            Completed = 2,
            Cancelled = -2,
        }

        private class FBV6SubtitleResult
        {
            public FBV6SubtitleErrorCodes Result { get; set; }
            public string ErrorMessage { get; set; }
            public FBOFBV6SubtitleState State { get; set; }
            public string Id { get; set; }
            public string Url { get; set; }
        }

        /// <summary>
        /// Replaced at the start of every TranscribeAudio and GenerateImage call. Cancel therefore
        /// acts on the most recent call, and does nothing before the first one.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        private string user;
        private string license;
        private string hid;

        public FBConnectClient(string url, string user, string license, string hid)
        {
            httpClient.BaseAddress = new Uri(url + "/");
            this.user = Uri.EscapeDataString(user ?? "");
            this.license = Uri.EscapeDataString(license ?? "");
            this.hid = Uri.EscapeDataString(hid ?? "");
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

        /// <summary>
        /// Asks for mode=srt, and downloads the text from the returned Url only when the reply is
        /// both Success and Completed. The download uses a fresh HttpClient, so neither the base
        /// address nor the default headers apply to it. TranscribeId and TranscribeSRT are set only
        /// on a successful download; every other outcome returns false and leaves them unchanged.
        /// </summary>
        private async Task<bool> UpdateSRT(string id)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            bool result = false;
            FBV6SubtitleResult sres = await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=srt&id={id}");
            if (sres.Result == FBV6SubtitleErrorCodes.Success && sres.State == FBOFBV6SubtitleState.Completed)
            {
                using (var client = new HttpClient())
                {
                    var content = await client.GetAsync(sres.Url);
                    if (content.IsSuccessStatusCode)
                    {
                        TranscribeId = id;
                        TranscribeSRT = await content.Content.ReadAsStringAsync();
                        result = true;
                    }
                }
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit with result: {0}", result);
            return result;
        }

        /// <summary>
        /// These are parallel arrays: the index found in AudioFormats selects the MIME type in
        /// AudioFormatsMime. Both must keep the same length and order.
        /// </summary>
        private static readonly string[] AudioFormats = { "mp4", "aac", "mp3" };
        private static readonly string[] AudioFormatsMime = { "video/mp4", "audio/aac", "audio/mpeg" };

        /// <summary>
        /// Strips the leading dot and lowercases the extension, so "Clip.MP3" gives "mp3". An
        /// extension outside the list, such as ".wav", or no extension at all (an empty string)
        /// gives null.
        /// </summary>
        private string GetAudioType(string fileName)
        {
            string format = Path.GetExtension(fileName);
            if (format.Length > 0)
            {
                format = format.Remove(0, 1).ToLower();
            }
            int formatsIndex = Array.IndexOf(AudioFormats, format);
            if (formatsIndex == -1)
            {
                return null;
            }
            return format;
        }

        /// <summary>
        /// For example, "aac" is found at index 1 and maps to "audio/aac"; an unknown format gives
        /// null.
        /// </summary>
        private string GetAudioMimeType(string format)
        {
            int formatsIndex = Array.IndexOf(AudioFormats, format);
            if (formatsIndex < 0)
            {
                return null;
            }
            return AudioFormatsMime[formatsIndex];
        }

        /// <summary>
        /// Clears the previous results and creates a new token source. It then checks the
        /// extension, and sends init with the credentials, format, language, duration and an
        /// optional existing id. If init reports Completed, the SRT is fetched with no upload.
        /// Otherwise the file is PUT to the returned Url, mode=uploaded is sent, the job is polled
        /// and the SRT is downloaded. Each failure after init also sends mode=cancel, so the server
        /// job is not left open.
        /// </summary>
        public override async Task<TranscribeClientStatus> TranscribeAudio(string filePath, string existingId, string preferredLang, int duration)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            TranscribeId = null;
            TranscribeSRT = null;
            cancellationToken = new CancellationTokenSource();
            FBV6SubtitleResult res = null;
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo == null)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file not found");
                    return TranscribeClientStatus.Error;
                }
                RaiseTranscribeProgressEvent(TranscribeClientStatus.Uploading, 0);
                string format = GetAudioType(filePath);
                if (string.IsNullOrEmpty(format))
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, incorrect file format: {0}", Path.GetExtension(filePath));
                    return TranscribeClientStatus.Error;
                }
                string mimeType = GetAudioMimeType(format);
                // The id is appended only when an existing id is given.
                string requestStr = $"mode=init&user={user}&license={license}&hid={hid}&format={format}&lang={preferredLang}&duration={duration}";
                if (!string.IsNullOrEmpty(existingId))
                {
                    requestStr += $"&id={existingId}";
                }
                res = await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", requestStr);
                if (res == null || res.Result != FBV6SubtitleErrorCodes.Success)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, 'init' returned {res?.Result}, msg: {res?.ErrorMessage}");
                    return TranscribeClientStatus.Error;
                }
                
                if (res.State == FBOFBV6SubtitleState.Completed)
                {
                    if (await UpdateSRT(res.Id))
                    {
                        return TranscribeClientStatus.Completed;
                    }
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed downloading SRT");
                    return TranscribeClientStatus.Error;
                }

                // The PUT goes to the absolute res.Url through its own HttpClient rather than the
                // base client.
                using (var client = new HttpClient())
                {
                    using (FileStream fileReader = File.OpenRead(filePath))
                    {
                        using (ProgressStreamContent sc = new ProgressStreamContent(fileReader))
                        {
                            sc.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
                            sc.ProgressChanged += (current, total) =>
                            {
                                // Example: 5,000,000 of 20,000,000 bytes sent reports 25.
                                RaiseTranscribeProgressEvent(TranscribeClientStatus.Uploading, (int)(current * 100 / total));
                            };
                            try
                            {
                                // Passing the token lets Cancel abort the upload while it is in
                                // progress. A non-success status cancels the server job before
                                // returning Error.
                                HttpResponseMessage response = await client.PutAsync(res.Url, sc, cancellationToken.Token);
                                if (!response.IsSuccessStatusCode)
                                {
                                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed uploading file");
                                    await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=cancel&id={res.Id}");
                                    return TranscribeClientStatus.Error;
                                }
                            }
                            catch
                            {
                                // Any exception from the PUT, including the one caused by Cancel,
                                // first cancels the server job. The token then tells a user cancel
                                // apart from a real failure.
                                await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=cancel&id={res.Id}");
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, cancelled");
                                    return TranscribeClientStatus.Cancelled;
                                }
                                BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed uploading file");
                                return TranscribeClientStatus.Error;
                            }
                        }
                    }
                }

                RaiseTranscribeProgressEvent(TranscribeClientStatus.Processing, -1);
                // Tells the server the upload has finished. A Success reply in state Process
                // starts the polling below.
                res = await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=uploaded&id={res.Id}");
                if (res == null || res.Result != FBV6SubtitleErrorCodes.Success)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, 'uploaded' returned {res?.Result}, msg: {res?.ErrorMessage}");
                    return TranscribeClientStatus.Error;
                }
                // Cancel makes Task.Delay throw, and the empty catch swallows it. One more state
                // request is then sent before the loop condition sees the cancellation. The loop
                // also stops on a null reply, on a non-Success result, or on any state other than
                // Process.
                while (!cancellationToken.IsCancellationRequested && res != null && res.Result == FBV6SubtitleErrorCodes.Success && res.State == FBOFBV6SubtitleState.Process)
                {
                    try
                    {
                        await Task.Delay(1000, cancellationToken.Token);
                        RaiseTranscribeProgressEvent(TranscribeClientStatus.Processing, -1);
                    }
                    catch { }
                    res = await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=state&id={res.Id}");
                }
                // Cancellation is checked before the final state, so a cancelled job is never
                // reported as Completed.
                if (cancellationToken.IsCancellationRequested)
                {
                    await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=cancel&id={res.Id}");
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, cancelled");
                    return TranscribeClientStatus.Cancelled;
                }
                if (res.State == FBOFBV6SubtitleState.Completed)
                {
                    if (await UpdateSRT(res.Id))
                    {
                        return TranscribeClientStatus.Completed;
                    }
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, failed downloading SRT");
                    return TranscribeClientStatus.Error;
                }

                // This is reached for an Error or Cancelled state, or a non-Success result,
                // returned while polling.
                BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, 'state' returned {res.Result}, msg: {res.ErrorMessage}");
                return TranscribeClientStatus.Error;
            }
            catch (Exception e)
            {
                // When the exception wraps a TaskCanceledException, the method returns Cancelled
                // at once, without the server cancel below. Any other exception is logged and
                // falls through to that cancel.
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
            // Best-effort cleanup. It is skipped when init never produced a reply, and its own
            // exceptions are ignored so that Error is still returned.
            try { if (res != null) await GetAsync<FBV6SubtitleResult>("fbv6subtitle.ashx", $"mode=cancel&id={res.Id}"); }
            catch { }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return TranscribeClientStatus.Error;
        }

        /// <summary>
        /// Builds a multipart form: the string pairs decoded from the Fields JSON come first, then
        /// the image as a part named "file". The form is POSTed to initImage.Url with a fresh
        /// HttpClient. The response body is logged on a non-success status. Any exception is logged
        /// and gives false.
        /// </summary>
        private async Task<bool> UploadInitImage(ImageGenerationInitImageResult initImage, Stream stream)
        {
            try
            {
                using (MultipartFormDataContent content = new MultipartFormDataContent())
                {
                    if (initImage.Fields != null)
                    {
                        var fieldsJSON = JsonConvert.DeserializeObject<IDictionary<string, string>>(initImage.Fields);
                        foreach (var field in fieldsJSON)
                        {
                            content.Add(new StringContent(field.Value), field.Key);
                        }
                    }

                    // The buffer is sized to the stream's Length, so the stream must support
                    // Length.
                    byte[] data = new byte[stream.Length];
                    stream.Read(data, 0, (int) stream.Length);

                    content.Add(new ByteArrayContent(data), "file");

                    HttpClient postClient = new HttpClient();

                    HttpResponseMessage response = await postClient.PostAsync(initImage.Url, content);
                    if (!response.IsSuccessStatusCode)
                    {
                        string res = await response.Content.ReadAsStringAsync();
                        BBLog.Error(MethodBase.GetCurrentMethod(), "Request returned " + res);
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch(Exception e)
            {
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            return false;
        }

        /// <summary>
        /// Downloads each image URL synchronously into its own MemoryStream. Each stream is rewound
        /// to 0, because the copy leaves its position at the end. If any download throws, the
        /// streams fetched so far are returned, so the array can be shorter than the URL list, or
        /// empty. The caller owns the returned streams.
        /// </summary>
        private static Stream[] CreateImagesFromResult(ImageGenerationGenerateResult generateResult)
        {
            List<Stream> result = new List<Stream>();
            try
            {
                using (var client = new HttpClient())
                {
                    foreach (var image in generateResult.Images)
                    {
                        var response = client.GetAsync(image).Result;
                        var streamContent = new MemoryStream();
                        response.Content.CopyToAsync(streamContent).Wait();
                        streamContent.Position = 0;
                        result.Add(streamContent);
                    }
                }
            }
            catch (Exception)
            {
                return result.ToArray();
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only the Completed path passes images; every other status carries null.
        /// </summary>
        private static Tuple<ImageGenerationStatus, Stream[]> MakeResult(ImageGenerationStatus status, Stream[] images = null)
        {
            return new Tuple<ImageGenerationStatus, Stream[]> (status, images);
        }

        /// <summary>
        /// First sends init with the credentials and whether an init image follows. It uploads that
        /// image when one is given, then sends generate with the prompt and polls while the state
        /// is Process. A Completed job is downloaded and then acknowledged with mode=complete. A
        /// user cancel and an Error state both send mode=cancel and are reported as Cancelled.
        /// </summary>
        public async Task<Tuple<ImageGenerationStatus, Stream[]>> GenerateImage(string prompt, string negativePrompt, Stream initImageStream = null, string initImageExtension = "png", double initImageStrength = 0.3)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter");
            cancellationToken = new CancellationTokenSource();
            ImageGenerationResult res = null;
            try
            {
                RaiseImageGenerationProgressEvent(ImageGenerationStatus.Uploading, 0);
                
                var initPostData = new ImageGenerationInit() { User = user, UserHardwareId = hid, UserLicenseKey = license, InitImage = (initImageStream != null), InitImageExtension = initImageExtension };

                res = await PostAsync<ImageGenerationResult>("imagegeneration.ashx", initPostData, $"mode=init");
                if (res == null || res.Result != ImageGenerationErrorCodes.Success)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, 'init' returned {res?.Result}, msg: {res?.ErrorMessage}");
                    // Only NotEnoughCredits is told apart; a null reply or any other code maps to
                    // Error.
                    return MakeResult(res?.Result == ImageGenerationErrorCodes.NotEnoughCredits ? ImageGenerationStatus.NotEnoughCredits : ImageGenerationStatus.Error);
                }

                if (initImageStream != null)
                {
                    if (!await UploadInitImage(res.InitImage, initImageStream))
                    {
                        BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, upload init image failed");
                        return MakeResult(ImageGenerationStatus.Error);
                    }
                }

                var generatePostData = new ImageGenerationGenerate() { Prompt = prompt, NegativePrompt = negativePrompt, InitStrength = initImageStrength };

                // This reply is not checked here: a non-Success result, or a state other than
                // Process, skips the loop and is sorted out by the checks after it.
                res = await PostAsync<ImageGenerationResult>("imagegeneration.ashx", generatePostData, $"mode=generate&id={res.Id}");

                RaiseImageGenerationProgressEvent(ImageGenerationStatus.Processing, -1);

                while (!cancellationToken.IsCancellationRequested && res != null && res.Result == ImageGenerationErrorCodes.Success && res.State == ImageGenerationState.Process)
                {
                    try
                    {
                        await Task.Delay(1000, cancellationToken.Token);
                        RaiseImageGenerationProgressEvent(ImageGenerationStatus.Processing, -1);
                    }
                    catch { }
                    res = await GetAsync<ImageGenerationResult>("imagegeneration.ashx", $"mode=state&id={res.Id}");
                }

                // A job the server marks as Error is reported to the caller as Cancelled, the same
                // as a user cancel.
                if (cancellationToken.IsCancellationRequested || res?.State == ImageGenerationState.Error)
                {
                    await GetAsync<ImageGenerationResult>("imagegeneration.ashx", $"mode=cancel&id={res.Id}");
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit, cancelled");
                    return MakeResult(ImageGenerationStatus.Cancelled);
                }

                if (res.State == ImageGenerationState.Completed)
                {
                    Stream[] images = CreateImagesFromResult(res.GenerateResult);

                    // mode=complete is sent only after the download attempt, even when some images
                    // failed to download.
                    await GetAsync<ImageGenerationResult>("imagegeneration.ashx", $"mode=complete&id={res.Id}");

                    return MakeResult(ImageGenerationStatus.Completed, images);
                }

                BBLog.Error(MethodBase.GetCurrentMethod(), $"Exit, 'state' returned {res.Result}, msg: {res.ErrorMessage}");
                // This is reached for a non-Success reply or an unexpected state after polling.
                return MakeResult(res.Result == ImageGenerationErrorCodes.NotEnoughCredits ? ImageGenerationStatus.NotEnoughCredits : ImageGenerationStatus.Error);
            }
            catch (Exception e)
            {
                // Mirrors TranscribeAudio: a wrapped TaskCanceledException returns Cancelled
                // without a server cancel. Anything else is logged and then cancelled on the
                // server.
                if (e.InnerException is TaskCanceledException)
                {
                    BBLog.Error(MethodBase.GetCurrentMethod(), "Exit, file upload cancelled");
                    return MakeResult(ImageGenerationStatus.Cancelled);
                }

                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            try { if (res != null) await GetAsync<ImageGenerationResult>("imagegeneration.ashx", $"mode=cancel&id={res.Id}"); } catch { }
            BBLog.Error(MethodBase.GetCurrentMethod(), "Failed");
            return MakeResult(ImageGenerationStatus.Error);
        }

        /// <summary>
        /// Supplies the default ImagesCount sent with each init request.
        /// </summary>
        public static readonly uint ImagesPerRequest = 1;
        public static readonly uint CreditsPerImage = 1;
    }
}
