// Stand-in for the game engine: WWW, a GET of a URL over real HTTP (or a file:// read) on a
// background thread. A coroutine can yield it: it waits until the transfer is done.
using System;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpTransfer transfer;

        public WWW(string url)
        {
            this.url = url;
            transfer = new HttpTransfer(url, "GET", null);
            transfer.Start();
        }

        public string url { get; private set; }

        public bool isDone { get { return transfer.IsDone; } }

        public float progress { get { return transfer.Progress; } }

        public override bool keepWaiting { get { return !transfer.IsDone; } }

        // Null on success; a network failure, or the HTTP status such as "404 Not Found".
        public string error
        {
            get
            {
                if (!transfer.IsDone) return null;
                if (transfer.NetworkError != null) return transfer.NetworkError;
                if (transfer.ResponseCode >= 400) return transfer.ResponseCode + " " + transfer.StatusText;
                return null;
            }
        }

        public byte[] bytes { get { return transfer.IsDone ? transfer.Data : new byte[0]; } }

        // A new texture made from the downloaded image each time it is read.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (transfer.IsDone) t.LoadImage(transfer.Data);
                return t;
            }
        }

        public void Dispose() { if (!transfer.IsDone) transfer.Abort(); }

        // Escapes a string for a URL: letters, digits and -_. stay, a space becomes '+', other
        // bytes of its UTF-8 form become %XX.
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return string.Empty;
            var sb = new StringBuilder(s.Length * 2);
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
