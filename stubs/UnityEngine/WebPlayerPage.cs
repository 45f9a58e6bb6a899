// Stand-in for the Unity engine (not the real engine): UnityEngine.Networking.UnityWebRequest GET
// with request headers, run on a background thread; reading a result waits for it. And the web page that
// hosted the web player (WebPlayerPage, fed by "page" lines of --input): it calls the player's page API.
using System;
using System.Reflection;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data;
        public byte[] data => m_data;
        public string text => m_data == null ? "" : TextAsset.DecodeUtf8(m_data);
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private Task m_task;
        private string m_error;
        private long m_code;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        /// <summary>Starts the request; yielding the result resumes the coroutine on the next frame.</summary>
        public AsyncOperation Send()
        {
            if (m_task == null) m_task = Task.Run(() => Run());
            return new AsyncOperation();
        }

        public AsyncOperation SendWebRequest() => Send();

        public bool isDone { get { return m_task != null && m_task.IsCompleted; } }
        public bool isError { get { Wait(); return m_error != null; } }
        public bool isNetworkError => isError && m_code == 0;
        public bool isHttpError { get { Wait(); return m_code >= 400; } }
        public string error { get { Wait(); return m_error; } }
        public long responseCode { get { Wait(); return m_code; } }

        private void Wait()
        {
            if (m_task != null) m_task.Wait(TimeSpan.FromSeconds(60));
        }

        private void Run()
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                req.Timeout = 60000;
                foreach (var kv in m_headers)
                {
                    if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = kv.Value;
                    else if (string.Equals(kv.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = kv.Value;
                    else if (string.Equals(kv.Key, "Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = kv.Value;
                    else req.Headers[kv.Key] = kv.Value;
                }
                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    m_code = (long)resp.StatusCode;
                    downloadHandler.m_data = ReadAll(resp);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse resp)
            {
                m_code = (long)resp.StatusCode;
                try { downloadHandler.m_data = ReadAll(resp); } catch (Exception) { }
                m_error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
                resp.Dispose();
            }
            catch (Exception e)
            {
                m_error = e is WebException we && we.Status == WebExceptionStatus.NameResolutionFailure ? "Cannot resolve destination host" : e.Message;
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

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// The page's script: calls a public method of a component on a named object by name (with one string
    /// argument or none), as the page did through the web player, and prints what the method returned.
    /// </summary>
    public static class WebPlayerPage
    {
        public static void Call(string line)
        {
            string[] p = line.Split(new[] { ' ' }, 3);
            object[] args = p.Length > 2 ? new object[] { p[2] } : new object[0];
            GameObject go = GameObject.Find(p[0]);
            foreach (Component c in go != null ? go.GetComponents<Component>() : new Component[0])
            {
                MethodInfo m = c.GetType().GetMethod(p[1], BindingFlags.Public | BindingFlags.Instance, null, Array.ConvertAll(args, a => typeof(string)), null);
                if (m == null) continue;
                object result;
                // As a script's exception in the engine: logged, and the frame goes on.
                try { result = m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
                Debug.Log("[page] " + p[0] + "." + p[1] + (m.ReturnType == typeof(void) ? "" : " returned: " + result));
                return;
            }
            Debug.LogError("[page] " + p[0] + "." + p[1] + " has no receiver");
        }
    }
}
