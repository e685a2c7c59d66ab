/*
 * Uploads a log report as a multipart POST. The serialized LogProperties go in a "Properties"
 * part; if the attachment file exists, its MD5 is added to those properties and the file follows
 * as "FileData". Results come back only through the three delegate properties: percentage
 * progress, completion with a cancelled flag, or error. SendReport2 is async void, so callers
 * cannot await it, and the delegates are invoked from a thread-pool thread. The attachment is
 * deleted at the end whatever the outcome.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using BBLogLibraryCore;
using Newtonsoft.Json;

namespace PrideVex
{
   public class ReportSender
    {
        public ProgressEventDelegate ProgressEvent { get; set; }

        public CompleteEventDelegate CompleteEvent { get; set; }

        public ErrorEventDelegate ErrorEvent { get; set; }

        static string GetUTF8String(string str)
        {
            byte[] utf8bytes = System.Text.Encoding.UTF8.GetBytes(str);
            string utf8String = System.Text.Encoding.ASCII.GetString(utf8bytes);
            return utf8String;
        }

        public async void SendReport2(string sendReportUrl, LogProperties logProperties, string attachment, CancellationToken ct)
        {
            await Task.Run(async () =>
            {
                FileStream fileStream = null;

                try
                {
                    // Line breaks become HTML breaks. "\r\n" is folded to "\n" first so no stray
                    // "\r" is left, e.g. "a\r\nb\nc" ends as "a<br/>b<br/>c". A null Message
                    // throws here and is reported through ErrorEvent.
                    logProperties.Message = logProperties.Message.Replace("\r\n", "\n").Replace("\n", "<br/>");

                    if (File.Exists(attachment))
                    {
                        using (MD5 md5 = MD5.Create())
                        {
                            using (FileStream stream = File.OpenRead(attachment))
                            {
                                byte[] bytes = md5.ComputeHash(stream);
                                string md5Str = "";

                                foreach (byte byt in bytes)
                                {
                                    // Two lowercase hex digits per byte, so the 16-byte digest
                                    // gives a 32-character string.
                                    md5Str += byt.ToString("x2");
                                }

                                logProperties.MD5 = md5Str;
                            }
                        }
                    }

                    MultipartFormDataContent form = new MultipartFormDataContent();
                    // Properties are serialized only after MD5 has been filled in, so the hash
                    // travels in this part.
                    form.Add(new StringContent(JsonConvert.SerializeObject(logProperties)), "Properties");

                    if (File.Exists(attachment))
                    {
                        // Opened without a using because the body is read while PostAsync runs;
                        // the stream is disposed after the try block.
                        fileStream = File.OpenRead(attachment);
                        ProgressStreamContent content = new ProgressStreamContent(fileStream);
                        content.ProgressChanged += (current, total) =>
                        {
                            // For example, 512 of 2048 bytes sent reports 25.
                            ProgressEvent?.Invoke((int)(100 * current / total));
                        };

                        form.Add(content, "FileData", Path.GetFileName(attachment));
                    }


                    using (HttpClient client = new HttpClient())
                    {
                       BBLog.Info(MethodBase.GetCurrentMethod(), "ReportSender.SendReport2 url '{0}'", sendReportUrl);
                        
                        // A cancelled ct makes this throw OperationCanceledException, which the
                        // first catch handles.
                        HttpResponseMessage response = await client.PostAsync(sendReportUrl, form, ct);
                        
                       BBLog.Info(MethodBase.GetCurrentMethod(), "ReportSender.SendReport2 HttpClient StatusCode: {0}", response.StatusCode);
                        
                        if (response.IsSuccessStatusCode)
                        {
                            CompleteEvent?.Invoke(false);
                        }
                        else
                        {
                            BBLog.Error(MethodBase.GetCurrentMethod(), "ReportSender.SendReport2 HttpClient incorrect result");
                            ErrorEvent?.Invoke();
                        }

                    }
                }
                catch (OperationCanceledException)
                {
                   BBLog.Info(MethodBase.GetCurrentMethod(), "ReportSender.SendReport2 cancelled");
                   // Cancellation counts as completion with cancelled set to true. An HttpClient
                   // timeout also throws TaskCanceledException, a subclass, and arrives here as
                   // well.
                   CompleteEvent?.Invoke(true);
                }
                catch (Exception ex)
                {
                   BBLog.Error(MethodBase.GetCurrentMethod(), "ReportSender.SendReport2 in catch block: {0}: {1}", ex.Message, ex.ToString());
                   ErrorEvent?.Invoke();
                }

                // Runs after every outcome; the stream is closed first so the file is no longer
                // held open when it is deleted.
                if (fileStream != null)
                    fileStream.Dispose();

                if (File.Exists(attachment))
                {
                    File.Delete(attachment);
                }

            });



        }

        public delegate void ProgressEventDelegate(int progress);

        /// <summary>
        /// cancelled is true only on the OperationCanceledException path.
        /// </summary>
        public delegate void CompleteEventDelegate(bool cancelled);

        public delegate void ErrorEventDelegate();

    }
}
