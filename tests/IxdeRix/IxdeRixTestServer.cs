/*
 * Test HTTP server: the constructor picks a loopback port, starts an HttpListener on it and serves
 * requests on a pool task until Dispose stops the listener. Stopping makes the pending GetContext
 * throw, which ends the loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BradeVan.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 (a free port) that answers every request with the
    /// handler's status and body, and remembers the last request's path and query.
    /// </summary>
    internal sealed class IxdeRixTestServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        public string LastPathAndQuery { get; private set; }

        public IxdeRixTestServer(Func<HttpListenerRequest, Tuple<int, byte[]>> handler)
        {
            // Binding to port 0 lets the system choose a free port, which is read and released so
            // HttpListener can take it.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Once the listener is stopped, GetContext throws and the task returns.
                    try { ctx = listener.GetContext(); } catch { return; }
                    // Recorded before the handler runs, so tests can read the path once the reply
                    // has arrived.
                    LastPathAndQuery = ctx.Request.Url.PathAndQuery;
                    var answer = handler(ctx.Request);
                    ctx.Response.StatusCode = answer.Item1;
                    ctx.Response.OutputStream.Write(answer.Item2, 0, answer.Item2.Length);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>
        /// Returns a port that was free a moment ago and has no listener, for tests that need a
        /// refused connection.
        /// </summary>
        public static int FreePortWithNoServer()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
