// Stand-in for the Firebase Unity SDK (namespaces Firebase, Firebase.Messaging, Firebase.Analytics): the members src/
// uses. This device has no Google Play services: the dependency check reports Available at once, no push token or
// message ever arrives, and analytics events are only written to the log.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
    }

    public sealed class FirebaseApp
    {
        /// <summary>A task already completed with DependencyStatus.Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseNotification
    {
    }

    public sealed class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public string From { get; set; } = string.Empty;
        public Uri Link { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    /// <summary>Push events; with no push service on this device they are never raised.</summary>
    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        public Parameter(string name, string value) { Name = name; Value = value; }
        internal string Name { get; private set; }
        internal string Value { get; private set; }
        public override string ToString() { return Name + "=" + Value; }
    }

    /// <summary>Analytics events go to the log only.</summary>
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            UnityEngine.Debug.Log("[Firebase Analytics] " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            UnityEngine.Debug.Log("[Firebase Analytics] " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            UnityEngine.Debug.Log("[Firebase Analytics] " + name + " " + string.Join(", ", Array.ConvertAll(parameters ?? new Parameter[0], p => p.ToString())));
        }
    }
}
