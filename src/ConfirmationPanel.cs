/*
 * Shows a confirmation dialog and routes its answer back to the caller. Show wires the dialog's
 * configuration component, opens the panel and turns camera touch off. Either button first closes
 * the panel through SelfDestroy and then runs the caller's action.
 */
using System;
using UnityEngine;

/// <summary>
/// Wraps the confirmation dialog, which shares the error dialog's configuration component. Texts
/// left null keep the panel's own.
/// </summary>
public class ConfirmationPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _confirmationPanel;

    [SerializeField]
    private ErrorPanelConfig _configuration;

    public bool IsOpen
    {
        get => _confirmationPanel.activeSelf;
    }

    public void Show(Action onSuccess, Action onFailed = null, string overrideString = null, string overrideConfirmText = null, string overrideCancelText = null)
    {
        // The configuration is read again from the panel on each call, including inactive
        // children, so the serialized value is replaced here. An overridden text stays on the
        // panel, so a later call that passes null shows the text from the earlier override.
        _configuration = _confirmationPanel.GetComponentInChildren<ErrorPanelConfig>(true);

        if (overrideString != null) _configuration.Instructions.text = overrideString;
        if (overrideConfirmText != null) _configuration.ConfirmationButtonText.text = overrideConfirmText;
        if (overrideCancelText != null) _configuration.CancelButtonText.text = overrideCancelText;

        // Closing comes before the caller's action, so an action that opens another dialog finds
        // this one already hidden.
        _configuration.OnSuccess = () => { SelfDestroy(); onSuccess?.Invoke(); };
        _configuration.OnFailed = () => { SelfDestroy(); onFailed?.Invoke(); };

        _confirmationPanel.transform.localScale = Vector3.one;
        _confirmationPanel.SetActive(true);

        GameManagerSingleton.Instance.DisableCameraTouch();
    }

    public void SelfDestroy()
    {
        // Camera touch is re-enabled only when the panel was actually open, so a second
        // SelfDestroy, or one before any Show, changes nothing.
        if (_confirmationPanel != null && _confirmationPanel.activeSelf)
        {
            GameManagerSingleton.Instance.EnableCameraTouch();
            _confirmationPanel.SetActive(false);
        }
    }
}
