/*
 * Gives one settings-screen button an action chosen by myType, and plays the button's sound on
 * every click. Some types open sub-canvases through SettingsCanvasManager. Deleting content,
 * resetting tutorials, opening the privacy or terms page, and logging out each ask for
 * confirmation first. Quit saves the user's settings and returns to the main scene. A Quit button
 * also answers the device back button while enabled, and a Logout button hides its parent when no
 * user is logged in.
 */
using LansaTo.Network;
using UnityEngine;
using UnityEngine.UI;

public class SettingsButtonController : MonoBehaviour
{
    #region Settings variables
    public enum Type : byte
    {
        None,
        DeleteContent,
        PrivacyPolicy,
        ServiceTerms,
        Debug,
        Parental,
        ResetTutorial,
        FilterContent,
        Logout,
        Quit,
        Language,
        RedeemGiftCode,
    }
    /// <summary>
    /// Types with no case in OnClick, namely None, Debug and Parental, only play the click sound.
    /// </summary>
    public Type myType = Type.None;

    private Button button;
    #endregion

    #region Sfx
    [SerializeField] private AudioClip _audioClip;
    #endregion

    #region Unity Callbacks

    private void OnEnable()
    {
        // Only Quit listens to the back button, and OnDisable removes the same subscription, so a
        // disabled Quit button does not react.
        if (myType == Type.Quit)
        {
            BackButtonInput.OnBackButtonDown += OnClick;
        }
    }

    private void OnDisable()
    {
        if (myType == Type.Quit)
        {
            BackButtonInput.OnBackButtonDown -= OnClick;
        }
    }
    private void Start()
    {
        button = GetComponent<Button>();

        // Checked once in Start. A user who logs in later does not bring the hidden parent back
        // from here.
        if (myType == Type.Logout)
        {
            if (Singleton<GameManagerSingleton>.Instance.User == null)
            {
                transform.parent.gameObject.SetActive(false);
            }
        }

        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        Singleton<SFXController>.Instance.PlaySfx(_audioClip, 1f);

        switch (myType)
        {
            case Type.FilterContent:
                SettingsCanvasManager.Instance.CallFilterContentCanvas();
                break;

            case Type.DeleteContent:
                // Both erasures run only after confirmation: stored videos through
                // DeleteAllVideos(true), then the cached video library.
                Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() =>
                {
                    Singleton<GameManagerSingleton>.Instance.DeleteAllVideos(true);
                    Singleton<DynamicContentCache>.Instance.ClearCachedVideoLibrary();
                }, null, L10N.Get("eraseContent_message"));
                break;

            case Type.ResetTutorial:
                Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() =>
                {
                    Singleton<GameManagerSingleton>.Instance.ResetAllTutorials(); }, null, L10N.Get("resetTutrials_message"));
                break;

            case Type.PrivacyPolicy:
                Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() => {
                    Application.OpenURL("https://www.appsite.example/politica_privacidade.html");
                }, null, L10N.Get("redirect_message"));
                break;
            
            case Type.ServiceTerms:
                Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() => {
                    Application.OpenURL("https://www.appsite.example/termos_uso.html");
                }, null, L10N.Get("redirect_message"));
                break;

            case Type.Logout:
                Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() =>
                {
                    // Once Logout calls back, the callback refreshes the user text, hides this
                    // button's parent as Start does when there is no user, and shows a
                    // confirmation message.
                    Singleton<LoginManager>.Instance.Logout(() =>
                    {
                        SettingsCanvasManager.Instance.SetLoggedUserText();
                        transform.parent.gameObject.SetActive(false);
                        Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("confirmedLogout_message"));
                    });
                }, null, L10N.Get("logout_message"));
                break;
            
            case Type.Quit:
                GameManagerSingleton gameInstance = Singleton<GameManagerSingleton>.Instance;
                // Settings are saved locally first and sent to the server only when online.
                // Without a user, Quit just goes to the main scene.
                if (gameInstance.User != null)
                {
                    // The current user's id is copied into the settings before they are stored.
                    gameInstance.UserSettings.UserId = gameInstance.User.UserId;
                    gameInstance.SavePlayerPrefsUserSettings(gameInstance.UserSettings);
                    if (Singleton<InternetChecker>.Instance.IsOnline)
                    {
                        Singleton<WebServices>.Instance.UpdateUserSettings(gameInstance.UserSettings, null, null);
                    }
                }
                Singleton<SceneNavigation>.Instance.GoToMain();
                break;

            case Type.Language:
                SettingsCanvasManager.Instance.CallLanguageCanvas();
                break;

            case Type.RedeemGiftCode:
                SettingsCanvasManager.Instance.CallRedeemCanvas();
                break;
        }
    }
    #endregion

}
