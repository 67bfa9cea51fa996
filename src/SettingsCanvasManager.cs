using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings scene: opens its content filter, language and gift code canvases over the settings, and shows
/// which account is logged in.
/// </summary>
public class SettingsCanvasManager : MonoBehaviour
{
    public static SettingsCanvasManager Instance { get; private set; }

    [SerializeField] private Canvas filterContentCanvas;
    [SerializeField] private Canvas languageCanvas;
    [SerializeField] private Canvas redeemCanvas;
    [SerializeField] private Text loggedUserText;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        SetLoggedUserText();
    }

    public void CallFilterContentCanvas() => filterContentCanvas.gameObject.SetActive(true);

    public void CallLanguageCanvas() => languageCanvas.gameObject.SetActive(true);

    public void CallRedeemCanvas() => redeemCanvas.gameObject.SetActive(true);

    /// <summary>
    /// The e-mail of a registered user, otherwise the unregistered text.
    /// </summary>
    public void SetLoggedUserText()
    {
        var user = GameManagerSingleton.Instance.User;
        loggedUserText.text = user != null && user.IsComplete ? user.Email : L10N.Get("unregisteredUser_message");
    }
}
