using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Pings the API; any answer from it counts as online. The callback runs once the ping ends.
/// </summary>
public class InternetChecker : Singleton<InternetChecker>
{
    private const int PingTimeoutSeconds = 5;

    public bool IsOnline { get; private set; }

    public void StartPing(Func<bool> onPingFinished)
    {
        StartCoroutine(Ping(onPingFinished));
    }

    private IEnumerator Ping(Func<bool> onPingFinished)
    {
        using (var request = UnityWebRequest.Get(WebServicesEndpoints.ApiUrl))
        {
            request.timeout = PingTimeoutSeconds;

            yield return request.SendWebRequest();

            IsOnline = !request.isNetworkError;
        }

        Debug.Log("#INTERNET-CHECKER# Online: " + IsOnline);
        onPingFinished?.Invoke();
    }

    protected override void ConfigureClass()
    {
    }
}
