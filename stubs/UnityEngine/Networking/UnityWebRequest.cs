// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (UnityWebRequestModule): real HTTP in the background through one shared HttpClient; the WEB_SERVER setting replaces every URL's scheme, host and port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        internal long sent, toSend, received, toReceive;

        readonly string url;
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public float uploadProgress => done ? 1f : toSend > 0 ? (float)sent / toSend : 0f;
        public float downloadProgress => done ? 1f : toReceive > 0 ? (float)received / toReceive : 0f;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Put(string uri, string bodyData) =>
            new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData)));

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            string boundary = Multipart.NewBoundary();
            return new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Multipart.Encode(multipartFormSections, boundary)) { contentType = "multipart/form-data; boundary=" + boundary });
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        /// <summary>
        /// Unity throws for a null or empty header name; this stub has no such check. Names are
        /// matched case-insensitively, so a later call with different casing replaces the earlier
        /// value.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            // Unity throws when the same request is sent a second time. This stub has no such
            // check, so a second call starts another background Run on the same fields.
            Task.Run(Run);
            return operation;
        }

        public void Dispose()
        {
            if (!done)
                cancel.Cancel();
        }

        /// <summary>The URL as written, or with WEB_SERVER's scheme, host and port when that is set.</summary>
        static Uri Target(string url)
        {
            var uri = new Uri(url);
            string server = Environment.GetEnvironmentVariable("WEB_SERVER");
            if (string.IsNullOrEmpty(server))
                return uri;
            var to = new Uri(server);
            // Only the scheme, host and port are taken from WEB_SERVER; the path and query of the
            // original URL stay. Unity itself rewrites no URL.
            return new UriBuilder(uri) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
        }

        async Task Run()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), Target(url));
                byte[] body = uploadHandler?.data;
                if (body != null)
                {
                    toSend = body.Length;
                    message.Content = new Body(this, body);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var header in headers)
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                long responseCode = (long)response.StatusCode;
                toReceive = response.Content.Headers.ContentLength ?? 0;
                var data = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    var chunk = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(chunk, cancel.Token)) > 0)
                    {
                        data.Write(chunk, 0, n);
                        received += n;
                    }
                }
                downloadHandler?.Receive(data.ToArray());
                string failed = null;
                if (responseCode >= 400)
                {
                    result = Result.ProtocolError;
                    error = $"HTTP/{response.Version.Major}.{response.Version.Minor} {responseCode} {response.ReasonPhrase}";
                }
                else if ((failed = downloadHandler?.Check()) != null)
                {
                    result = Result.DataProcessingError;
                    error = failed;
                }
                else
                    result = Result.Success;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = cancel.IsCancellationRequested ? "Request aborted"
                    : e is UriFormatException ? "Malformed URL"
                    : e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            done = true;
        }

        /// <summary>The request body, sent in chunks so uploadProgress moves.</summary>
        class Body : HttpContent
        {
            readonly UnityWebRequest request;
            readonly byte[] data;
            public Body(UnityWebRequest request, byte[] data) { this.request = request; this.data = data; }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (int i = 0; i < data.Length; i += 16384)
                {
                    int n = Math.Min(16384, data.Length - i);
                    await stream.WriteAsync(data, i, n);
                    request.sent = i + n;
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = data.Length;
                return true;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest webRequest;
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
            Engine.FrameEnded += RaiseWhenDone;
        }

        /// <summary>completed is raised on the frame loop, at the end of the frame the request finishes in.</summary>
        void RaiseWhenDone()
        {
            if (!webRequest.isDone)
                return;
            Engine.FrameEnded -= RaiseWhenDone;
            Complete();
        }
    }
}
