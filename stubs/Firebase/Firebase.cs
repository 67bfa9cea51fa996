// Stand-in for the Firebase SDK for Unity (app check, Analytics, Messaging): calls recorded, push delivered by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        /// <summary>
        /// This stub always reports Available at once, unlike the SDK, which checks the device's
        /// dependencies and may report them unavailable.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        public string Name { get; }
        public object Value { get; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() => Name + "=" + Value;
    }

    /// <summary>Host side: one recorded analytics call (SetCurrentScreen keeps the screen class as "screen_class").</summary>
    public sealed class AnalyticsCall
    {
        public string Method, Name;
        public Parameter[] Parameters;
        public override string ToString() => Method + " " + Name + " [" + string.Join(", ", Parameters.Select(p => p.ToString())) + "]";
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Host side: every call, in order (cleared by EngineHost.Reset).</summary>
        public static readonly List<AnalyticsCall> Calls = new List<AnalyticsCall>();

        static FirebaseAnalytics() { EngineHost.ResetHooks += () => { lock (Calls) Calls.Clear(); }; }

        public static void SetCurrentScreen(string screenName, string screenClass) =>
            Record("SetCurrentScreen", screenName, new Parameter("screen_class", screenClass));
        public static void LogEvent(string name, params Parameter[] parameters) => Record("LogEvent", name, parameters);

        static void Record(string method, string name, params Parameter[] parameters)
        {
            // Calls are only recorded and logged here, and nothing reaches Analytics, unlike the
            // SDK.
            var call = new AnalyticsCall { Method = method, Name = name, Parameters = parameters ?? new Parameter[0] };
            lock (Calls) Calls.Add(call);
            Debug.Log("#FirebaseAnalytics# " + call);
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; }
        public string MessageId { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        public bool NotificationOpened { get; set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// Neither event fires on its own here, only through DeliverToken or DeliverMessage, unlike
        /// the SDK, where Firebase raises them.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        /// <summary>
        /// This value is only stored here, and setting it fetches no token, unlike the SDK.
        /// </summary>
        public static bool TokenRegistrationOnInitEnabled { get; set; }

        static FirebaseMessaging()
        {
            EngineHost.ResetHooks += () => { TokenReceived = null; MessageReceived = null; TokenRegistrationOnInitEnabled = false; };
        }

        /// <summary>Host side: raises TokenReceived as a new registration token would.</summary>
        public static void DeliverToken(string token) => TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));

        /// <summary>Host side: raises MessageReceived as an arriving push message would.</summary>
        public static void DeliverMessage(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
        public static void DeliverMessage(string from, IDictionary<string, string> data = null, bool notificationOpened = false) =>
            DeliverMessage(new FirebaseMessage { From = from, Data = data ?? new Dictionary<string, string>(), NotificationOpened = notificationOpened });
    }
}
