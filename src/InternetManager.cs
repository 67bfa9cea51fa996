using System;
using UnityEngine;

/// <summary>
/// Runs an operation that needs the internet once a ping finds the API. On mobile data the
/// operation also needs the user's permission (UserSettings.AllowedMobileData) or an override.
/// </summary>
public class InternetManager : Singleton<InternetManager>
{
    public void InternetOperationWithMobileData(Action onSuccess, Action errorCallback = null, Action noMobileConnectionCallback = null, bool toOverride = false)
    {
        InternetChecker.Instance.StartPing(() =>
        {
            if (!InternetChecker.Instance.IsOnline)
            {
                errorCallback?.Invoke();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                     && !GameManagerSingleton.Instance.IsEnabledMobileData && !toOverride)
            {
                noMobileConnectionCallback?.Invoke();
            }
            else
            {
                onSuccess?.Invoke();
            }

            return true;
        });
    }

    public void InternetOperationWithoutMobileData(Action onSuccess, Action errorCallback = null)
    {
        InternetChecker.Instance.StartPing(() =>
        {
            if (InternetChecker.Instance.IsOnline)
            {
                onSuccess?.Invoke();
            }
            else
            {
                errorCallback?.Invoke();
            }

            return true;
        });
    }

    protected override void ConfigureClass()
    {
    }
}
