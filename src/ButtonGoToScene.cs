/*
 * Button that goes back, to main or to games depending on the serialized sceneName, and also
 * answers the device back button while enabled. The back-button handler is added in OnEnable and
 * removed in OnDisable, so only enabled buttons react.
 */
using UnityEngine;

public class ButtonGoToScene : SingleButtonBase
{
    [SerializeField] private SceneName sceneName;

    PlaySoundWithButton _buttonSound;

    protected override void OnEnable()
    {
        base.OnEnable();
        
        BackButtonInput.OnBackButtonDown += OnBackButtonPress;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        BackButtonInput.OnBackButtonDown -= OnBackButtonPress;
    }

    void OnBackButtonPress()
    {
        // The back button is ignored while any notification panel or the promotion notification is
        // open.
        if (NotificationPanelController.Instance.IsAnyOpen() 
            || NotificationPanelController.Instance.PromotionNotificationIsOpen) return;
        
        // The sound component is looked up once and cached; if it is missing, no sound plays but
        // navigation still happens.
        if (_buttonSound == null)
            _buttonSound = GetComponent<PlaySoundWithButton>();
        
        _buttonSound?.PlaySound();

        ButtonOnClick();
    }

    public override void ButtonOnClick()
    {
        switch (sceneName)
        {
            case SceneName.GoToBack:
                SceneNavigation.Instance.GoToBack();
                break;
            case SceneName.GoToMain:
                SceneNavigation.Instance.GoToMain();
                break;
            case SceneName.GoToGames:
                SceneNavigation.Instance.GoToGames();
                break;
            default:
                // Reached only if sceneName holds a value outside the three members.
                throw new System.ArgumentOutOfRangeException();
        }
    }

    private enum SceneName : byte
    {
        GoToBack,
        GoToMain,
        GoToGames
    }
}
