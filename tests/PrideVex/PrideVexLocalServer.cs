/*
 * Local HTTP server for the PrideVex client tests. The constructor reserves a loopback port,
 * starts an HttpListener there and runs Run on a background thread. Each request is read in full
 * into a Request, appended to Requests and passed to the handler. The handler's Reply becomes the
 * response, and a throwing handler becomes a 500 reply. Dispose closes the listener, which makes
 * GetContext throw and ends Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BradeVan.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 (free port) for the PrideVex client tests: each request is
    /// recorded and answered by the handler.
    /// </summary>
    public sealed class PrideVexLocalServer : IDisposable
    {
        /// <summary>
        /// One recorded request; Body is the bytes decoded as UTF-8, and RawBody is the bytes
        /// themselves, for binary uploads.
        /// </summary>
        public sealed class Request
        {
            public string Method;
            public string Path;
            public string Query;
            public string ContentType;
            public string Authorization;
            public string Body;
            public byte[] RawBody;
        }

        /// <summary>
        /// Response to send; by default 200 with an empty body typed as JSON, and every entry in
        /// Headers is copied onto the response.
        /// </summary>
        public sealed class Reply
        {
            public int Status = 200;
            public string Body = "";
            public string ContentType = "application/json";
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly Func<Request, Reply> handler;
        readonly Thread thread;
        public readonly List<Request> Requests = new List<Request>();
        public readonly string Url;

        public PrideVexLocalServer(Func<Request, Reply> handler)
        {
            this.handler = handler;
            // Port 0 makes the system choose a free port, which is released at once so the
            // listener can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread, so a listener left blocked in GetContext does not keep the test
            // process alive.
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        void Run()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // After Close, GetContext throws and Run returns.
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                var ms = new MemoryStream();
                // The whole body is read before the handler runs, so RawBody holds exactly what
                // the client sent.
                ctx.Request.InputStream.CopyTo(ms);
                var req = new Request
                {
                    Method = ctx.Request.HttpMethod,
                    Path = ctx.Request.Url.AbsolutePath,
                    Query = ctx.Request.Url.Query,
                    ContentType = ctx.Request.ContentType,
                    Authorization = ctx.Request.Headers["Authorization"],
                    RawBody = ms.ToArray(),
                    Body = Encoding.UTF8.GetString(ms.ToArray()),
                };
                // Recorded before the handler runs, so a request whose handler throws still shows
                // up in Requests.
                lock (Requests) Requests.Add(req);
                Reply reply;
                try { reply = handler(req); }
                catch (Exception e) { reply = new Reply { Status = 500, Body = e.Message }; }
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                foreach (var h in reply.Headers) ctx.Response.Headers[h.Key] = h.Value;
                // A null Body is sent as empty; the length is set before writing so the client
                // reads exactly that many bytes.
                byte[] data = Encoding.UTF8.GetBytes(reply.Body ?? "");
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
