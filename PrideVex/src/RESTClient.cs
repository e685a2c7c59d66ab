/*
 * Base class that wraps an HttpClient with GET, POST, PUT and DELETE helpers, each offered in
 * blocking and async form. Calls pass down a chain of overloads: object data becomes HttpContent
 * through GetPayload, calls without a client use the shared httpClient, and a virtual overload
 * that takes the client sends the request. Typed overloads read the body as text, returning it raw
 * when T is string and parsing it as JSON otherwise; on a non-success status they log the body and
 * return default(T). Raw overloads hand back the HttpResponseMessage, which the caller then
 * disposes. lastErrorCode keeps the status from the latest call that set it.
 */
using BBLogLibraryCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


namespace PrideVex
{

    /// <summary>
    /// Subclasses own one HttpClient for their lifetime and release it through Dispose; the static
    /// helpers at the end (free port, base64url, SHA-256) do not touch any instance state.
    /// </summary>
    public abstract class RESTClient : IDisposable
    {

        /// <summary>
        /// Used by every overload that takes no HttpClient argument; it carries the JSON Accept
        /// header set in the constructor, which clients passed in explicitly do not get from here.
        /// </summary>
        protected HttpClient httpClient;
        /// <summary>
        /// Holds the status of whichever call wrote it last. The Get and Delete paths write it for
        /// every response, success or not. The typed Post and Put paths write it only on a
        /// non-success response, and the raw-response overloads never write it.
        /// </summary>
        protected HttpStatusCode lastErrorCode;
        /// <summary>
        /// Makes Dispose idempotent, so a second call, or the finalizer after an explicit Dispose,
        /// does nothing.
        /// </summary>
        private bool disposed = false;

        public RESTClient()
        {
            httpClient = new HttpClient();
            // Every request sent through the shared client carries the header Accept:
            // application/json.
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization. It passes
        /// false so the managed HttpClient is left alone, and the catch stops any exception from
        /// escaping the finalizer thread, where an unhandled exception would end the process.
        /// </summary>
        ~RESTClient()
        {
            try
            {
                Dispose(false);
                return;
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// disposing is true from Dispose and false from the finalizer. Only the true case touches
        /// httpClient, because other managed objects may already be finalized when the finalizer
        /// runs. An override should still call this base version so the client is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                httpClient.Dispose();
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime to skip the finalizer, since everything it would release is
            // already released.
            GC.SuppressFinalize(this);
        }

        // --------------------------------------------------------
        // GETS
        // --------------------------------------------------------

        protected async Task<T> GetAsync<T>(string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            // Forwards to the virtual overload with the shared client, so overriding that one
            // overload changes both entry points.
            return await GetAsync<T>(httpClient, endpoint, args, cancelToken);
        }

        /// <summary>
        /// Awaits the raw response, records its status, then reads the body as text. When T is
        /// string, Convert.ChangeType returns the text as T, since a generic T cannot be cast from
        /// string at compile time; any other T is parsed with Json.NET. On failure default(T) comes
        /// back, e.g. null for a class or 0 for int, so lastErrorCode is what tells a failure from
        /// a real zero.
        /// </summary>
        protected virtual async Task<T> GetAsync<T>(HttpClient _client, string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            // The using disposes the response in either branch, after its body has been read.
            using (HttpResponseMessage response = await GetAsync(_client, endpoint, args, cancelToken))
            {
                lastErrorCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    string data = await response.Content.ReadAsStringAsync();
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    // The error body is read only to be logged; none of it reaches the caller.
                    string msg = await response.Content.ReadAsStringAsync();                    
                    BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);                    
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }


        protected async Task<byte[]> GetAsByteArrayAsync(string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            return await GetAsByteArrayAsync(httpClient, endpoint, args, cancelToken);
        }

        /// <summary>
        /// Same flow as GetAsync&lt;T&gt;, but a success body is returned unchanged as bytes, for
        /// binary downloads; failure gives null rather than an empty array.
        /// </summary>
        protected virtual async Task<byte[]> GetAsByteArrayAsync(HttpClient _client, string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (HttpResponseMessage response = await GetAsync(_client, endpoint, args, cancelToken))
            {
                lastErrorCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsByteArrayAsync();
                }
                else
                {
                    string msg = await response.Content.ReadAsStringAsync();
                    BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return null;
        }


        protected T Get<T>(string endpoint, string args = null) 
        {
            return  Get<T>(httpClient, endpoint, args);
        }

        /// <summary>
        /// Blocking counterpart of GetAsync&lt;T&gt;. It waits on each task through Result, so a
        /// network failure reaches the caller wrapped in an AggregateException rather than thrown
        /// directly. It takes no cancellation token and also logs the status code.
        /// </summary>
        protected virtual T Get<T>(HttpClient _client, string endpoint, string args = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            // The URL is built as endpoint + "?" + args: with endpoint "users" and args "id=7" it
            // becomes "users?id=7", and with args null it becomes "users?".
            using (HttpResponseMessage response = _client.GetAsync(endpoint + "?" + args).Result)
            {
                BBLog.InfoD(MethodBase.GetCurrentMethod(), "response.StatusCode = {0}", response.StatusCode);
                lastErrorCode = response.StatusCode;
                if (response.IsSuccessStatusCode)
                {
                    var data = response.Content.ReadAsStringAsync().Result;
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    var msg = response.Content.ReadAsStringAsync().Result;
                    BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }


        protected async Task<HttpResponseMessage> GetAsync(string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            return await GetAsync(httpClient, endpoint, args, cancelToken);
        }

        /// <summary>
        /// Lowest async GET layer. Both GetAsync&lt;T&gt; and GetAsByteArrayAsync route here, so
        /// overriding it affects every async GET. The response is returned undisposed and its
        /// status is not recorded, and a null token selects the HttpClient overload that takes
        /// none.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> GetAsync(HttpClient _client, string endpoint, string args = null, CancellationToken? cancelToken = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            if (cancelToken != null)
                return await _client.GetAsync(endpoint + "?" + args, (CancellationToken)cancelToken);
            else
                return await _client.GetAsync(endpoint + "?" + args);
        }




        // --------------------------------------------------------
        // POSTS
        // --------------------------------------------------------

        protected async Task<T> PostAsync<T>(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            // GetPayload returns HttpContent, so this call binds to the HttpContent overload
            // rather than recursing into itself. A caller that already holds an HttpContent also
            // binds there directly, since HttpContent is more specific than object, and that body
            // is sent as built, not serialized.
            return await PostAsync<T>(endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<T> PostAsync<T>(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PostAsync<T>(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<T> PostAsync<T>(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PostAsync<T>(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Same result handling as GetAsync&lt;T&gt;: raw text when T is string, JSON otherwise,
        /// and default(T) on failure. Here lastErrorCode is written only when a non-success
        /// response came back, so a success leaves the previous value in place.
        /// </summary>
        protected virtual async Task<T> PostAsync<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (var response = await PostAsync(_client, endpoint, content, args, cancelToken))
            {
                if (response != null && response.IsSuccessStatusCode)
                {
                    var data = await response.Content.ReadAsStringAsync();
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    if (response != null)
                    {
                        lastErrorCode = response.StatusCode;
                        var msg = await response.Content.ReadAsStringAsync();
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                    }
                    else
                    {
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned null");
                    }
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }

        protected async Task<HttpResponseMessage> PostAsync(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PostAsync(endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<HttpResponseMessage> PostAsync(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PostAsync(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<HttpResponseMessage> PostAsync(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PostAsync(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// content may be null when GetPayload was given null data, producing a request with no
        /// body.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> PostAsync(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            // A null token selects the HttpClient overload that takes none, and args follow "?" as
            // in the GET path. The returned response is not disposed here; callers of this
            // overload own it.
            if (cancelToken != null)
                return await _client.PostAsync(endpoint + "?" + args, content, (CancellationToken)cancelToken);
            else
                return await _client.PostAsync(endpoint + "?" + args, content);
        }

        protected T Post<T>(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post<T>(endpoint, GetPayload(data), args, cancelToken);
        }

        protected T Post<T>(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post<T>(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected T Post<T>(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post<T>(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Blocking counterpart of PostAsync&lt;T&gt;, waiting on the send and the body read
        /// through Result; the token is still passed on so the send can be cancelled.
        /// </summary>
        protected virtual T Post<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (var response = Post(_client, endpoint, content, args, cancelToken))
            {
                if (response != null && response.IsSuccessStatusCode)
                {
                    var data = response.Content.ReadAsStringAsync().Result;
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    if (response != null)
                    {
                        lastErrorCode = response.StatusCode;
                        var msg = response.Content.ReadAsStringAsync().Result;
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                    }
                    else
                    {
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned null");

                    }
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }

        protected HttpResponseMessage Post(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post(endpoint, GetPayload(data), args, cancelToken);
        }

        protected HttpResponseMessage Post(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected HttpResponseMessage Post(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Post(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Blocks on PostAsync through Result, so errors arrive wrapped in AggregateException; the
        /// response is returned for the caller to dispose.
        /// </summary>
        protected virtual HttpResponseMessage Post(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            if (cancelToken != null)
                return _client.PostAsync(endpoint + "?" + args, content, (CancellationToken)cancelToken).Result;
            else
                return _client.PostAsync(endpoint + "?" + args, content).Result;
        }




        // --------------------------------------------------------
        // PUTS
        // --------------------------------------------------------

        protected async Task<T> PutAsync<T>(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync<T>(endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<T> PutAsync<T>(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync<T>(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<T> PutAsync<T>(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync<T>(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Mirrors PostAsync&lt;T&gt; for PUT: the same string or JSON choice, the same default(T)
        /// on failure, and lastErrorCode set only on a non-success response.
        /// </summary>
        protected virtual async Task<T> PutAsync<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (var response = await PutAsync(_client, endpoint, content, args, cancelToken))
            {
                if (response != null && response.IsSuccessStatusCode)
                {
                    var data = await response.Content.ReadAsStringAsync();
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    if (response != null)
                    {
                        lastErrorCode = response.StatusCode;
                        var msg = await response.Content.ReadAsStringAsync();
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                    }
                    else
                    {
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned null");
                    }
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }

        protected async Task<HttpResponseMessage> PutAsync(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync(endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<HttpResponseMessage> PutAsync(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected async Task<HttpResponseMessage> PutAsync(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return await PutAsync(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Lowest async PUT layer, shared by every PutAsync overload; the returned response belongs
        /// to the caller.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> PutAsync(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            if (cancelToken != null)
                return await _client.PutAsync(endpoint + "?" + args, content, (CancellationToken)cancelToken);
            else
                return await _client.PutAsync(endpoint + "?" + args, content);
        }

        protected T Put<T>(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put<T>(endpoint, GetPayload(data), args, cancelToken);
        }

        protected T Put<T>(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put<T>(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected T Put<T>(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put<T>(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Blocking mirror of PutAsync&lt;T&gt;, waiting through Result; the using disposes the
        /// response from Put once its body has been read.
        /// </summary>
        protected virtual T Put<T>(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (var response = Put(_client, endpoint, content, args, cancelToken))
            {
                if (response != null && response.IsSuccessStatusCode)
                {
                    var data = response.Content.ReadAsStringAsync().Result;
                    if (typeof(T) == typeof(string))
                        return (T)Convert.ChangeType(data, typeof(T));
                    else
                        return JsonConvert.DeserializeObject<T>(data);
                }
                else
                {
                    if (response != null)
                    {
                        lastErrorCode = response.StatusCode;
                        var msg = response.Content.ReadAsStringAsync().Result;
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned " + msg);
                    }
                    else
                    {
                        BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Request returned null");

                    }
                }
            }
            BBLog.ErrorD(MethodBase.GetCurrentMethod(), "Failed");
            return default(T);
        }

        protected HttpResponseMessage Put(string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put(endpoint, GetPayload(data), args, cancelToken);
        }

        protected HttpResponseMessage Put(HttpClient _client, string endpoint, object data, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put(_client, endpoint, GetPayload(data), args, cancelToken);
        }

        protected HttpResponseMessage Put(string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            return Put(httpClient, endpoint, content, args, cancelToken);
        }

        /// <summary>
        /// Blocks through Result like Post; a null token selects the overload without cancellation.
        /// </summary>
        protected virtual HttpResponseMessage Put(HttpClient _client, string endpoint, HttpContent content, string args = null, CancellationToken? cancelToken = default(CancellationToken?))
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            if (cancelToken != null)
                return _client.PutAsync(endpoint + "?" + args, content, (CancellationToken)cancelToken).Result;
            else
                return _client.PutAsync(endpoint + "?" + args, content).Result;
        }
        // --------------------------------------------------------
        // DELETE
        // --------------------------------------------------------

        protected async Task<bool> DeleteAsync(string endpoint, string args = null)
        {
            return await DeleteAsync(httpClient, endpoint, args);
        }

        /// <summary>
        /// Only the status matters here: the body is never read, lastErrorCode is always set, and
        /// the result is true for any 2xx status, e.g. 204 No Content, and false otherwise. No
        /// cancellation token is accepted.
        /// </summary>
        protected virtual async Task<bool> DeleteAsync(HttpClient _client, string endpoint, string args = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (HttpResponseMessage response = await _client.DeleteAsync(endpoint + "?" + args))
            {
                {
                    lastErrorCode = response.StatusCode;
                    return response.IsSuccessStatusCode;
                }
            }
        }


        protected bool Delete(string endpoint, string args = null)
        {
            return Delete(httpClient, endpoint, args);
        }

        /// <summary>
        /// Blocking version of DeleteAsync with the same status rules; errors from the send arrive
        /// wrapped in AggregateException.
        /// </summary>
        protected virtual bool Delete(HttpClient _client, string endpoint, string args = null)
        {
            BBLog.InfoD(MethodBase.GetCurrentMethod());

            using (HttpResponseMessage response = _client.DeleteAsync(endpoint + "?" + args).Result)
            {
                {
                    lastErrorCode = response.StatusCode;
                    return response.IsSuccessStatusCode;
                }
            }
        }

        // --------------------------------------------------------
        // UTILS
        // --------------------------------------------------------

        protected static HttpContent GetPayload(object data)
        {
            // Every Post and Put overload that takes object data passes through here, so the body
            // format chosen below applies to all of them.
            if (data == null) return null;

            // Matches only Dictionary<string, string> or a subclass; Dictionary<string, object>
            // and other maps fall through to JSON. A match is sent form-url-encoded, e.g. entries
            // a=1 and b=2 give the body a=1&b=2.
            if (data is Dictionary<string, string>)
            {
                return new FormUrlEncodedContent((Dictionary<string, string>)data);
            }

            // Any other object is serialized by Json.NET with default settings, e.g. new { id = 5
            // } becomes {"id":5}, and sent as UTF-8 with an application/json content type.
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        // -----------------------------------------------------------
        // STATICS
        // ----------------------------------------------------------
        protected static int GetRandomUnusedPort()
        {
            // Port 0 asks the operating system for any free port on the loopback interface;
            // reading LocalEndpoint after Start gives the number it chose.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped before returning so that the caller can bind that port
            // number itself.
            listener.Stop();
            return port;
        }

        protected static string randomDataBase64url(uint length)
        {
            // Fills length bytes from the cryptographic random generator and encodes them as
            // base64url without padding; for example 32 bytes give 43 characters.
            var rnd = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rnd.GetBytes(bytes);
            return base64urlencodeNoPadding(bytes);
        }

        /// <summary>
        /// For example, bytes FB FF encode to "+/8=" in standard base64 and to "-_8" here, text
        /// that fits in URLs and query strings without escaping.
        /// </summary>
        protected static string base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }

        // Hash an input string and return the 32 byte hash.
        protected static byte[] sha256(string inputString)
        {
            // The string is encoded as ASCII before hashing, so base64url text such as that from
            // the helpers above is hashed byte for byte, while any character outside ASCII becomes
            // '?' first.
            byte[] bytes = Encoding.ASCII.GetBytes(inputString);
            SHA256Managed sha256 = new SHA256Managed();
            return sha256.ComputeHash(bytes);
        }
    }

}
