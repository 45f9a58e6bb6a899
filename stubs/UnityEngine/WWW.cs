// Stand-in for the Unity engine (not the real engine): WWW loads file:// URLs and plain paths at once, http(s) asynchronously
// through one shared HttpClient (a waiting request holds no thread); either is done at the earliest in the next frame. UnityEngine.Networking.UnityWebRequest GET with request headers runs on a WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        /// <summary>Every http(s) request of WWW and the BestHTTP stand-in; cookies are left to the callers' headers.</summary>
        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };

        private static readonly List<Task> s_requests = new List<Task>();

        /// <summary>Waits at most <paramref name="max"/> for the http(s) requests still under way (the host calls it on the way out).</summary>
        internal static void WaitForRequests(TimeSpan max)
        {
            Task[] open;
            lock (s_requests) open = s_requests.Where(t => !t.IsCompleted).ToArray();
            Task.WaitAll(open, max);
        }

        private readonly string m_url;
        // Like the engine's, a request is never done in the frame that started it.
        private readonly int m_frame = Time.frameCount;
        private volatile bool m_done;
        private string m_error;
        private byte[] m_bytes;
        private Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private Task m_task;
        private string m_text;
        private Texture2D m_texture;
        private AudioClip m_audio;
        private AssetBundle m_bundle;

        public WWW(string url) : this(url, null, null) { }

        /// <summary>POST of postData (GET when it is null) with extra request headers; only http(s) URLs send them.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            m_postData = postData;
            m_requestHeaders = headers;
            if (string.IsNullOrEmpty(url)) { Complete(null, "Empty URL"); return; }
            if (Regex.IsMatch(url, "^https?://", RegexOptions.IgnoreCase)) { m_task = Task.Run(() => LoadHttp()); lock (s_requests) { s_requests.RemoveAll(t => t.IsCompleted); s_requests.Add(m_task); } return; }
            if (Regex.IsMatch(url, "^file:", RegexOptions.IgnoreCase)) { LoadFile(FileUrlToPath(url)); return; }
            if (Regex.IsMatch(url, "^[a-zA-Z][a-zA-Z0-9+.-]+://")) { Complete(null, "Unsupported URL"); return; }
            LoadFile(url);
        }

        private readonly byte[] m_postData;
        private readonly Dictionary<string, string> m_requestHeaders;

        private HttpRequestMessage RequestMessage()
        {
            var req = new HttpRequestMessage(m_postData == null ? HttpMethod.Get : HttpMethod.Post, m_url);
            if (m_postData != null) req.Content = new ByteArrayContent(m_postData);
            if (m_requestHeaders != null)
                foreach (var kv in m_requestHeaders)
                    if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null && !string.Equals(kv.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                        req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            if (req.Content != null && req.Content.Headers.ContentType == null) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            return req;
        }

        public string url => m_url;
        public bool isDone => m_done && Time.frameCount > m_frame;
        public override bool keepWaiting => !isDone;

        /// <summary>Null on success, else a message such as "Couldn't open file /x" or "404 Not Found".</summary>
        public string error => m_done ? m_error : null;

        /// <summary>The downloaded bytes; reading before isDone waits for the download.</summary>
        public byte[] bytes { get { WaitDone(); return m_bytes ?? new byte[0]; } }
        public int bytesDownloaded => m_done && m_bytes != null ? m_bytes.Length : 0;

        /// <summary>UTF-8 without a byte order mark.</summary>
        public string text { get { WaitDone(); return m_text ?? (m_text = TextAsset.DecodeUtf8(m_bytes)); } }

        public Dictionary<string, string> responseHeaders { get { WaitDone(); return m_headers; } }

        /// <summary>The bytes decoded as an image (named after the file); bytes that are not one give the engine's
        /// placeholder, 8x8 with a red "?" on white.</summary>
        public Texture2D texture
        {
            get
            {
                WaitDone();
                if (m_texture != null || m_bytes == null) return m_texture;
                var t = new Texture2D(2, 2) { name = FileName() };
                if (!t.LoadImage(m_bytes))
                {
                    string[] rows = { "  ####  ", " ##  ## ", "     ## ", "    ##  ", "   ##   ", "   ##   ", "        ", "   ##   " };
                    t.Resize(8, 8);
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++) t.SetPixel(x, 7 - y, rows[y][x] == '#' ? Color.red : Color.white);   // row 0 is the bottom
                }
                return m_texture = t;
            }
        }

        /// <summary>A clip that only carries a name and a load state (there is no audio decoding).</summary>
        public AudioClip GetAudioClip() => GetAudioClip(false, false);
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            if (m_audio == null) m_audio = new AudioClip { name = FileName() };
            m_audio.loadState = !m_done ? AudioDataLoadState.Loading : m_error != null ? AudioDataLoadState.Failed : AudioDataLoadState.Loaded;
            if (m_done && m_audio.samples == 0 && m_bytes != null) ReadWavHeader(m_audio, m_bytes);
            return m_audio;
        }

        /// <summary>A RIFF/WAVE file gives the clip its frequency and length (other data: length 0, unknown).</summary>
        private static void ReadWavHeader(AudioClip clip, byte[] d)
        {
            if (d.Length < 12 || System.Text.Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return;
            int blockAlign = 0;
            for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                if (id == "fmt ") { clip.frequency = BitConverter.ToInt32(d, i + 12); blockAlign = BitConverter.ToInt16(d, i + 20); }
                else if (id == "data" && blockAlign > 0) { clip.samples = BitConverter.ToInt32(d, i + 4) / blockAlign; return; }
            }
        }

        /// <summary>The bytes read as a bundle (see AssetBundle), the same one on every call; null when they are not one.</summary>
        public AssetBundle assetBundle { get { WaitDone(); return m_bundle ?? (m_bundle = AssetBundle.Read(bytes, FileName())); } }

        /// <summary>A movie with the size and length its bytes tell (see MovieTexture); there is no video decoding.</summary>
        public MovieTexture movie { get { WaitDone(); return MovieTexture.Read(bytes, FileName()); } }

        // ---- loading ----

        private void Complete(byte[] data, string error)
        {
            m_bytes = data;
            m_error = error;
            m_done = true;
        }

        internal void WaitDone()
        {
            if (!m_done && m_task != null) m_task.Wait(TimeSpan.FromSeconds(60));
        }

        private string FileName()
        {
            string path = m_url ?? "";
            int q = path.IndexOfAny(new[] { '?', '#' });
            if (q >= 0 && !path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) path = path.Substring(0, q);
            path = path.Replace('\\', '/').TrimEnd('/');
            return Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf('/') + 1));
        }

        /// <summary>file:///abs and file:////abs give /abs; file:///C:/x gives C:/x; file://localhost/abs gives /abs.</summary>
        internal static string FileUrlToPath(string url)
        {
            string p = url.Substring(5);                       // after "file:"
            if (p.StartsWith("//localhost/", StringComparison.OrdinalIgnoreCase)) p = p.Substring(11);
            if (Regex.IsMatch(p, @"^/*[A-Za-z]:[/\\]")) return p.TrimStart('/');
            if (p.StartsWith("//")) return "/" + p.TrimStart('/');
            return p;
        }

        private void LoadFile(string path)
        {
            if (!File.Exists(path))
            {
                string unescaped = Uri.UnescapeDataString(path);
                if (File.Exists(unescaped)) path = unescaped;
            }
            try { Complete(File.ReadAllBytes(path), null); }
            catch (Exception) { Complete(null, "Couldn't open file " + path); }
        }

        private async Task LoadHttp()
        {
            try
            {
                using (HttpResponseMessage resp = await Client.SendAsync(RequestMessage()).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    h["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    m_headers = h;
                    Complete(body, resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                var se = e.InnerException as SocketException;
                Complete(null, se?.SocketErrorCode == SocketError.HostNotFound ? "Could not resolve host: " + new Uri(m_url).Host
                    : se != null ? "Cannot connect to destination host"
                    : e.Message);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WWW m_www;
        public string text => m_www == null ? "" : m_www.text;
    }

    /// <summary>A GET with the request headers set before Send, made by a WWW; reading error or isError waits for the answer.</summary>
    public class UnityWebRequest
    {
        private readonly string m_url;
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private WWW m_www;

        private UnityWebRequest(string url) { m_url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        /// <summary>Starts the request; yielding the result resumes the coroutine on the next frame.</summary>
        public AsyncOperation Send()
        {
            if (m_www == null) downloadHandler.m_www = m_www = new WWW(m_url, null, m_headers);
            return new AsyncOperation();
        }

        public bool isError => error != null;

        public string error
        {
            get
            {
                if (m_www == null) return null;
                m_www.WaitDone();
                return m_www.error;
            }
        }
    }
}
