/*
 * Runs a local WebSocket endpoint. Start opens an HttpListener on a fixed localhost prefix and
 * starts an accept thread, which rejects plain HTTP requests with 400 and gives each accepted
 * socket its own receive thread. Each socket thread assembles complete text messages, turns them
 * into objects through the WebSocketDataFactory and raises DataReceived. SendDataAsync goes the
 * other way, serializing one object and sending it to every open socket. The listener, token
 * source, accept thread and shared list of thread/socket pairs form the running state: IsStarted
 * reads it, and Stop tears it down in order, optionally broadcasting a final object first.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrideVex
{
    public class WebSocketServer
    {
        /// <summary>
        /// Started state is inferred from the listener field alone; Start and Stop set and clear it
        /// together with the token source and the thread.
        /// </summary>
        public bool IsStarted
        {
            get { return httpListener != null; }
        }

        public WebSocketServer(WebSocketDataFactory DataFactory)
        {
            this.DataFactory = DataFactory;
        }

        /// <summary>
        /// On any exception, such as the listener failing to claim the prefix, all running state is
        /// cleared, so IsStarted reads false and the method returns false.
        /// </summary>
        public bool Start()
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");
            try
            {
                cancellationTokenSource = new CancellationTokenSource();
                httpListener = new HttpListener();
                httpListener.Prefixes.Add("http://localhost:80/flashback/");
                httpListener.Start();
                mainThread = new Thread(Execute);
                mainThread.Start();
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                httpListener = null;
                cancellationTokenSource = null;
                mainThread = null;
                workingItems.Clear();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), $"Exit with {IsStarted}");
            return IsStarted;
        }

        /// <summary>
        /// A blocking shutdown. If closeObj is given, it is broadcast first and waited on while the
        /// token is still live, because sends use that token. Then the token is cancelled and the
        /// accept thread joined; that thread in turn joins every socket thread. Only after that are
        /// the listener closed and the state cleared.
        /// </summary>
        public void Stop(object closeObj = null)
        {
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Enter");

            if (!IsStarted)
            {
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit, not started");
                return;
            }

            if (closeObj != null)
            {
                SendDataAsync(closeObj).Wait();
            }

            cancellationTokenSource.Cancel();
            mainThread.Join();
            httpListener.Close();
            httpListener = null;
            cancellationTokenSource = null;
            mainThread = null;

            workingItems.Clear();

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Serializes obj once and sends the same text to each open socket in parallel. It returns
        /// false when serialization yields null or empty text, or when no socket is open, and true
        /// once every send has finished. A failed send makes the awaited WhenAll throw instead.
        /// </summary>
        public async Task<bool> SendDataAsync(object obj)
        {
            BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Enter");

            var data = DataFactory.Serialize(obj);
            if (string.IsNullOrEmpty(data))
            {
                BBLog.InfoD(MethodInfo.GetCurrentMethod(), "Exit with false, empty data");
                return false;
            }

            var tasks = new List<Task>();
            List<Tuple<Thread, WebSocket>> items;
            // The list is copied under the lock so the accept thread can add sockets while sends
            // are in flight. Sockets that have closed since being added stay listed and are
            // skipped by the state check.
            lock (workingItems)
            {
                items = new List<Tuple<Thread, WebSocket>>(workingItems);
            }
            foreach (var item in items)
            {
                if (item.Item2.State == WebSocketState.Open)
                {
                    tasks.Add(SendAsync(item.Item2, data, cancellationTokenSource.Token));
                }
            }

            if (tasks.Count > 0)
            {
                await Task.WhenAll(tasks.ToArray());
                BBLog.InfoD(MethodInfo.GetCurrentMethod(), $"Exit with true, task count {tasks.Count}");
                return true;
            }

            BBLog.InfoD(MethodInfo.GetCurrentMethod(), $"Exit with false");
            return false;
        }

        private void Execute()
        {
            BBLog.SetThreadName("WebSocketServerThread");
            var cancelToken = cancellationTokenSource.Token;
            try
            {
                while (!cancelToken.IsCancellationRequested)
                {
                    // Blocks this thread until the next request arrives.
                    var hc = httpListener.GetContextAsync().AsCancellable(cancelToken).Result;

                    //判断是否是websocket
                    if (hc.Request.IsWebSocketRequest)
                    {
                        BBLog.Info(MethodInfo.GetCurrentMethod(), "Request from client, accept");
                        var wsc = hc.AcceptWebSocketAsync(subProtocol: null).AsCancellable(cancelToken).Result;
                        // The socket thread gets the shared token, so cancelling in Stop also ends
                        // its receive loop. The pair is recorded before the thread starts, so a
                        // send snapshot taken in between already includes the socket.
                        var thd = new Thread(() => { ProcessSocket(this, wsc.WebSocket, cancelToken); });
                        lock (workingItems)
                        {
                            workingItems.Add(new Tuple<Thread, WebSocket>(thd, wsc.WebSocket));
                        }
                        thd.Start();
                    }
                    else
                    {
                        // A request that is not a WebSocket upgrade gets 400 and is closed, and
                        // the loop keeps accepting.
                        hc.Response.StatusCode = 400;
                        hc.Response.Close();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
            }

            // Whether the loop ended by cancellation or by an error, each recorded socket thread
            // is joined before this thread returns, which makes Stop's Join wait for every socket
            // to close.
            BBLog.Info(MethodInfo.GetCurrentMethod(), "Before wait for working items");
            foreach (var item in workingItems)
            {
                item.Item1.Join();
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// Receive loop for one client, static with the owning server passed in. It runs while the
        /// socket is Open and the token is not cancelled; an exception in one pass is logged and
        /// the loop tries again.
        /// </summary>
        private static void ProcessSocket(WebSocketServer self, WebSocket socket, CancellationToken ct)
        {
            BBLog.SetThreadName($"WebSocketThread_0x{socket.GetHashCode():X8}");
            // One 4096-byte buffer is reused for every receive, so each fragment is copied out
            // before the next call overwrites it.
            var buffer = new ArraySegment<byte>(new byte[4096]);
            while (socket.State == WebSocketState.Open && !ct.IsCancellationRequested)
            {
                try
                {
                    var receiveResult = socket.ReceiveAsync(buffer, ct).AsCancellable(ct).Result;
                    // A close frame raises Closed and leaves the loop without handling any
                    // payload.
                    if (receiveResult.MessageType == WebSocketMessageType.Close)
                    {
                        self.Closed(self, new EventArgs());
                        break;
                    }

                    // Fragments are appended until EndOfMessage. A 10,000-byte message might
                    // arrive as 4096 + 4096 + 1808 bytes and is decoded only after all three are
                    // joined, so a multi-byte UTF-8 character split across fragments still decodes
                    // correctly.
                    var bytes = new List<byte>(new ArraySegment<byte>(buffer.Array, buffer.Offset, receiveResult.Count));
                    while (!receiveResult.EndOfMessage)
                    {
                        receiveResult = socket.ReceiveAsync(buffer, ct).AsCancellable(ct).Result;
                        bytes.AddRange(new ArraySegment<byte>(buffer.Array, buffer.Offset, receiveResult.Count));
                    }

                    var data = bytes.ToArray();
                    // A null result from the factory is dropped without an event. DataReceived
                    // runs on this socket thread, not on the thread that called Start.
                    var obj = self.DataFactory.Deserialize(GetMessage(new ArraySegment<byte>(data), data.Length));
                    if (obj != null)
                    {
                        self.DataReceived(self, obj);
                    }
                }
                catch (Exception e)
                {
                    BBLog.Info(MethodInfo.GetCurrentMethod(), "Exception in loop");
                    BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
                }
            }

            try
            {
                // CancellationToken.None keeps the close handshake from being aborted by the token
                // that Stop has already cancelled; failures here are logged and not rethrown.
                socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None)
                    .Wait();
                socket.Dispose();
            }
            catch (Exception e)
            {
                BBLog.Info(MethodInfo.GetCurrentMethod(), "Exception on close and dispose");
                BBLog.Exception(MethodInfo.GetCurrentMethod(), e);
            }

            BBLog.Info(MethodInfo.GetCurrentMethod(), "Exit");
        }

        /// <summary>
        /// The whole message goes out as one UTF-8 text frame.
        /// </summary>
        private static async Task SendAsync(WebSocket socket, string message, CancellationToken ct)
        {
            ArraySegment<byte> buffer = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
            await socket.SendAsync(buffer, WebSocketMessageType.Text, endOfMessage: true, cancellationToken: ct);
        }

        private static string GetMessage(ArraySegment<byte> buffer, int count)
        {
            return Encoding.UTF8.GetString(buffer.Array, buffer.Offset, count);
        }

        public event EventHandler<object> DataReceived;
        public event EventHandler Closed;

        private HttpListener httpListener;
        private CancellationTokenSource cancellationTokenSource;
        private Thread mainThread;
        /// <summary>
        /// Thread/socket pairs for every accepted connection; the list is also the lock object.
        /// Entries are removed only by the clear in Stop or in a failed Start.
        /// </summary>
        private List<Tuple<Thread, WebSocket>> workingItems = new List<Tuple<Thread, WebSocket>>();
        private WebSocketDataFactory DataFactory;
    }
}
