// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init answers initialised, the log-in gives an access
// token made up on this machine, and the Graph API answers "me" with the stand-in person (host side: FB.Profile).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public string TokenString { get; }
        public string UserId { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }
        public static AccessToken CurrentAccessToken { get; internal set; }

        internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString; UserId = userId; ExpirationTime = expirationTime; Permissions = permissions;
        }
    }

    sealed class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        static FB() { EngineHost.ResetHooks += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; Profile = null; }; }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>Host side: the person "me" answers with (id, name, email); unset, one made up from this device.</summary>
        public static Dictionary<string, object> Profile { get; set; }

        static Dictionary<string, object> Me => Profile ??= new Dictionary<string, object>
        {
            ["id"] = "fb-" + SystemInfo.deviceUniqueIdentifier, ["name"] = "Família Facebook", ["email"] = "facebook@lansato.test",
        };

        public static void Init(Action onInitComplete = null)
        {
            // Initialisation is marked done and the callback runs at once, with no app id or
            // platform setup, unlike the SDK.
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // No log-in dialog appears and the result is never cancelled or failed, unlike the
            // SDK.
            AccessToken.CurrentAccessToken = new AccessToken("EAAS" + Guid.NewGuid().ToString("N"), (string)Me["id"], DateTime.UtcNow.AddDays(60),
                permissions ?? new string[0]);
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>Answers "me" (any fields) while logged in; anything else gives an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The method and formData are ignored and nothing is sent over the network, unlike the
            // SDK's Graph requests.
            bool me = IsLoggedIn && query.TrimStart('/').Split('?')[0] == "me";
            callback?.Invoke(me ? new Result { ResultDictionary = new Dictionary<string, object>(Me) } : new Result { Error = "Unsupported request" });
        }
    }
}
