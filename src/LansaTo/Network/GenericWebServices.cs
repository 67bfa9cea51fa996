/*
 * Gives singleton network services shared GET, PUT and POST helpers that log each call under a
 * "#WEBSERVICE#" tag and pass the response text, or the error reply's body (else the error
 * text), to caller callbacks. GET and POST use UniRx ObservableWWW and move their results onto
 * the main thread with ObserveOn before any callback runs, so callbacks may touch Unity objects.
 * PUT instead runs as a coroutine on this component, which already resumes on the main thread.
 * Error callbacks are always optional. The success callback is required for GET and PUT but may
 * be null for POST.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace LansaTo.Network
{
    public class GenericWebServices<T> : Singleton<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Error categories callers can use; none of the helpers in this class ever produce them.
        /// </summary>
        public enum WebServicesException : byte
        {
            None = 0x0,
            UserNotFoundException = 0x1,
            UserNotConfirmedException = 0x2,
            NotAuthorizedException = 0x3,
            NotQualified = 0x4,
            ExceededUsers = 0x5
        }

        private void Start()
        {
        }

        protected void GetWebRequest(string urlEndpoint, Dictionary<string, string> headers, Action<string> onResponse, Action<string> onError = null)
        {
            Debug.LogFormat("#WEBSERVICE# Starting WebRequest GET at {0}", urlEndpoint);

            // MainThreadIgnoreTimeScale keeps callback delivery working even while Time.timeScale
            // is zero, for example when the game is paused.
            ObservableWWW.Get(urlEndpoint, headers).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).Subscribe(response =>
            {
                Debug.LogFormat("#WEBSERVICE# WebRequest GET completed, with response {0}", response);

                onResponse(response); // Success
            },
            error =>
            {
                Debug.LogErrorFormat("#WEBSERVICE# Error on WebRequest POST: {0}, error: {1}", urlEndpoint, error);

                onError?.Invoke(ErrorText(error)); // Error
            });
        }

        /// <summary>
        /// The body of the server's error reply (the API answers errors such as 401 with its JSON envelope, which the
        /// callers parse), or the transport error when there is no reply.
        /// </summary>
        private static string ErrorText(Exception error) =>
            error is WWWErrorException www && !string.IsNullOrEmpty(www.Text) ? www.Text : error.ToString();

        protected void PutWebRequest(string urlEndpoint, Dictionary<string, string> headers, string payload, Action<string> onResponse, Action<string> onError = null)
        {
            StartCoroutine(PutWebRequestImplementation(urlEndpoint, headers, payload, onResponse, onError));
        }

        /// <summary>
        /// Static, so it reads no instance state; the coroutine still belongs to the component that
        /// started it and stops if that GameObject is deactivated or destroyed.
        /// </summary>
        private static IEnumerator PutWebRequestImplementation(string urlEndpoint, Dictionary<string, string> headers, string payload, Action<string> onResponse, Action<string> onError = null)
        {
            // A null payload would fail here, while an empty string gives a zero-length body.
            UnityWebRequest www = UnityWebRequest.Put(urlEndpoint, new UTF8Encoding().GetBytes(payload));

			if (headers != null)
			{
				foreach (var keyValuePair in headers)
				{
					www.SetRequestHeader(keyValuePair.Key, keyValuePair.Value);
				}
			}

			Debug.LogFormat("#WEBSERVICE# Starting WebRequest PUT at {0}, with payload: {1}", urlEndpoint, payload);

            // Suspends the coroutine until the request finishes or fails, so the lines below only
            // read completed results.
            yield return www.SendWebRequest();

			string webRequestError = www.error;
            string responseText = www.downloadHandler.text;

			// UnityWebRequest sets error for network failures and for HTTP error status codes, so
			// a 4xx reply reaches onError with its body, as GET and POST give it.
			if (string.IsNullOrEmpty(webRequestError)) // Success
            {
                Debug.LogFormat("#WEBSERVICE# WebRequest PUT completed at {0}, with response: {1}", urlEndpoint, responseText);

				onResponse(responseText);
            }
            else // Error
            {
                Debug.LogFormat("#WEBSERVICE# Error on WebRequest PUT, error: {0}, with response: {1}", webRequestError, responseText);

				onError?.Invoke(string.IsNullOrEmpty(responseText) ? webRequestError : responseText);
            }
        }

        protected void PostWebRequest(string urlEndpoint, Dictionary<string, string> headers, string payload, Action<string> onResponse, Action<string> onError = null)
        {
            Debug.LogFormat("#WEBSERVICE# Starting WebRequest POST at {0}, with payload {1}", urlEndpoint, payload);

            // A JSON content type is added only when the caller passes no headers; a caller's own
            // dictionary is sent unchanged.
            if (headers == null)
                headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };

            ObservableWWW.Post(urlEndpoint, Encoding.UTF8.GetBytes(payload), headers).ObserveOn(Scheduler.MainThreadIgnoreTimeScale).Subscribe(response =>
            {
                Debug.LogFormat("#WEBSERVICE# WebRequest POST completed, with response {0}", response);

                onResponse?.Invoke(response); // Success
            },
            error =>
            {
                Debug.LogErrorFormat("#WEBSERVICE# Error on WebRequest POST, error: {0}", error);

                onError?.Invoke(ErrorText(error)); // Error
            });
        }

        protected override void ConfigureClass() { }
    }
}
