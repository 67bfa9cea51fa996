using System;
using UnityEngine;

/// <summary>
/// Wraps the parental gate object and blocks camera touch while it is open.
/// </summary>
public class SecurityPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject _securityPanel;

    [SerializeField]
    private SecurityPanelConfig _configuration;

    public bool IsOpen
    {
        get => _securityPanel.activeSelf;
    }

    private void CreatePanel()
    {

    }

    public void Show(Action onSuccess, Action onFailed = null)
    {
        if (_securityPanel == null)
        {
            CreatePanel();
        }
        if (!_securityPanel.activeInHierarchy)
        {
            _securityPanel.SetActive(true);
        }

        // The question component is looked up on every Show, so a replaced child is still found.
        _configuration = _securityPanel.GetComponentInChildren<SecurityPanelConfig>();
        _securityPanel.transform.localScale = Vector3.one;

        if (_configuration != null)
        {
            // A null success callback keeps whatever was assigned before; the failure callback is
            // always replaced, so a caller without one gets none of an earlier caller's.
            if (onSuccess != null)
            {
                _configuration.OnSuccess = onSuccess;
            }
            _configuration.OnFailure = onFailed;
        }

        GameManagerSingleton.Instance.DisableCameraTouch();
    }

    public void SelfDestroy()
    {
        if (_securityPanel != null)
        {
            // Camera touch is re-enabled only when a panel object exists to close.
            GameManagerSingleton.Instance.EnableCameraTouch();
            _securityPanel.SetActive(false);
        }
    }

}
