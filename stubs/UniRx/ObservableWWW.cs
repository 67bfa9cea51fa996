// Stand-in for UniRx's ObservableWWW and WWWErrorException: WWW requests as cold observables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

namespace UniRx
{
    public static class ObservableWWW
    {
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Fetch(() => new WWW(url, null, headers), www => www.text, progress);

        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Fetch(() => new WWW(url, null, headers), www => www.bytes, progress);

        public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Fetch(() => new WWW(url, null, headers), www => www, progress);

        public static IObservable<string> Post(string url, byte[] postData, Dictionary<string, string> headers = null, IProgress<float> progress = null) =>
            Fetch(() => new WWW(url, postData ?? new byte[0], headers), www => www.text, progress);

        static IObservable<T> Fetch<T>(Func<WWW> send, Func<WWW, T> result, IProgress<float> progress) =>
            Observable.FromCoroutine<T>((observer, cancel) => Run(send(), result, observer, cancel, progress));

        static IEnumerator Run<T>(WWW www, Func<WWW, T> result, IObserver<T> observer, CancellationToken cancel, IProgress<float> progress)
        {
            while (!www.isDone && !cancel.IsCancellationRequested)
            {
                progress?.Report(www.progress);
                yield return null;
            }
            if (cancel.IsCancellationRequested)
            {
                www.Dispose();
                yield break;
            }
            progress?.Report(www.progress);
            if (!string.IsNullOrEmpty(www.error)) { observer.OnError(new WWWErrorException(www, www.text)); yield break; }
            observer.OnNext(result(www));
            observer.OnCompleted();
        }
    }

    public class WWWErrorException : Exception
    {
        public string RawErrorMessage { get; private set; }
        public bool HasResponse { get; private set; }
        public string Text { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public Dictionary<string, string> ResponseHeaders { get; private set; }

        /// <summary>From a WWW whose error is "404 Not Found" or a connection failure's text.</summary>
        public WWWErrorException(WWW www, string text) : base(www.error)
        {
            RawErrorMessage = www.error;
            ResponseHeaders = www.responseHeaders;
            Text = text;
            var code = (RawErrorMessage ?? "").Split(' ')[0];
            if (code.Length == 3 && int.TryParse(code, out var status)) { HasResponse = true; StatusCode = (HttpStatusCode)status; }
        }

        public WWWErrorException(UnityWebRequest request, string text) : base(request.error)
        {
            RawErrorMessage = request.error;
            ResponseHeaders = request.GetResponseHeaders() ?? new Dictionary<string, string>();
            Text = text;
            HasResponse = request.responseCode > 0;
            StatusCode = (HttpStatusCode)request.responseCode;
        }

        /// <summary>
        /// With an empty Text this still adds a trailing space; UniRx returns the bare error
        /// message then.
        /// </summary>
        public override string ToString() => RawErrorMessage + " " + Text;
    }
}
