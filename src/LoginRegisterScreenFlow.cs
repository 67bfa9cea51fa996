/*
 * Drives the login, registration, age-confirmation and profile-creation screens. Each navigation
 * method hands the screen switch to the canvas manager, or logs an error when none is assigned.
 * User input builds up in the login manager's temporary user, which is replaced with a fresh form
 * whenever the flow returns to a login screen. Login and registration run only after the internet
 * check passes, and they keep a loading indicator up during the server call. Results are routed by
 * outcome and by whether the scene was opened from the payment flow, which is read from the scene
 * parameters at start.
 */
using System;
using System.Text;
using LansaTo.Network;
using UnityEngine;

public class LoginRegisterScreenFlow : ScreenFlow
{
    /// <summary>
    /// Set by the first instance to wake. Any later instance destroys its own game object.
    /// </summary>
    public static LoginRegisterScreenFlow Instance;

    /// <summary>
    /// Holds the "alternative" scene parameter. It decides whether a finished login or profile
    /// creation leads to the videos, promotion or conditional screen instead of the main screen.
    /// </summary>
    [SerializeField] private bool requestedByPayment;
    public LoginRegisterCanvasManager canvasManager;

    private LoginManager _loginManagerInstance;

    /// <summary>
    /// Looks up the login manager singleton on first access and caches it, so it does not matter
    /// whether it existed when this flow woke.
    /// </summary>
    public LoginManager LoginManagerInstance
    {
        get
        {
            if (_loginManagerInstance == null)
            {
                _loginManagerInstance = LoginManager.Instance;
            }

            return _loginManagerInstance;
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // Only one instance of this flow may exist
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The payment flag is read before the first screen is shown, so every later branch on it
        // sees the value passed by the scene navigation.
        requestedByPayment = SceneNavigation.Instance.SceneParameters["alternative"];
        ToLoginRegister();
    }

    public void ToLoginRegister()
    {
        // Replaces the temp user first, then gives it empty information, so the screen starts with
        // no input left over from before.
        ResetTempUser();
        LoginManagerInstance.TempUser.Information = new UserInformation("", "", "");
        if (canvasManager != null)
        {
            canvasManager.ToLoginRegister();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToRegister()
    {
        if (canvasManager != null)
        {
            canvasManager.ToRegister();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    /// <summary>
    /// Registration entry point. A Facebook registration skips form validation. Otherwise the
    /// canvas manager's check still runs first, and ignoreConfirmation only overrides a failed
    /// result.
    /// </summary>
    public void RegisterConditionalNavigation(bool ignoreConfirmation = false, bool isFacebookRegister = false)
    {
        InternetManager.Instance.InternetOperationWithoutMobileData(
            () =>
            {
                var userIsValid = false;
                if (isFacebookRegister)
                {
                    userIsValid = true;
                }
                else
                {
                    userIsValid = canvasManager.ToRegisterConfirmation() || ignoreConfirmation;
                }

                if (userIsValid)
                {
                    NotificationPanelController.Instance.DisplayLoading();
                    // Sends the temp user filled in by the register screens. On success, the
                    // popup's callback moves on to first-profile creation.
                    LoginManagerInstance.TryRegister(LoginManagerInstance.TempUser,
                        registerSuccessful =>
                        {
                            if (registerSuccessful)
                            {
                                NotificationPanelController.Instance.DestroyLoading();

                                NotificationPanelController.Instance.DisplayPopupError(
                                    L10N.Get("loginSucessfully_message"), ToFirstProfile);
                            }
                            else
                            {
                                NotificationPanelController.Instance.DestroyLoading();

                                // A false success flag is handled like an existing account: the
                                // popup is shown and the user is sent to login with a reset temp
                                // user.
                                NotificationPanelController.Instance.DisplayPopupError(
                                    L10N.Get("accountAlreadyExist_message"), null);
                                ToLogin();
                            }
                        }, error =>
                        {
                            NotificationPanelController.Instance.DestroyLoading();

                            // Only UserAlreadyExist redirects to login. Internet errors and any
                            // other error show the no-internet message and leave the register
                            // screen in place.
                            switch (error)
                            {
                                case RegisterError.UserAlreadyExist:
                                    NotificationPanelController.Instance.DisplayPopupError(
                                        L10N.Get("accountAlreadyExist_message"), null);
                                    ToLogin();
                                    break;
                                case RegisterError.InternetError:
                                    NotificationPanelController.Instance.DisplayPopupError(
                                        L10N.Get("noInternet_message"), null);
                                    break;
                                default:
                                    NotificationPanelController.Instance.DisplayPopupError(
                                        L10N.Get("noInternet_message"), null);
                                    break;
                            }
                        });
                }
            }, () =>
            {
                // Offline path. The error panel's action re-runs the connectivity check and only
                // reports whether reconnection worked; the registration itself is not retried.
                NotificationPanelController.Instance.DisplayError(() =>
                {
                    Singleton<InternetManager>.Instance.InternetOperationWithoutMobileData(
                        () =>
                        {
                            NotificationPanelController.Instance.DisplayPopupError(
                                L10N.Get("reconnectedInternet_message"), null);
                        },
                        () =>
                        {
                            NotificationPanelController.Instance.DisplayPopupError(
                                L10N.Get("unableToReconnectInternet_message"), null);
                        });
                }, errorType: ErrorPanel.Type.NoInternet);
            });
    }


    public void ToAgeConfirm()
    {
        if (canvasManager != null)
        {
            canvasManager.ToAgeConfirm();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void FromAgeConfirm()
    {
        if (canvasManager != null)
        {
            canvasManager.FromAgeConfirm();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToRecoverPassword()
    {
        if (canvasManager != null)
        {
            canvasManager.ToRecoverPassword();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void RecoverPasswordConfirm()
    {
        // Recovery is requested only when the canvas manager accepts the entered data. No data is
        // passed, so the login manager works from its own state.
        if (canvasManager.ToRecoverPasswordConfirmation())
        {
            LoginManagerInstance.RecoverPassword();
        }
    }

    /// <summary>
    /// This overload keeps the input fields. The overload below can clear them, and a failed login
    /// calls it with clearInputs true. Both reset the temp user before switching screens.
    /// </summary>
    public void ToLogin()
    {
        ResetTempUser();
        if (canvasManager != null)
        {
            canvasManager.ToLogin(false);
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToLogin(bool clearInputs = false, bool isLoginWithFacebook = false)
    {
        ResetTempUser();
        if (canvasManager != null)
        {
            canvasManager.ToLogin(clearInputs);
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    /// <summary>
    /// Login entry point, with the same validation, override and connectivity rules as
    /// registration.
    /// </summary>
    public void LoginConditionalNavigation(bool ignoreConfirmation = false, bool isLoginWithFacebook = false)
    {
        InternetManager.Instance.InternetOperationWithoutMobileData(
            () =>
            {
                var userIsValid = false;
                if (isLoginWithFacebook)
                {
                    userIsValid = true;
                }
                else
                {
                    userIsValid = canvasManager.ToLoginConfirmation() || ignoreConfirmation;
                }

                if (userIsValid)
                {
                    NotificationPanelController.Instance.DisplayLoading();
                    LoginManagerInstance.TryLogin(LoginManagerInstance.TempUser, loginSuccessful =>
                    {
                        // The loading indicator is removed before branching, so every outcome
                        // starts without it.
                        NotificationPanelController.Instance.DestroyLoading();
                        if (loginSuccessful)
                        {
                            GameManagerSingleton.Instance.User = GameManagerSingleton.Instance.User;

                            // With profiles: the form is saved locally and the platform update
                            // starts. A payment-requested login then sends non-premium users to
                            // videos and premium users to the conditional screen; any other login
                            // shows a welcome popup leading to main. Without profiles, the welcome
                            // popup leads to first-profile creation.
                            if (GameManagerSingleton.Instance.User.Profiles.Count > 0)
                            {
                                Debug.Log("#Login# User already has profiles");
                                GameManagerSingleton.Instance.SavePlayerPrefsUserForm();

                                // UpdatePlatform runs as a coroutine of this component, so its
                                // lifetime is tied to this object.
                                StartCoroutine(LoginManagerInstance.UpdatePlatform());

                                if (requestedByPayment)
                                {
                                    if (!GameManagerSingleton.Instance.User.PremiumAccount)
                                    {
                                        SceneNavigation.Instance.GoToVideos();
                                    }
                                    else
                                    {
                                        SceneNavigation.Instance.GoToConditional();
                                    }
                                }
                                else
                                {
                                    ShowWelcomeMessage(SceneNavigation.Instance.GoToMain);
                                }
                            }
                            else
                            {
                                Debug.Log("#Login# User has not created any profiles");

                                StartCoroutine(LoginManagerInstance.UpdatePlatform());
                                ShowWelcomeMessage(ToFirstProfile);
                            }
                        }
                        else
                        {
                            ToLogin(true, isLoginWithFacebook);
                        }
                    });
                }
            }, () =>
            {
                NotificationPanelController.Instance.DisplayError(() =>
                {
                    Singleton<InternetManager>.Instance.InternetOperationWithoutMobileData(
                        () =>
                        {
                            NotificationPanelController.Instance.DisplayPopupError(
                                L10N.Get("reconnectedInternet_message"), null);
                        },
                        () =>
                        {
                            NotificationPanelController.Instance.DisplayPopupError(
                                L10N.Get("unableToReconnectInternet_message"), null);
                        });
                }, errorType: ErrorPanel.Type.NoInternet);
            });
    }

    /// <summary>
    /// Formats the localized welcome template with the user's name as argument {0} and hands the
    /// optional action to the popup as its callback.
    /// </summary>
    private void ShowWelcomeMessage(Action action = null)
    {
        StringBuilder welcomeMessage = new StringBuilder();
        welcomeMessage.AppendFormat(L10N.Get("welcome_message"), GameManagerSingleton.Instance.User.Information.name);

        NotificationPanelController.Instance.DisplayPopupError(welcomeMessage.ToString(), action);
    }


    public void AgeConfirmNavigation()
    {
        // Guest path: once age confirmation passes, a not-registered form replaces the current
        // user, keeping the previous user's email if there was one. The form is saved locally and
        // the email is registered before moving to the conditional screen.
        if (canvasManager.AgeConfirmConfirmation())
        {
            var guestUser = new UserForm();
            guestUser.NotRegistered();
            if (GameManagerSingleton.Instance.User != null)
            {
                guestUser.Email = GameManagerSingleton.Instance.User.Email;
            }

            GameManagerSingleton.Instance.SavePlayerPrefsUserForm(guestUser);
            GameManagerSingleton.Instance.User = guestUser;

            if (GameManagerSingleton.Instance.User != null)
            {
                WebServices.Instance.RegisterEmail();
            }

            NotificationPanelController.Instance.DisplayPopupError(L10N.Get("loginSucessfully_message"),
                SceneNavigation.Instance.GoToConditional);
        }
    }

    public void ToFirstProfile()
    {
        if (canvasManager != null)
        {
            canvasManager.ToFirstProfile();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToProfileCreation()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfileCreation();

            // A profile object is created only if none is pending, so returning to this screen
            // keeps what was already entered.
            if (LoginManagerInstance.newProfile == null)
            {
                LoginManagerInstance.newProfile = new EvvaRo.Profile();
            }
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToProfilePicture()
    {
        if (canvasManager != null)
        {
            canvasManager.ToProfilePicture();
        }
        else
        {
            Debug.LogError("#Login# CanvasManager is not set");
        }
    }

    public void ToProfileConfirmation()
    {
        var user = GameManagerSingleton.Instance.User;
        var newProfile = LoginManagerInstance.newProfile;

        // Commits the pending profile once the canvas manager accepts it. The previous active
        // profile is deactivated and the new one is added and made active. The pending slot is
        // then cleared, and the user is saved locally and sent to the web service before the
        // success route.
        if (newProfile != null)
        {
            if (canvasManager.ToProfileConfirmation())
            {
                // Read from the same property as user, so the assignments below act on that user
                // form.
                var userForm = GameManagerSingleton.Instance.User;

                if (userForm.ActiveProfile != null)
                    userForm.ActiveProfile.Active = false;

                newProfile.Active = true;

                user.Profiles.Add(newProfile);
                user.ActiveProfile = newProfile;
                userForm.ActiveProfile = newProfile;
                userForm.Profiles = user.Profiles;

                Debug.LogFormat("#Login# Added new profile {0}", newProfile);
                // Cleared on the login manager, so the next creation starts a new profile.
                LoginManagerInstance.newProfile = null;

                GameManagerSingleton.Instance.SavePlayerPrefsUserForm();
                WebServices.Instance.UpdateUserProfiles();

                // A payment-requested flow shows the promotion to non-premium users and sends
                // premium users to the conditional screen. Otherwise the success popup leads to
                // main.
                if (requestedByPayment)
                {
                    if (!userForm.PremiumAccount)
                    {
                        NotificationPanelController.Instance.DisplayPromotion();
                    }
                    else
                    {
                        NotificationPanelController.Instance.DisplayPopupError(
                            L10N.Get("registerProfileSucessfull_message"), SceneNavigation.Instance.GoToConditional);
                    }
                }
                else
                {
                    NotificationPanelController.Instance.DisplayPopupError(
                        L10N.Get("registerProfileSucessfull_message"), SceneNavigation.Instance.GoToMain);
                }
            }
        }
        else
        {
            Debug.Log("#Login# New Profile is null");
        }
    }

    public bool RequestedByPayment
    {
        get { return requestedByPayment; }
    }

    public void ResetTempUser()
    {
        // Called before each return to the login screens, so credentials from an earlier attempt
        // are not reused.
        LoginManagerInstance.TempUser = new UserForm();
    }
}
