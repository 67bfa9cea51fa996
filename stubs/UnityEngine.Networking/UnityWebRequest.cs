// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers): HTTP through HttpClient, completed on the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _responseHeaders;
        UnityWebRequestAsyncOperation _operation;
        CancellationTokenSource _cancel;
        long _downloaded, _contentLength = -1;
        volatile bool _aborted;
        bool _disposed;
        internal string statusText;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        /// <summary>Seconds before the request gives up; 0 waits as long as it takes.</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref _downloaded);
        public float downloadProgress
        {
            get
            {
                if (isDone) return 1f;
                var length = Interlocked.Read(ref _contentLength);
                return length > 0 ? Math.Min(1f, (float)Interlocked.Read(ref _downloaded) / length) : 0f;
            }
        }

        /// <summary>
        /// Any header name or value is stored, even after sending; Unity's SetRequestHeader throws
        /// ArgumentException for a null or empty name and InvalidOperationException once the
        /// request has been sent.
        /// </summary>
        public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => _responseHeaders;

        /// <summary>Legacy name of SendWebRequest.</summary>
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            _operation = new UnityWebRequestAsyncOperation { webRequest = this };
            _cancel = new CancellationTokenSource();
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            var generation = EngineHost.BeginBackground();
            var token = _cancel.Token;
            lock (Running) Running.Add(this);
            _task = Task.Run(() => Run(token, generation));
            return _operation;
        }

        // Requests in flight; a Reset of the loop aborts them and waits for them to stop.
        static readonly HashSet<UnityWebRequest> Running = new HashSet<UnityWebRequest>();
        Task _task;
        static UnityWebRequest() => EngineHost.ResetHooks += () =>
        {
            UnityWebRequest[] running;
            lock (Running) running = Running.ToArray();
            foreach (var request in running) request.Abort();
            Task.WaitAll(running.Select(r => r._task).Where(t => t != null).ToArray(), TimeSpan.FromSeconds(5));
        };

        async Task Run(CancellationToken token, int generation)
        {
            long code = 0;
            string reason = null, failure = null;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var received = false;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    using (var file = File.OpenRead(uri.LocalPath))
                    {
                        Interlocked.Exchange(ref _contentLength, file.Length);
                        await Receive(file, token);
                    }
                    code = 200;
                    reason = "OK";
                }
                else
                {
                    using (var message = BuildMessage(uri))
                    using (var response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                    {
                        code = (long)response.StatusCode;
                        reason = response.ReasonPhrase ?? response.StatusCode.ToString();
                        foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                        Interlocked.Exchange(ref _contentLength, response.Content.Headers.ContentLength ?? -1);
                        using (var body = await response.Content.ReadAsStreamAsync(token)) await Receive(body, token);
                    }
                }
                received = true;
            }
            catch (OperationCanceledException) { failure = _aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e) when (e.InnerException is SocketException) { failure = "Cannot connect to destination host"; }
            catch (Exception e) { failure = e.Message; }
            try { downloadHandler?.EndContent(received && !_aborted); }
            catch (Exception e) { failure = failure ?? e.Message; }
            lock (Running) Running.Remove(this);
            EngineHost.EndBackground(() => Finish(code, reason, failure, headers), generation);
        }

        HttpRequestMessage BuildMessage(Uri uri)
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), uri);
            var body = uploadHandler?.data;
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                // When contentType is null, this stub sends the body with no Content-Type; Unity
                // sends application/octet-stream for a raw upload that sets none.
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in _requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value) || message.Content == null) continue;
                message.Content.Headers.Remove(h.Key);
                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        async Task Receive(Stream body, CancellationToken token)
        {
            var buffer = new byte[64 * 1024];
            int count;
            while ((count = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
            {
                if (_aborted) throw new OperationCanceledException();
                downloadHandler?.ReceiveData(buffer, count);
                Interlocked.Add(ref _downloaded, count);
                if (!isDone) _operation.progress = downloadProgress;
            }
        }

        void Finish(long code, string reason, string failure, Dictionary<string, string> headers)
        {
            if (isDone) return;
            responseCode = code;
            statusText = reason;
            _responseHeaders = headers;
            // Exceptions from the download handler (writing or closing its content) also end here
            // as ConnectionError; Unity reports such failures as DataProcessingError.
            if (failure != null) { result = Result.ConnectionError; error = failure; }
            else if (code >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {code} {reason}"; }
            else result = Result.Success;
            Complete();
        }

        void Complete()
        {
            isDone = true;
            if (downloadHandler != null) downloadHandler.isDone = true;
            _operation.Complete();
        }

        /// <summary>Stops the transfer at once: no more bytes reach the handler, and the request ends with "Request aborted".</summary>
        public void Abort()
        {
            if (_operation == null || isDone) return;
            _aborted = true;
            _cancel.Cancel();
            downloadHandler?.AbortContent();
            result = Result.ConnectionError;
            error = "Request aborted";
            Complete();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    /// <summary>Keeps the body in memory (the base of the buffer and texture handlers).</summary>
    public abstract partial class DownloadHandler : IDisposable
    {
        internal readonly object gate = new object();
        MemoryStream _buffer = new MemoryStream();
        internal bool closed;

        public bool isDone { get; internal set; }
        public byte[] data => GetData();
        public string text
        {
            get
            {
                // This stub always decodes the body as UTF-8; Unity takes the encoding from the
                // charset in the response's Content-Type and uses UTF-8 only when none is given.
                var bytes = GetData();
                return bytes == null ? null : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
            }
        }

        internal virtual byte[] GetData() { lock (gate) return _buffer?.ToArray(); }
        internal virtual void ReceiveData(byte[] buffer, int count) { lock (gate) if (!closed) _buffer?.Write(buffer, 0, count); }
        internal virtual void EndContent(bool complete) { }
        internal virtual void AbortContent() { lock (gate) closed = true; }
        public virtual void Dispose() { lock (gate) { closed = true; _buffer = null; } }
    }

    public partial class DownloadHandlerBuffer : DownloadHandler { }

    public partial class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool _readable;
        Texture2D _texture;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { _readable = readable; }

        /// <summary>The body decoded through Texture2D.LoadImage (a blank texture when it is not an image).</summary>
        public Texture2D texture
        {
            get
            {
                if (_texture != null) return _texture;
                var bytes = GetData();
                if (bytes == null) return null;
                _texture = new Texture2D(2, 2);
                _texture.LoadImage(bytes, !_readable);
                return _texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    /// <summary>Writes the body into a file as it arrives.</summary>
    public partial class DownloadHandlerFile : DownloadHandler
    {
        readonly string _path;
        FileStream _stream;
        public bool removeFileOnAbort { get; set; }
        public DownloadHandlerFile(string path) { _path = path; }

        internal override byte[] GetData() => null;
        internal override void ReceiveData(byte[] buffer, int count)
        {
            lock (gate)
            {
                if (closed) return;
                _stream = _stream ?? new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                _stream.Write(buffer, 0, count);
            }
        }
        internal override void EndContent(bool complete)
        {
            lock (gate)
            {
                if (!closed && complete && _stream == null) File.WriteAllBytes(_path, new byte[0]);
                CloseFile();
            }
        }
        internal override void AbortContent()
        {
            lock (gate)
            {
                CloseFile();
                if (removeFileOnAbort && File.Exists(_path)) File.Delete(_path);
            }
        }
        public override void Dispose() { lock (gate) CloseFile(); }
        void CloseFile()
        {
            closed = true;
            _stream?.Dispose();
            _stream = null;
        }
    }

    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
    }

    public abstract partial class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
