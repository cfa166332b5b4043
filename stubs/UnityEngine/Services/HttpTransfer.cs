// Stand-in for the game engine: the HTTP transfer under WWW and UnityWebRequest. A request runs on
// a background thread with HttpWebRequest (HTTPS certificates are checked by whatever
// ServicePointManager.ServerCertificateValidationCallback the game set, else by the system);
// file:// addresses are read from disk. The main thread polls the fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpTransfer
    {
        private readonly object sync = new object();
        private volatile bool done;
        private volatile bool aborted;
        private HttpWebRequest request;
        private long received;
        private long expected = -1;

        public string Url { get; private set; }
        public string Method { get; private set; }
        public byte[] Body { get; private set; }
        public long ResponseCode { get; private set; }
        public string StatusText { get; private set; }
        public string NetworkError { get; private set; }
        public byte[] Data { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public readonly Dictionary<string, string> RequestHeaders = new Dictionary<string, string>();

        public HttpTransfer(string url, string method, byte[] body)
        {
            Url = url;
            Method = method;
            Body = body;
        }

        public bool IsDone { get { return done; } }

        public float Progress
        {
            get
            {
                if (done) return 1f;
                long e = Interlocked.Read(ref expected), r = Interlocked.Read(ref received);
                return e > 0 ? Mathf.Clamp01((float)r / e) : 0f;
            }
        }

        public void Start()
        {
            var thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "HTTP " + Url;
            thread.Start();
        }

        public void Abort()
        {
            aborted = true;
            HttpWebRequest r;
            lock (sync) r = request;
            if (r != null)
            {
                try { r.Abort(); } catch (Exception) { }
            }
        }

        private void Run()
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(Url, UriKind.Absolute, out uri)) throw new ArgumentException("Cannot resolve destination host");
                if (uri.IsFile) ReadFile(uri);
                else Fetch(uri);
            }
            catch (Exception e)
            {
                NetworkError = aborted ? "Request aborted" : e.Message;
            }
            finally
            {
                if (ResponseHeaders == null) ResponseHeaders = new Dictionary<string, string>();
                if (Data == null) Data = new byte[0];
                done = true;
            }
        }

        private void ReadFile(Uri uri)
        {
            string path = uri.LocalPath;
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot open file " + path);
            Data = File.ReadAllBytes(path);
            Interlocked.Exchange(ref received, Data.Length);
            ResponseCode = 0;
        }

        private void Fetch(Uri uri)
        {
            var r = (HttpWebRequest)WebRequest.Create(uri);
            r.Method = Method;
            r.AllowAutoRedirect = true;
            foreach (var h in RequestHeaders) SetHeader(r, h.Key, h.Value);
            lock (sync) request = r;
            if (aborted) throw new WebException("Request aborted");

            if (Body != null && Method != "GET" && Method != "HEAD")
            {
                r.ContentLength = Body.Length;
                using (Stream s = r.GetRequestStream()) s.Write(Body, 0, Body.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)r.GetResponse();
            }
            catch (WebException e)
            {
                // A status of 4xx/5xx still carries a response with a body.
                response = e.Response as HttpWebResponse;
                if (response == null) throw;
            }

            using (response)
            {
                ResponseCode = (long)response.StatusCode;
                StatusText = response.StatusDescription;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string key in response.Headers.AllKeys) headers[key] = response.Headers[key];
                ResponseHeaders = headers;
                Interlocked.Exchange(ref expected, response.ContentLength);
                using (Stream s = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    var chunk = new byte[16384];
                    int n;
                    while (s != null && (n = s.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        if (aborted) throw new WebException("Request aborted");
                        buffer.Write(chunk, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                    Data = buffer.ToArray();
                }
            }
        }

        // Headers that HttpWebRequest keeps as properties cannot go through Headers.
        private static void SetHeader(HttpWebRequest r, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type": r.ContentType = value; break;
                case "accept": r.Accept = value; break;
                case "user-agent": r.UserAgent = value; break;
                case "referer": r.Referer = value; break;
                case "connection":
                    if (string.Equals(value, "close", StringComparison.OrdinalIgnoreCase)) r.KeepAlive = false;
                    else if (!string.Equals(value, "keep-alive", StringComparison.OrdinalIgnoreCase)) r.Connection = value;
                    break;
                default: r.Headers[name] = value; break;
            }
        }
    }
}
