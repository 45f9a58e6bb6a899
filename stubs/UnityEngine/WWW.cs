// Stand-in for the Unity engine (not the real engine): WWW loads file:// URLs and plain paths at once, http(s) on a background thread;
// either is done at the earliest in the next frame. UnityEngine.Networking.UnityWebRequest GET with request headers runs on a WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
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

        public WWW(string url) : this(url, null, null) { }

        /// <summary>POST of postData (GET when it is null) with extra request headers; only http(s) URLs send them.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            m_postData = postData;
            m_requestHeaders = headers;
            if (string.IsNullOrEmpty(url)) { Complete(null, "Empty URL"); return; }
            if (Regex.IsMatch(url, "^https?://", RegexOptions.IgnoreCase)) { m_task = Task.Run(() => LoadHttp()); return; }
            if (Regex.IsMatch(url, "^file:", RegexOptions.IgnoreCase)) { LoadFile(FileUrlToPath(url)); return; }
            if (Regex.IsMatch(url, "^[a-zA-Z][a-zA-Z0-9+.-]+://")) { Complete(null, "Unsupported URL"); return; }
            LoadFile(url);
        }

        private readonly byte[] m_postData;
        private readonly Dictionary<string, string> m_requestHeaders;

        private void SendRequestData(HttpWebRequest req)
        {
            if (m_requestHeaders != null)
                foreach (var kv in m_requestHeaders)
                {
                    if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = kv.Value;
                    else if (string.Equals(kv.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = kv.Value;
                    else if (string.Equals(kv.Key, "Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = kv.Value;
                    else if (!string.Equals(kv.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) req.Headers[kv.Key] = kv.Value;
                }
            if (m_postData == null) return;
            req.Method = "POST";
            if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = m_postData.Length;
            using (Stream s = req.GetRequestStream()) s.Write(m_postData, 0, m_postData.Length);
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

        /// <summary>The bytes decoded as an image (named after the file), or null when they are not one.</summary>
        public Texture2D texture
        {
            get
            {
                WaitDone();
                if (m_texture != null || m_bytes == null) return m_texture;
                var t = new Texture2D(2, 2) { name = FileName() };
                return m_texture = t.LoadImage(m_bytes) ? t : null;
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

        /// <summary>The engine's bundle format cannot be read here: always null.</summary>
        public AssetBundle assetBundle { get { WaitDone(); return null; } }

        /// <summary>A movie that carries only its name (there is no video decoding).</summary>
        public MovieTexture movie { get { WaitDone(); return new MovieTexture { name = FileName() }; } }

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

        private void LoadHttp()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(m_url);
                req.Timeout = 60000;
                req.ReadWriteTimeout = 60000;
                SendRequestData(req);
                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    byte[] body = ReadAll(resp);
                    TakeHeaders(resp);
                    Complete(body, null);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse resp)
            {
                byte[] body = null;
                try { body = ReadAll(resp); TakeHeaders(resp); } catch (Exception) { }
                Complete(body, (int)resp.StatusCode + " " + resp.StatusDescription);
                resp.Dispose();
            }
            catch (Exception e)
            {
                Complete(null, e is WebException we && we.Status == WebExceptionStatus.NameResolutionFailure ? "Couldn't resolve host name"
                    : e is WebException we2 && we2.Status == WebExceptionStatus.ConnectFailure ? "Cannot connect to destination host"
                    : e.Message);
            }
        }

        private static byte[] ReadAll(HttpWebResponse resp)
        {
            using (Stream s = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private void TakeHeaders(HttpWebResponse resp)
        {
            var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            h["STATUS"] = "HTTP/" + resp.ProtocolVersion + " " + (int)resp.StatusCode + " " + resp.StatusDescription;
            foreach (string k in resp.Headers.AllKeys) h[k.ToUpperInvariant()] = resp.Headers[k];
            m_headers = h;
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
