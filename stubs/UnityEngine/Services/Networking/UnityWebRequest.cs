// Stand-in for the game engine: UnityEngine.Networking, web requests over real HTTP on a
// background thread. SendWebRequest gives an operation a coroutine can yield.
using System;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal readonly HttpTransfer transfer;
        private bool sent;

        public UnityWebRequest(string url, string method)
        {
            transfer = new HttpTransfer(url, method, null);
        }

        public DownloadHandler downloadHandler { get; set; }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            transfer.RequestHeaders[name] = value ?? string.Empty;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            sent = true;
            transfer.Start();
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone { get { return sent && transfer.IsDone; } }

        internal float downloadProgress { get { return sent ? transfer.Progress : -1f; } }

        // The HTTP status; 0 before a response arrives or when none came.
        public long responseCode { get { return isDone ? transfer.ResponseCode : 0; } }

        // Null on success; a network failure, or the HTTP status line of a 4xx/5xx answer.
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (transfer.NetworkError != null) return transfer.NetworkError;
                if (transfer.ResponseCode >= 400) return "HTTP/1.1 " + transfer.ResponseCode + " " + transfer.StatusText;
                return null;
            }
        }

        // Stops a transfer still running; a finished one holds nothing else to release.
        public void Dispose()
        {
            if (sent && !transfer.IsDone) transfer.Abort();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest webRequest;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        // Polled on the main thread by coroutines; the completed event fires from here.
        public override bool isDone
        {
            get
            {
                if (!m_Done && webRequest.isDone) SetDone();
                return m_Done;
            }
        }

        public override float progress { get { return isDone ? 1f : Mathf.Clamp01(webRequest.downloadProgress); } }
    }

    public class DownloadHandler
    {
        internal UnityWebRequest owner;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D made;

        // The downloaded image as a texture (made once, on first use).
        public Texture2D texture
        {
            get
            {
                if (made == null && owner != null && owner.isDone)
                {
                    made = new Texture2D(2, 2);
                    made.LoadImage(owner.transfer.Data);
                }
                return made;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www == null) throw new ArgumentNullException("www");
            var handler = www.downloadHandler as DownloadHandlerTexture;
            if (handler == null) throw new InvalidOperationException("The request's download handler is not a DownloadHandlerTexture");
            return handler.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            var request = new UnityWebRequest(uri, "GET");
            request.downloadHandler = new DownloadHandlerTexture { owner = request };
            return request;
        }
    }
}
