/*
 * Drives the subscription offer inside the promotion panel. Setup selects the first subscription
 * item and fills every item from the purchase handler. IsInitialized reports whether all items
 * have a store product. The subscribe button starts a flow that asks for confirmation and checks
 * the connection. From there, a missing or incomplete account goes to registration, a premium
 * account counts as success, and anyone else buys the selected item. The results are reported
 * through OnSuccess and OnClose, which PromotionHandler assigns.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PromotionPanelConfig : MonoBehaviour
{
    public Action OnSuccess;
    public Action OnToggle;
    public Action OnClose;

    [SerializeField] private PromotionSubscriptionItemController[] _subscriptionItems;
    private PromotionSubscriptionItemController _selectedSubscription;
    [SerializeField] private PlaySoundWithButton _closeSound;

    public bool IsInitialized()
    {
        // All() over an empty array is true, so a panel with no items counts as initialized.
        var isInitialized =  _subscriptionItems.All(i => i.IsInitialized);
        if (!isInitialized)
        {
            // Initialization is started here so a later call can succeed; this call still returns
            // false.
            PurchaseHandler.Instance.InitializePurchasing();
        }
        return isInitialized;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // Listeners are attached on enable and detached on disable, so back-button presses and
        // item clicks reach only an enabled panel.
        BackButtonInput.OnBackButtonDown += OnBackButtonPress;

        foreach (var sub in _subscriptionItems)
        {
            sub.OnClick += OnSelectSubscription;
        }
    }

    void OnDisable()
    {
        BackButtonInput.OnBackButtonDown -= OnBackButtonPress;

        foreach (var sub in _subscriptionItems)
        {
            sub.OnClick -= OnSelectSubscription;
        }
    }

    private void OnBackButtonPress()
    {
        _closeSound?.PlaySound();
        OnCancel();
    }

    private void OnSelectSubscription(PromotionSubscriptionItemController subscription)
    {
        // The previous choice is deselected here; the clicked item has already selected itself
        // before raising OnClick.
        _selectedSubscription?.Deselect();
        _selectedSubscription = subscription;
        
        Debug.Log($"#PURCHASE# SELECT SUBSCRIPTION", subscription.gameObject);
        
        _selectedSubscription.UpdateScrollViewText();
    }

    private void ResetSubscriptionItems()
    {
        // Index 0 must exist, since the first item becomes the default choice after all items are
        // deselected.
        _selectedSubscription = _subscriptionItems[0];
        foreach (var item in _subscriptionItems)
        {
            item.Deselect();
        }

        _selectedSubscription.Select();
        _selectedSubscription.UpdateScrollViewText();
    }

    public void OnClickSubscribe()
    {
        if (_selectedSubscription == null)
        {
            return;
        }

        OnConfirm(false);
    }

    public void Setup()
    {
        ResetSubscriptionItems();

        foreach (var sub in _subscriptionItems)
        {
            sub.Setup();
        }
    }

    void OnConfirm(bool toOverride = false)
    {
        NotificationPanelController.Instance.DisplaySecurityPanel(() =>
        {
            NotificationPanelController.Instance.DisplayLoading();

            // The first callback continues to ProceedWithInternet. On errorCallback, a no-internet
            // panel appears whose action retries without mobile data and only reports the outcome
            // in a popup. On noMobileConnectionCallback, the panel's action calls OnConfirm again
            // with toOverride true, and its confirm callback stores the user's mobile-data choice.
            InternetManager.Instance.InternetOperationWithMobileData(() =>
                    {
                        ProceedWithInternet();

                    }, errorCallback: () =>
                    {
                        NotificationPanelController.Instance.DestroyLoading();

                        NotificationPanelController.Instance.DisplayError(() =>
                        {
                            InternetManager.Instance.InternetOperationWithoutMobileData(() =>
                            {
                                NotificationPanelController.Instance.DisplayPopupError(L10N.Get("reconnectedInternet_message"));
                            },
                            errorCallback: () =>
                            {
                                NotificationPanelController.Instance.DisplayPopupError(L10N.Get("unableToReconnectInternet_message"));
                            });
                        }, tryAgainEnabled: false, errorType: ErrorPanel.Type.NoInternet);

                    }, noMobileConnectionCallback: () =>
                    {
                        NotificationPanelController.Instance.DestroyLoading();

                        NotificationPanelController.Instance.DisplayError(() =>
                        {
                            OnConfirm(toOverride: true);

                        }, errorCallback: null, tryAgainEnabled: false, confirmCallback: (bool value) =>
                        {
                            GameManagerSingleton.Instance.IsEnabledMobileData = value;

                        }, errorType: ErrorPanel.Type.UnallowedMobileData);

                    }, toOverride: toOverride);

        });
    }

    void ProceedWithInternet()
    {
        // A missing or incomplete user is sent to registration instead of buying; a premium user
        // skips the purchase and is treated as successful.
        if (GameManagerSingleton.Instance.User != null && GameManagerSingleton.Instance.User.IsComplete)
        {

            if (GameManagerSingleton.Instance.User.PremiumAccount)
            {
                CallSuccess();
            }
            else
            {
                Purchase();
            }
        }
        else
        {
            NotificationPanelController.Instance.DestroyLoading();
            SceneNavigation.Instance.GoToRegister(true);
        }
    }

    void Purchase()
    {
        // CallSuccess is subscribed before buying and removes itself once it has run, or here when
        // the purchase fails.
        PurchaseHandler.Instance.onSubscriptionChange += CallSuccess;

        // The failure callback closes the loading panel and shows a try-again-later error.
        PurchaseHandler.Instance.BuySubscription(_selectedSubscription.Item, null, () =>
        {
            PurchaseHandler.Instance.onSubscriptionChange -= CallSuccess;
            StopCoroutine("#IAP# BuySubscription Fail");
            NotificationPanelController.Instance.DestroyLoading();
            NotificationPanelController.Instance.DisplayError(() =>
            {
            }, errorType: ErrorPanel.Type.TryAgainLater);
        });
    }

    void CallSuccess()
    {
        NotificationPanelController.Instance.DestroyLoading();

        // In the RegisterObligatory scene, success navigates onward and OnSuccess is not invoked.
        if (SceneManager.GetActiveScene().name == "RegisterObligatory")
        {
            SceneNavigation.Instance.GoToConditional();
        }
        else
        {
            OnSuccess?.Invoke();
        }

        PurchaseHandler.Instance.onSubscriptionChange -= CallSuccess;
    }

    /// <summary>
    /// Both the back button and cancel close the loading panel before reporting OnClose.
    /// </summary>
    public void OnCancel()
    {
        NotificationPanelController.Instance.DestroyLoading();
        OnClose?.Invoke();
    }
}
