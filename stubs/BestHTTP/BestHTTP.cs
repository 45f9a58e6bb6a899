// Stand-in for the BestHTTP Unity asset (HTTP client), with the members the player calls: real HTTP GET, sent
// asynchronously through the engine stand-in's shared HttpClient (a waiting request holds no thread); finished
// requests call back on the main thread from a hidden component that runs every frame (as the asset's update
// delegator does). Requests go through the system proxy (on Mono the http_proxy / no_proxy environment variables).
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPRequestStates
    {
        Initial,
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
        private static readonly ConcurrentQueue<HTTPRequest> s_finished = new ConcurrentQueue<HTTPRequest>();
        private static GameObject s_updater;
        private readonly OnRequestFinishedDelegate _callback;
        private HTTPResponse _response;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            CurrentUri = uri;
            _callback = callback;
        }

        /// <summary>The address finally answered (differs from the request's after a redirect).</summary>
        public Uri CurrentUri { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest Send()
        {
            if (s_updater == null)
            {
                s_updater = new GameObject("HTTP Update Delegator");
                UnityEngine.Object.DontDestroyOnLoad(s_updater);
                s_updater.AddComponent<HTTPUpdateDelegator>();
            }
            State = HTTPRequestStates.Processing;
            Task.Run(() => Run());
            return this;
        }

        private async Task Run()
        {
            try
            {
                using (HttpResponseMessage resp = await WWW.Client.GetAsync(CurrentUri).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    CurrentUri = resp.RequestMessage.RequestUri ?? CurrentUri;
                    _response = new HTTPResponse(this, (int)resp.StatusCode, resp.ReasonPhrase, body);
                }
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                Exception = e;
                State = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            s_finished.Enqueue(this);
        }

        /// <summary>Hidden component: calls back every finished request, once a frame.</summary>
        private sealed class HTTPUpdateDelegator : MonoBehaviour
        {
            private void Update()
            {
                HTTPRequest req;
                while (s_finished.TryDequeue(out req))
                {
                    try { req._callback?.Invoke(req, req._response); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data)
        {
            baseRequest = request;
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public HTTPRequest baseRequest { get; private set; }
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public byte[] Data { get; private set; }
        public string DataAsText => Encoding.UTF8.GetString(Data);
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        /// <summary>Chosen from the server's challenge.</summary>
        Unknown
    }
}
