// Stand-in for the BestHTTP Unity asset (HTTP client): real HTTP over System.Net on a worker thread;
// finished requests call back on the main thread from HTTPManager.OnUpdate, which a hidden
// component runs every frame (as the asset's update delegator does).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        /// <summary>A response arrived (of any status code).</summary>
        Finished,
        /// <summary>No response; Exception tells why.</summary>
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest
    {
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private HttpWebRequest _webRequest;
        private volatile bool _aborted;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            Uri = uri;
            CurrentUri = uri;
            MethodType = methodType;
            Callback = callback;
            State = HTTPRequestStates.Initial;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
        }

        public Uri Uri { get; private set; }
        /// <summary>The address finally answered (differs from Uri after a redirect).</summary>
        public Uri CurrentUri { get; private set; }
        public bool IsRedirected => CurrentUri != Uri;
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; internal set; }
        public Exception Exception { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        public TimeSpan Timeout { get; set; }
        public object Tag { get; set; }

        public void AddHeader(string name, string value) => _headers[name] = value;
        public void SetHeader(string name, string value) => _headers[name] = value;

        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing) return this;
            HTTPManager.EnsureUpdater();
            State = HTTPRequestStates.Queued;
            Task.Run(() => Run());
            return this;
        }

        public void Abort()
        {
            _aborted = true;
            HttpWebRequest wr = _webRequest;
            if (wr != null) { try { wr.Abort(); } catch (Exception) { } }
        }

        private void Run()
        {
            State = HTTPRequestStates.Processing;
            HttpWebResponse resp = null;
            try
            {
                var wr = (HttpWebRequest)WebRequest.Create(HTTPManager.Redirect(Uri));
                _webRequest = wr;
                wr.Method = MethodType.ToString().ToUpperInvariant();
                wr.Timeout = (int)Math.Max(1, (ConnectTimeout + Timeout).TotalMilliseconds);
                wr.ReadWriteTimeout = (int)Math.Max(1, Timeout.TotalMilliseconds);
                wr.AllowAutoRedirect = true;
                foreach (KeyValuePair<string, string> h in _headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) wr.ContentType = h.Value;
                    else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) wr.UserAgent = h.Value;
                    else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) wr.Accept = h.Value;
                    else wr.Headers[h.Key] = h.Value;
                }
                if (_aborted) throw new WebException("Aborted", WebExceptionStatus.RequestCanceled);
                if (RawData != null && MethodType != HTTPMethods.Get && MethodType != HTTPMethods.Head)
                {
                    wr.ContentLength = RawData.Length;
                    using (Stream s = wr.GetRequestStream()) s.Write(RawData, 0, RawData.Length);
                }
                try { resp = (HttpWebResponse)wr.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse) { resp = (HttpWebResponse)e.Response; }

                byte[] body;
                using (Stream s = resp.GetResponseStream())
                using (var ms = new MemoryStream())
                {
                    if (s != null) s.CopyTo(ms);
                    body = ms.ToArray();
                }
                if (resp.ResponseUri != null && resp.ResponseUri != wr.RequestUri) CurrentUri = resp.ResponseUri;
                Response = new HTTPResponse(this, (int)resp.StatusCode, resp.StatusDescription, body, resp.Headers);
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                Exception = e;
                var we = e as WebException;
                if (_aborted || (we != null && we.Status == WebExceptionStatus.RequestCanceled)) State = HTTPRequestStates.Aborted;
                else if (we != null && we.Status == WebExceptionStatus.Timeout) State = HTTPRequestStates.TimedOut;
                else State = HTTPRequestStates.Error;
            }
            finally
            {
                if (resp != null) resp.Dispose();
                _webRequest = null;
            }
            HTTPManager.Finished(this);
        }

        internal void CallCallback()
        {
            OnRequestFinishedDelegate cb = Callback;
            if (cb != null) cb(this, Response);
        }
    }

    public class HTTPResponse
    {
        private string _text;

        internal HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data, WebHeaderCollection headers)
        {
            baseRequest = request;
            StatusCode = statusCode;
            Message = message;
            Data = data ?? new byte[0];
            Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (headers != null)
                foreach (string key in headers.AllKeys)
                    Headers[key] = new List<string>(headers.GetValues(key) ?? new string[0]);
        }

        public HTTPRequest baseRequest { get; private set; }
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        /// <summary>2xx, or 304 Not Modified.</summary>
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public byte[] Data { get; private set; }
        /// <summary>The body as UTF-8 (a byte order mark is dropped).</summary>
        public string DataAsText
        {
            get
            {
                if (_text != null) return _text;
                int skip = Data.Length >= 3 && Data[0] == 0xEF && Data[1] == 0xBB && Data[2] == 0xBF ? 3 : 0;
                return _text = Encoding.UTF8.GetString(Data, skip, Data.Length - skip);
            }
        }
        public Dictionary<string, List<string>> Headers { get; private set; }

        public List<string> GetHeaderValues(string name)
        {
            List<string> values;
            return Headers.TryGetValue(name, out values) ? values : null;
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values = GetHeaderValues(name);
            return values != null && values.Count > 0 ? values[0] : null;
        }
    }

    public static class HTTPManager
    {
        private static readonly ConcurrentQueue<HTTPRequest> s_finished = new ConcurrentQueue<HTTPRequest>();
        private static HTTPUpdateDelegator s_updater;

        /// <summary>
        /// Host → "host:port" replacements applied when a request is sent (for local stand-in servers).
        /// Also filled from the environment variable BESTHTTP_HOST_REDIRECTS ("a.example=127.0.0.1:8080;...").
        /// </summary>
        public static readonly Dictionary<string, string> HostRedirects = LoadRedirects();

        /// <summary>Calls back every finished request; the hidden component does this every frame.</summary>
        public static void OnUpdate()
        {
            HTTPRequest req;
            while (s_finished.TryDequeue(out req))
            {
                try { req.CallCallback(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Finished(HTTPRequest req) => s_finished.Enqueue(req);

        internal static void EnsureUpdater()
        {
            if (s_updater != null) return;
            var go = new GameObject("HTTP Update Delegator");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_updater = go.AddComponent<HTTPUpdateDelegator>();
        }

        internal static Uri Redirect(Uri uri)
        {
            string target;
            lock (HostRedirects)
                if (!HostRedirects.TryGetValue(uri.Host, out target)) return uri;
            var b = new UriBuilder(uri);
            int colon = target.LastIndexOf(':');
            int port;
            if (colon > 0 && int.TryParse(target.Substring(colon + 1), out port)) { b.Host = target.Substring(0, colon); b.Port = port; }
            else b.Host = target;
            return b.Uri;
        }

        private static Dictionary<string, string> LoadRedirects()
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string env = Environment.GetEnvironmentVariable("BESTHTTP_HOST_REDIRECTS");
            if (!string.IsNullOrEmpty(env))
                foreach (string pair in env.Split(';'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) d[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                }
            return d;
        }
    }

    /// <summary>Hidden component that runs HTTPManager.OnUpdate once a frame.</summary>
    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update() => HTTPManager.OnUpdate();
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        /// <summary>Chosen from the server's challenge.</summary>
        Unknown,
        Basic,
        Digest
    }
}
