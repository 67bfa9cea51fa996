/*
 * Shows a panel with an optional message and blocks camera touch. After three seconds it restores
 * touch, runs the caller's callback and hides the panel again. Show writes the text through the
 * PopUpErrorPanelConfig found under the panel, and each call to Show starts its own timer.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class PopUpErrorPanel : MonoBehaviour
{
    public enum Type : byte
    {
        None,
        Error,
        NoInternet,
        UnallowedMobileData,
        Warning
    }

    [SerializeField]
    private GameObject popupErrorPanel;
    [SerializeField]
    private PopUpErrorPanelConfig config;

    public bool IsOpen { get { return popupErrorPanel.activeSelf; } }

    private void CreatePanel()
    {
    }

    public void Show(string errorString = null, System.Action action = null)
    {
        if (popupErrorPanel == null)
        {
            CreatePanel();
        }

        popupErrorPanel.SetActive(true);

        // config is looked up again on every Show, which replaces any value assigned in the
        // inspector.
        config = popupErrorPanel.GetComponentInChildren<PopUpErrorPanelConfig>();

        popupErrorPanel.transform.localScale = new Vector3(1, 1, 1);
        // A null or empty message leaves whatever text the panel already shows.
        if (!string.IsNullOrEmpty(errorString))
        {
            config.Content.text = errorString;
        }

        StartCoroutine(TimerToDestroy(action));

        Singleton<GameManagerSingleton>.Instance.DisableCameraTouch();
    }

    IEnumerator TimerToDestroy(System.Action action = null)
    {
        yield return new WaitForSeconds(3);
        Singleton<GameManagerSingleton>.Instance.EnableCameraTouch();
        action?.Invoke();
        SelfDestroy();
    }

    public void SelfDestroy()
    {
        if (popupErrorPanel != null) popupErrorPanel.SetActive(false);
    }
}
