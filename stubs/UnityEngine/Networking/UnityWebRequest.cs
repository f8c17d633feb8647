// Stand-in for the Unity engine's web requests (UnityWebRequest, download handlers, WWWForm):
// file:// paths and http on this machine (127.0.0.1, localhost) are fetched for real; any other
// host answers a network error, as an unreachable host does. Completion is seen on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes_ = new byte[0];
        public byte[] data { get { return bytes_; } }
        public string text { get { return Encoding.UTF8.GetString(bytes_); } }
        public bool isDone { get; internal set; }
        internal virtual void Received(byte[] bytes) { bytes_ = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable argument is ignored in this stub, whereas in Unity passing false leaves the
        /// texture's pixels unreadable from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            texture = new Texture2D(2, 2);
            if (!texture.LoadImage(bytes)) throw new InvalidDataException("The data is not an image.");
        }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string url_;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { url_ = url; }
        /// A blank placeholder clip named after the file: no audio is decoded.
        public AudioClip audioClip { get { return new AudioClip { name = Path.GetFileNameWithoutExtension(url_) }; } }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient client_ = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Dictionary<string, string> headers_ = new Dictionary<string, string>();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>
        /// The timeout property is stored but never read in this stub, where every request is bound
        /// by the client's fixed 30-second limit; Unity instead aborts a request after timeout
        /// seconds, with zero meaning no limit.
        /// </summary>
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        /// <summary>
        /// Progress is only ever 0 or 1 in this stub, while Unity reports the fraction received
        /// during the download.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get { return (ulong)(downloadHandler?.data.Length ?? 0); } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var upload = new UploadHandlerRaw(form.data) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

        public void SetRequestHeader(string name, string value) { headers_[name] = value; }
        /// <summary>
        /// This stub always returns null, unlike Unity, which returns the named header from the
        /// response.
        /// </summary>
        public string GetResponseHeader(string name) { return null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(() => Fetch()).ContinueWith(t => Engine.RunOnMainThread(() =>
            {
                Finish(t.IsFaulted ? t.Exception.GetBaseException() : null, t.IsFaulted ? null : t.Result);
                op.Complete();
            }));
            return op;
        }

        async Task<(int, byte[])> Fetch()
        {
            var uri = new Uri(url);
            if (uri.IsFile) return (200, await File.ReadAllBytesAsync(uri.LocalPath));
            if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
            var request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in headers_) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using (HttpResponseMessage response = await client_.SendAsync(request))
                return ((int)response.StatusCode, await response.Content.ReadAsByteArrayAsync());
        }

        void Finish(Exception failure, (int, byte[])? answer)
        {
            isDone = true;
            if (failure != null)
            {
                result = Result.ConnectionError;
                error = failure is FileNotFoundException || failure is DirectoryNotFoundException ? "Cannot connect to destination host" : failure.Message;
                return;
            }
            responseCode = answer.Value.Item1;
            if (responseCode >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + responseCode;
            }
            else result = Result.Success;
            try { downloadHandler?.Received(answer.Value.Item2); }
            catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
        }

        /// <summary>
        /// Abort does nothing in this stub, while in Unity it stops the request, which then
        /// completes with an error.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder body_ = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (body_.Length > 0) body_.Append('&');
            body_.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(body_.ToString()); } }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
    }
}
