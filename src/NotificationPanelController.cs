/*
 * Gives the scene one place to show and hide the shared panels: a popup message, the arithmetic
 * security check, a confirmation, a promotion, an error and a loading panel. Each Display method
 * forwards its callbacks and texts to the matching panel's Show. The two Destroy methods hide the
 * security and loading panels through SelfDestroy. The IsOpen properties read each panel's own
 * state, so callers can test them before showing another panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanelController : Singleton<NotificationPanelController>
{
    [SerializeField]
    private PopUpErrorPanel _popUpErrorPanel;
    [SerializeField]
    private SecurityPanel _securityPanel;
    [SerializeField]
    private ConfirmationPanel _confirmationPanel;
    [SerializeField]
    private PromotionHandler _promotionHandler;
    [SerializeField]
    private ErrorPanel _errorPanel;
    [SerializeField]
    private LoadingPanel _loadingPanel;

    public enum Type : byte
    {
        PopUp,
        Security,
        Confirmation,
        Promotion,
        Error,
        Loading
    }

    public bool PopUpErrorPanelIsOpen
    {
        get => _popUpErrorPanel.IsOpen;
    }
    public bool SecurityPanelIsOpen
    {
        get => _securityPanel.IsOpen;
    }

    public bool ConfirmationPanelIsOpen
    {
        get => _confirmationPanel.IsOpen;
    }

    public bool PromotionNotificationIsOpen
    {
        get => _promotionHandler.IsOpen;
    }

    public bool ErrorPanelIsOpen
    {
        get => _errorPanel.IsOpen;
    }

    public bool LoadingPanelIsOpen
    {
        get => _loadingPanel.IsOpen;
    }

    /// <summary>
    /// The promotion panel is not part of this check, so an open promotion alone returns false.
    /// </summary>
    public bool IsAnyOpen()
    {
        return PopUpErrorPanelIsOpen || SecurityPanelIsOpen || ConfirmationPanelIsOpen || ErrorPanelIsOpen || LoadingPanelIsOpen;
    }

    protected override void ConfigureClass()
    {

    }

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
    }

    public void DisplayPopupError(string errorString = null, Action action = null)
    {
        _popUpErrorPanel.Show(errorString, action);
    }

    public void DisplaySecurityPanel(Action onSuccess, Action onFailed = null)
    {
        // The holder object is activated first. Show then activates the inner panel, binds the
        // callbacks to its SecurityPanelConfig and disables camera touch until
        // DestroySecurityPanel re-enables it.
        _securityPanel.gameObject.SetActive(true);
        _securityPanel.Show(onSuccess, onFailed);
    }

    public void DestroySecurityPanel()
    {
        // SecurityPanelConfig calls this after a correct answer and on close. It re-enables camera
        // touch and hides the inner panel, leaving the holder object active.
        _securityPanel.SelfDestroy();
    }

    public void DisplayConfirmationPanel(Action onSuccess, Action onFailed = null, string overrideString = null, string overrideConfirmText = null, string overrideCancelText = null)
    {
        Debug.Log("#NOTIFICATION# Show confirmation ");
        _confirmationPanel.Show(onSuccess, onFailed, overrideString, overrideConfirmText, overrideCancelText);
    }

    public void DisplayPromotion(Action onSuccess = null, Action onFailed = null, Action onOpen = null, Action onClose = null)
    {
        _promotionHandler.Show(onSuccess, onFailed, onOpen, onClose);
    }

    /// <summary>
    /// When tryAgainEnabled is true the panel shows one button; confirmCallback receives a bool.
    /// </summary>
    public void DisplayError(Action onSuccess, Action errorCallback = null, bool tryAgainEnabled = false, Action<bool> confirmCallback = null, ErrorPanel.Type errorType = ErrorPanel.Type.Error)
    {
        _errorPanel.Show(onSuccess, errorCallback, tryAgainEnabled, confirmCallback, errorType);
    }

    public void DisplayLoading()
    {
        _loadingPanel.Show();
    }

    public void DestroyLoading()
    {
        _loadingPanel.SelfDestroy();
    }

}
