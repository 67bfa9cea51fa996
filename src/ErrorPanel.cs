using System;
using UnityEngine;

/// <summary>
/// Wraps the error dialog: shows it styled by type, with one or two buttons, and hides it before
/// running the chosen button's callback.
/// </summary>
public class ErrorPanel : MonoBehaviour
{
    public enum Type : byte
    {
        None,
        Error,
        NoInternet,
        UnallowedMobileData,
        Warning,
        PaymentInUse,
        NeedInternet,
        TryAgainLater
    }

    [SerializeField]
    private GameObject _errorPanel;

    [SerializeField]
    private ErrorPanelConfig _configuration;

    public bool IsOpen
    {
        get => _errorPanel.activeSelf;
    }

    public void Show(Action onSuccess, Action onFailed = null, bool isSingleButton = false, Action<bool> onToggle = null, Type myType = Type.Error)
    {
        // The cancel button is set while the panel is still hidden, as ErrorPanelConfig asks.
        _errorPanel.SetActive(false);
        _configuration = _errorPanel.GetComponentInChildren<ErrorPanelConfig>(true);
        _configuration.CancelButton.gameObject.SetActive(!isSingleButton);
        _configuration.SetType(myType);
        _configuration.OnSuccess = () => { SelfDestroy(); onSuccess?.Invoke(); };
        _configuration.OnFailed = () => { SelfDestroy(); onFailed?.Invoke(); };
        _configuration.OnToggle = onToggle;

        _errorPanel.transform.localScale = Vector3.one;
        _errorPanel.SetActive(true);

        GameManagerSingleton.Instance.DisableCameraTouch();
    }

    public void SelfDestroy()
    {
        if (_errorPanel != null && _errorPanel.activeSelf)
        {
            GameManagerSingleton.Instance.EnableCameraTouch();
            _errorPanel.SetActive(false);
        }
    }
}
