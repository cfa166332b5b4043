/*
 * Catches error, assert and exception log messages from any thread and turns each into a
 * form-encoded report. Each report is queued under a lock. The Start coroutine takes reports off
 * the queue one at a time on the main thread and hands each to a LogSender. The coroutine then
 * polls the sender until it finishes, so at most one post is in flight at once. LogSender posts
 * the body with asynchronous HttpWebRequest callbacks and marks itself done on every outcome.
 * Capture only starts if tracking is true when Awake runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

public partial class LogReporter : MonoBehaviour
{
	/// <summary>
	/// This is read only in Awake, so changing it later neither starts nor stops capture.
	/// </summary>
	public bool tracking;
	/// <summary>
	/// Address the error logs are posted to; no address is known, so it stays empty unless set.
	/// </summary>
	public static string reportURL = string.Empty;
	/// <summary>
	/// The logging threads and the coroutine share this queue, and each access locks on it.
	/// </summary>
	private readonly Queue<string> recivedLogs = new Queue<string> ();

    private partial class LogSender
    {
        /// <summary>
        /// Async callbacks set this on another thread while the coroutine polls it. Each path sets
        /// it: an empty address, a request-stream failure, or the finally after the response.
        /// </summary>
        public bool IsDone { get; private set; }
        public string param;

        // Posts one form-encoded log to reportURL. With no address set the log is dropped and the
        // sender is done at once.
        public LogSender(string pParam)
        {
            param = pParam;
            if (string.IsNullOrEmpty(reportURL)) { IsDone = true; return; }
            // This static callback applies to every web request in the process. It accepts a
            // server certificate only when there are no policy errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(reportURL);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // This returns at once, and the body is written later in OnCallbackRequstStream.
            request.BeginGetRequestStream(new AsyncCallback(OnCallbackRequstStream), request);
        }

        private void OnCallbackRequstStream(IAsyncResult pSyncResult)
        {
            var request = (System.Net.HttpWebRequest)pSyncResult.AsyncState;
            try
            {
                using (var stream = request.EndGetRequestStream(pSyncResult))
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(param);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
            }
            catch (System.Net.WebException)
            {
                // An unreachable server fails here, before any response; the log is dropped.
                IsDone = true;
                return;
            }

            // The response is requested only after the body has been fully written.
            request.BeginGetResponse(new AsyncCallback(OnCallbackResultResponse), request);
        }

		private void OnCallbackResultResponse(IAsyncResult pSyncResult)
        {
            var request = (System.Net.HttpWebRequest)pSyncResult.AsyncState;
            try
            {
                var response = (System.Net.HttpWebResponse)request.EndGetResponse(pSyncResult);
                response.Close();
            }
            catch (System.Net.WebException e)
            {
                if (e.Response != null)
                {
                    e.Response.Close();
                }
            }
            finally
            {
                // Running in finally, this marks the sender done whether the response succeeded or
                // threw a WebException.
                request.Abort();
                IsDone = true;
            }
        }

        static bool MyRemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
	private void Awake() {

		if (!tracking) {
			return;
		}

		// This event can fire off the main thread, which is why enqueueing is locked.
		Application.logMessageReceivedThreaded += OnLogTrack;
	}

	void OnDestroy() {
		Application.logMessageReceivedThreaded -= OnLogTrack;
	}

	/// <summary>
	/// Each pass takes at most one report and then waits for end of frame. With no address set, the
	/// sender is done at once, so one report drains per frame.
	/// </summary>
	protected IEnumerator Start ()
	{
		while (true) {
			string logFormat = null;
			lock (recivedLogs) {
				if (recivedLogs.Count > 0) {
					logFormat = recivedLogs.Dequeue ();
				}
			}
			if (logFormat != null) {
				var log = new LogSender(logFormat);
				const float nWaitingTime = 1.0f;
				// The check runs before the first wait, so a sender that is already done adds no
				// one-second delay.
				while (log.IsDone == false) {
					yield return WaitSecond.Get (nWaitingTime);
				} 
			}
			yield return WaitSecond.EndOfFrame;
		}
	}


	/*************************************************
	*	OnLogTrack
	*	파라미터 
	*		condition : 에러메세지, stackTrace :
	*************************************************/
	private void OnLogTrack (string condition, string stackTrace, LogType type)
	{
		// Warnings and plain logs are ignored.
		if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception) {
			StringBuilder logReport = new StringBuilder ();

			if (GameLib.NetManager.user != null && !string.IsNullOrEmpty(GameLib.NetManager.user.nickname)) {
				logReport.AppendFormat ("NICK : {0}, USER SEQ :{1}", GameLib.NetManager.user.nickname, GameLib.NetManager.user.user_seq);
				logReport.AppendLine ();
			}

			logReport.AppendFormat ("Time : " + DateTime.Now);
			logReport.AppendLine ();

			// This strips rich-text color tags, so "<color=#ff0000>Fail</color>" becomes "Fail".
			// Closing tags are removed only when an opening tag matched.
			if (Regex.IsMatch (condition, @"(?i)<color=([#'a-zA-Z0-9]*)>")) {
				condition = Regex.Replace (condition, @"(?i)<color=([#'a-zA-Z0-9]*)>", string.Empty);
				condition = Regex.Replace (condition, @"(?i)</color>", string.Empty);
			}

			logReport.AppendFormat ("Device : {0}, \n OS :{1} \n Condition : {2}, \n StackTrace : {3}", SystemInfo.deviceModel, SystemInfo.operatingSystem, condition, stackTrace);
			logReport.AppendLine ();
			StringBuilder logData = new StringBuilder ();
			logData.AppendFormat ("proj={0}&ver={1}", "Audition", GameLib.BuildConfiguration.BUILD_VERSION);
			// The report is URL-escaped before it is appended to the form data, so it stays one
			// log field.
			logData.AppendFormat ("&pub={0}&log={1}", "Obsanor", WWW.EscapeURL (logReport.ToString ()));
			// The finished form string is queued under the same lock the coroutine uses.
			lock (recivedLogs) {
				recivedLogs.Enqueue (logData.ToString ());
			}
		}
	}
}
