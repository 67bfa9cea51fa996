/*
 * Keeps the scrollbar toggle and the global baby-mode flag in step. Awake copies the flag into the
 * toggle, and then every frame copies the toggle back to the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerPanelScroolbar : MonoBehaviour
{
    [SerializeField] private ScrollbarController babyMode;

    private void Awake()
    {
        GetMode();
    }

    private void Update()
    {
        SetMode();
    }

    private void GetMode()
    {
        babyMode.IsOn = GameManagerSingleton.Instance.IsEnabledBabyMode;
    }

    private void SetMode()
    {
        GameManagerSingleton.Instance.IsEnabledBabyMode = babyMode.IsOn;
    }
}
