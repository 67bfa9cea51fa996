// Stand-in for the Unity engine's obsolete WWW class: a GET or POST sent through UnityWebRequest, yieldable until done.
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine.Networking;

namespace UnityEngine
{
    [Obsolete("Use UnityWebRequest, a fully featured replacement which is more efficient and has additional features")]
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        internal readonly UnityWebRequest request;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = postData == null
                ? UnityWebRequest.Get(url)
                : new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            if (headers != null)
                foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        public string url => request.url;
        public bool isDone => request.isDone;
        public float progress => request.downloadProgress;
        public override bool keepWaiting => !isDone;

        /// <summary>Null on success; "404 Not Found" for an HTTP error status; the request's text for a failed connection.</summary>
        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isHttpError) return $"{request.responseCode} {request.statusText}";
                return request.error;
            }
        }

        public byte[] bytes => (request.isDone ? request.downloadHandler?.data : null) ?? new byte[0];
        public string text => (request.isDone ? request.downloadHandler?.text : null) ?? "";

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>(request.GetResponseHeaders() ?? new Dictionary<string, string>());
                if (request.responseCode > 0) headers["STATUS"] = $"HTTP/1.1 {request.responseCode} {request.statusText}";
                return headers;
            }
        }

        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(2, 2);
                result.LoadImage(bytes);
                return result;
            }
        }

        public void Dispose() => request.Dispose();

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }
}
