using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
public class WebNet : IEnumerable
{
    public const int PUBLIC_MAX_TEXT_LENGTH = 1048576;
    public const int PUBLIC_MAX_FILE_LENGTH = 20971520;
    public const int PUBLIC_BUFFER_LENGTH = 1048576;
    public static int timeOut = 30000;
    public string url;
    public long contentByteLength;
    public long recivedBytes;
    public long recivedTotalBytes;
    public string error;
    public bool isDone;
    public byte[] bytes;
    public static X509Certificate2 cert;
    public WebNet(string pURL)
    {
        url = pURL;
    }
    /// <summary>
    /// Starts the download on pOwner at once; callers poll isDone.
    /// </summary>
    public WebNet(string pURL, UnityEngine.MonoBehaviour pOwner) : this(pURL)
    {
        pOwner.StartCoroutine(RunWebRequest(pURL));
    }
    public static void SetCert()
    {
        SetCert(new byte[] { });
    }
    /// <summary>
    /// Each call adds another validation callback, so calling this twice stacks duplicate handlers;
    /// an empty array leaves any earlier pinned certificate in place.
    /// </summary>
    public static void SetCert(byte[] pCertBytes)
    {
        if (pCertBytes.Length > 0)
        {
            cert = new X509Certificate2(pCertBytes);
        }

        ServicePointManager.ServerCertificateValidationCallback
            += (RemoteCertificateValidationCallback)
            ((sender, certificate, chain, sslPolicyErrors) =>
            {
                // Chains the platform check valid, falling back to an exact byte match against the
                // pinned certificate.
                if (sslPolicyErrors == SslPolicyErrors.None) return true;
                return cert != null && certificate != null
                    && certificate.GetRawCertData().SequenceEqual(cert.RawData);
            }
            );
    }
    public string text
    {
        get
        {
            if (bytes == null || bytes.Length == 0) return string.Empty;
            return Encoding.UTF8.GetString(bytes);
        }
    }
    byte[] reciveBuffer;
    private IEnumerator RunWebRequest(string pURL)
    {
        var BestHTTP_IEnumerator = GetEnumerator();
        while (BestHTTP_IEnumerator.MoveNext())
        {
            var next = BestHTTP_IEnumerator.Current as WebNet;
            yield return WaitSecond.EndOfFrame;
        }
        isDone = true;
    }
    public float progress
    {
        // Zero while no length is known; with a ContentLength of zero or -1 the division yields
        // NaN or a negative value.
        get { return (float)recivedTotalBytes / (float)contentByteLength; }
    }

    [System.Diagnostics.DebuggerHidden()]
    public System.Collections.IEnumerator GetEnumerator()
    {
        // Every enumeration starts a new request, and recivedTotalBytes keeps adding across runs
        // while recivedBytes restarts at zero.
        var request = WebRequest.Create(url) as HttpWebRequest;
        request.AllowWriteStreamBuffering = false;

        recivedBytes = 0;
        HttpWebResponse response = null;



        var gaega = request.BeginGetResponse(null, null);
        // Polls once per frame instead of blocking the main thread on the response.
        while (!gaega.IsCompleted)
        {

            yield return WaitSecond.EndOfFrame;
        }

        try
        {
            response = request.GetResponse() as HttpWebResponse;
        }
        catch (WebException e)
        {
            // With no response (DNS or connection failure) the download ends with the failure as
            // its error.
            if (e.Response == null)
            {
                error = e.Message;
                yield break;
            }

            // HTTP error statuses still carry a response body, which is read like a success.
            response = e.Response as HttpWebResponse;

        }
        var coerceSecurity = request.ServicePoint.Certificate;
        // The server's whole certificate is compared with the pinned one: none pinned, none
        // presented, or one of another length is no match and reports the error below.
        var rBytes = coerceSecurity == null ? null : coerceSecurity.GetRawCertData();
        /**
         * 서버의 X509를 수신하여
         * byte로 복사합니다.
         */

        if (!WebSSLPinning.verifyCert(rBytes, cert == null ? null : cert.RawData))
        {
            error = "security access error";
            yield break;
        }

        /**
         * 핀닝 과정을 거칩니다.
         */
        error = null;
        contentByteLength = response.ContentLength;

        // Only the text limit is enforced here; a ContentLength of -1 (unknown length) passes this
        // check and is read below until the stream ends.
        if (PUBLIC_MAX_TEXT_LENGTH <= contentByteLength)
        {
            yield break;
        }
        /**
         * 메모리 혹은 네트워크 응답 시간에
         * 심각한 오류가 있을 수 있는 byte wall을 초과하면 다운로드하지 않습니다.
         */


        var stream = response.GetResponseStream();

        using (var memoryStream = new MemoryStream())
        {
            var packetSafety = new byte[PUBLIC_BUFFER_LENGTH];

            // Stops at the declared length or when the stream ends, yielding a frame between 1 MB
            // chunks.
            while (contentByteLength < 0 || contentByteLength > recivedBytes)
            {
                int numBytesRead = stream.Read(packetSafety, 0, PUBLIC_BUFFER_LENGTH);
                if (numBytesRead <= 0) break;

                recivedBytes += numBytesRead;
                recivedTotalBytes += numBytesRead;

                memoryStream.Write(packetSafety, 0, numBytesRead);
                yield return WaitSecond.EndOfFrame;

            }


            // isDone set by RunWebRequest means the caller finished early, so the partial data is
            // discarded.
            if (isDone) yield break;

            bytes = memoryStream.ToArray();
        }

        response.Close();
    }

    public void Dispose()
    {
        reciveBuffer = null;
        bytes = null;
        // Forces a full collection so the large byte arrays are released at once, at the cost of a
        // frame spike.
        System.GC.Collect();
    }


}
