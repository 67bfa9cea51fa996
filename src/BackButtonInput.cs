/// <summary>
/// Checks for Escape each frame and raises the static OnBackButtonDown event, ignoring input while
/// the notification loading panel is open.
/// </summary>
public class BackButtonInput : Singleton<BackButtonInput>
{
    public static event System.Action OnBackButtonDown;
    protected override void ConfigureClass()
    {
    }

    void Update()
    {
        if (NotificationPanelController.Instance.LoadingPanelIsOpen)
            return;

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
            OnBackButtonDown?.Invoke();
    }
}
