// Stand-in for the BestHTTP plug-in (BestHTTP.HTTPRequest and friends), as APIRequest.cs uses it: a
// real HTTP request through HttpClient. Send() runs it on a worker thread; the finished callback (and
// one progress report with the whole body) is delivered on the engine's main loop, from the hidden
// PluginFrameRunner object's Update. Form fields (AddField) make an
// application/x-www-form-urlencoded body, whose content type replaces a Content-Type header added with
// AddHeader (the game adds "application/json" but sends the form field `request`). On failure State is
// ConnectionTimedOut (ConnectTimeout passed while connecting), TimedOut (Timeout passed) or Error, with
// Exception set.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Only Post exists here; BestHTTP's HTTPMethods also has Get, Put, Delete and others.
    /// </summary>
    public enum HTTPMethods { Post }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public class HTTPResponse
    {
        public bool IsSuccess { get; internal set; }
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get { return Data == null ? null : System.Text.Encoding.UTF8.GetString(Data); }
        }
    }

    public class HTTPRequest
    {
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        readonly HTTPMethods method;
        readonly bool isKeepAlive;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            method = methodType;
            this.isKeepAlive = isKeepAlive;
            this.callback = callback;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
        }

        public Uri Uri { get; private set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public TimeSpan ConnectTimeout { get; set; }
        public TimeSpan Timeout { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Exception = null;
            PluginFrameRunner.Register(Deliver);
            Interlocked.Increment(ref UnityEngine.Engine.NetworkRequests);
            Task.Run(Run);
            return this;
        }

        async Task Run()
        {
            HTTPRequestStates state;
            Exception error = null;
            HTTPResponse response = null;
            var handler = new SocketsHttpHandler { ConnectTimeout = ConnectTimeout, UseCookies = false };
            // The request always goes as POST whatever method was given.
            using (var client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan })
            using (var cts = new CancellationTokenSource(Timeout))
            using (var message = new HttpRequestMessage(HttpMethod.Post, Uri))
            {
                try
                {
                    if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
                    foreach (var h in headers)
                    {
                        if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    message.Headers.ConnectionClose = !isKeepAlive;
                    using (HttpResponseMessage answer = await client.SendAsync(message, cts.Token))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync(cts.Token);
                        int code = (int)answer.StatusCode;
                        response = new HTTPResponse { Data = data, IsSuccess = code >= 200 && code < 300 || code == 304 };
                    }
                    state = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    error = e;
                    if (cts.IsCancellationRequested) state = HTTPRequestStates.TimedOut;
                    else if (IsConnectTimeout(e)) state = HTTPRequestStates.ConnectionTimedOut;
                    else state = HTTPRequestStates.Error;
                }
            }
            finished.Enqueue(() => Finish(state, error, response));
            Interlocked.Decrement(ref UnityEngine.Engine.NetworkRequests);
        }

        static bool IsConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
            {
                if (e is TimeoutException || e is OperationCanceledException) return true;
            }
            return false;
        }

        void Finish(HTTPRequestStates state, Exception error, HTTPResponse response)
        {
            State = state;
            Exception = error;
            if (response != null && response.Data.Length > 0 && OnProgress != null)
                OnProgress(this, response.Data.Length, response.Data.Length);
            if (callback != null) callback(this, response);
        }

        // Main loop: hands finished requests to their callbacks.
        static void Deliver()
        {
            Action done;
            while (finished.TryDequeue(out done)) done();
        }
    }
}
