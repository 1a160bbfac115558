// Stand-in for UnityEngine.Networking.UnityWebRequest: an HTTP request run on HttpClient in a background task, through the http_proxy read at each request.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal const string kHttpVerbGET = "GET";

        private static readonly ConcurrentDictionary<string, HttpClient> clients = new ConcurrentDictionary<string, HttpClient>();

        private readonly object gate = new object();
        private CancellationTokenSource abortSource;
        private UnityWebRequestAsyncOperation operation;
        private volatile bool done;
        private volatile bool started;
        private bool aborted;
        private bool disposed;
        private long contentLength = -1;
        private long received;
        private string errorText;
        private bool networkError;
        private bool httpError;
        private long statusCode;

        internal UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        internal UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        internal UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandler());
        }

        public string url { get; set; }

        internal string method { get; set; }

        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone
        {
            get { return done; }
        }

        public bool isNetworkError
        {
            get { lock (gate) { return networkError; } }
        }

        public bool isHttpError
        {
            get { lock (gate) { return httpError; } }
        }

        public string error
        {
            get { lock (gate) { return errorText; } }
        }

        public float downloadProgress
        {
            get
            {
                if (!started)
                {
                    return -1f;
                }
                if (done)
                {
                    return 1f;
                }
                long total = Interlocked.Read(ref contentLength);
                if (total <= 0)
                {
                    return 0f;
                }
                return Mathf.Clamp01((float)Interlocked.Read(ref received) / total);
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("UnityWebRequest");
            }
            if (started)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            }
            started = true;
            operation = new UnityWebRequestAsyncOperation(this);
            if (downloadHandler != null && downloadHandler.ReceiveFromCache())
            {
                done = true;
                return operation;
            }
            abortSource = new CancellationTokenSource();
            string requestUrl = url;
            string requestMethod = method;
            int requestTimeout = timeout;
            DownloadHandler handler = downloadHandler;
            CancellationToken abortToken = abortSource.Token;
            HttpClient client = clients.GetOrAdd(Environment.GetEnvironmentVariable("http_proxy") ?? string.Empty, proxy => new HttpClient(proxy.Length > 0 ? new HttpClientHandler { Proxy = new WebProxy(proxy) } : new HttpClientHandler()) { Timeout = Timeout.InfiniteTimeSpan });
            Task.Run(() => Run(client, requestUrl, requestMethod, requestTimeout, handler, abortToken));
            return operation;
        }

        private async Task Run(HttpClient client, string requestUrl, string requestMethod, int requestTimeout, DownloadHandler handler, CancellationToken abortToken)
        {
            using (var timeoutSource = new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(abortToken, timeoutSource.Token))
            {
                if (requestTimeout > 0)
                {
                    timeoutSource.CancelAfter(TimeSpan.FromSeconds(requestTimeout));
                }
                try
                {
                    using (var request = new HttpRequestMessage(new HttpMethod(requestMethod), requestUrl))
                    using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, linked.Token).ConfigureAwait(false))
                    {
                        Interlocked.Exchange(ref contentLength, response.Content.Headers.ContentLength ?? -1);
                        var body = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync(linked.Token).ConfigureAwait(false))
                        {
                            var buffer = new byte[16384];
                            int read;
                            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, linked.Token).ConfigureAwait(false)) > 0)
                            {
                                body.Write(buffer, 0, read);
                                Interlocked.Add(ref received, read);
                            }
                        }
                        int code = (int)response.StatusCode;
                        lock (gate)
                        {
                            statusCode = code;
                            if (code >= 400)
                            {
                                httpError = true;
                                string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
                                errorText = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + reason;
                            }
                        }
                        if (handler != null)
                        {
                            handler.Receive(body.ToArray(), code < 400 ? requestUrl : null);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    lock (gate)
                    {
                        networkError = true;
                        errorText = aborted ? "Request aborted" : "Request timeout";
                    }
                }
                catch (Exception e)
                {
                    lock (gate)
                    {
                        networkError = true;
                        errorText = aborted ? "Request aborted" : e.Message;
                    }
                }
                finally
                {
                    done = true;
                }
            }
        }

        public void Abort()
        {
            lock (gate)
            {
                if (!started || done)
                {
                    return;
                }
                aborted = true;
            }
            abortSource.Cancel();
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            Abort();
        }
    }
}
