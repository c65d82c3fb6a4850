// Unity engine stand-in: UnityWebRequest and its handlers, doing real HTTP through one HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // A request runs on the thread pool; the frame loop waits for it (Engine.AddPending), and its outcome is published
    // on the main thread from the frame after it was sent, so what the game sees does not depend on network speed.
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> running = new List<UnityWebRequest>();
        static UnityWebRequest()
        {
            Engine.OnUpdate += () => { foreach (var r in running.ToArray()) r.Poll(); };
            Engine.OnReset += () => { foreach (var r in running.ToArray()) r.Abort(); running.Clear(); };
        }

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Task task;
        CancellationTokenSource cancel;
        UnityWebRequestAsyncOperation op;
        int sentFrame;
        bool done, netError;
        long code;
        string err, reason;
        byte[] received;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = WithBody(uri, kHttpVerbPOST, formData.data, null);
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            // The boundary is a fixed prefix plus a counter in hex, so the same sequence repeats
            // every run; Unity generates a random boundary for each request.
            string boundary = "UnityWebRequestBoundary" + Interlocked.Increment(ref boundaries).ToString("x8");
            return WithBody(uri, kHttpVerbPOST, MultipartFormSections.Serialize(multipartFormSections, boundary), "multipart/form-data; boundary=" + boundary);
        }
        static int boundaries;
        static UnityWebRequest WithBody(string uri, string verb, byte[] body, string contentType)
            => new UnityWebRequest(uri, verb, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public bool isDone { get { Poll(); return done; } }
        public bool isNetworkError => isDone && netError;
        public bool isHttpError => isDone && !netError && code >= 400;
        public long responseCode => isDone ? code : 0;
        public string error => isDone ? err : null;
        /// <summary>
        /// Only 0 until done and 1 after in this stub; Unity reports values in between while the
        /// body arrives.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        internal string reasonPhrase => reason;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one.");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            sentFrame = Time.frameCount;
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            running.Add(this);
            if (downloadHandler is DownloadHandlerAssetBundle ab && ab.TryCache()) task = Task.CompletedTask;
            else task = Task.Run(Run);
            Engine.AddPending(task);
            return op;
        }
        [Obsolete("Use SendWebRequest.")] public AsyncOperation Send() => SendWebRequest();

        async Task Run()
        {
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in requestHeaders)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    { msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                using var resp = await Client.SendAsync(msg, cancel.Token);
                received = await resp.Content.ReadAsByteArrayAsync(cancel.Token);
                code = (long)resp.StatusCode;
                reason = resp.ReasonPhrase;
                if (code >= 400) err = $"HTTP/1.1 {code} {reason}";
                downloadHandler?.Received(received, code < 400);
            }
            catch (OperationCanceledException) { netError = true; err = aborted ? "Request aborted" : "Request timeout"; }
            catch (Exception e) { netError = true; err = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message; }
        }
        volatile bool aborted;

        // Publishes the outcome once the request has finished and a frame has passed since it was sent.
        void Poll()
        {
            if (done || task == null || !task.IsCompleted || Time.frameCount <= sentFrame) return;
            done = true;
            running.Remove(this);
            if (downloadHandler != null) downloadHandler.done = true;
            op.Finish();
        }

        public void Abort()
        {
            if (task == null || task.IsCompleted) return;
            aborted = true;
            cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
            running.Remove(this);
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] bytes;
        internal bool done;
        public bool isDone => done;
        public byte[] data => done ? bytes : null;
        public string text => done && bytes != null ? Encoding.UTF8.GetString(bytes) : null;
        // Runs on the request's thread with the answer's body (ok: not an HTTP error).
        internal virtual void Received(byte[] body, bool ok) => bytes = body;
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    // The texture is made on first read, on the main thread, from the image's size.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        public Texture2D texture
        {
            get
            {
                if (tex == null && isDone && data != null) { tex = new Texture2D(2, 2); tex.LoadImage(data); }
                return tex;
            }
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}
