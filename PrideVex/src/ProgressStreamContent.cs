/*
 * Copies a wrapped stream into an HTTP request one buffer at a time and raises ProgressChanged
 * after each write with the bytes sent so far and the stream's full length. Disposing this content
 * also disposes the wrapped stream.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace PrideVex
{
    /// <summary>
    /// Stream content that raises ProgressChanged after every buffer written to the request, with
    /// the bytes sent so far and the stream length.
    /// </summary>
    public class ProgressStreamContent : HttpContent
    {
        private const int DefaultBufferSize = 4096;

        private readonly Stream content;
        private readonly int bufferSize;

        public event ProgressStreamContentHandler ProgressChanged;

        public ProgressStreamContent(Stream content) : this(content, DefaultBufferSize)
        {
        }

        public ProgressStreamContent(Stream content, int bufferSize)
        {
            this.content = content;
            this.bufferSize = bufferSize;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var buffer = new byte[bufferSize];
            // The total is read once before copying, so the wrapped stream must support Length.
            long total = content.Length;
            long sent = 0;
            int read;
            while ((read = await content.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read);
                sent += read;
                // With the default 4096-byte buffer and a 10000-byte stream, the event fires with
                // 4096, 8192 and then 10000.
                ProgressChanged?.Invoke(sent, total);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = content.Length;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The wrapped stream is owned here, so callers must not use it after this content
                // is disposed.
                content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
