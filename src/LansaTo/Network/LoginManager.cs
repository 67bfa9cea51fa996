using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvvaRo;
using Facebook.Unity;
using LansaTo.API;
using UnityEngine;

namespace LansaTo.Network
{
    /// <summary>
    /// Holds the account and the profile being entered on the forms and runs the account calls for the screens:
    /// register, log in (e-mail and password, or Facebook), recover the password, log out and sync the settings.
    /// A login makes the account the current user, with its settings and profiles, saved to PlayerPrefs; a refused
    /// login shows why.
    /// </summary>
    public class LoginManager : Singleton<LoginManager>
    {
        public Profile newProfile;

        public UserForm TempUser { get; set; } = new UserForm();

        private string _facebookId;

        protected override void ConfigureClass() { }

        /// <summary>
        /// Creates the account, then logs into it, so the first profile can be made at once.
        /// </summary>
        public void TryRegister(UserForm form, Action<bool> onResult, Action<RegisterError> onError)
        {
            WebServices.Instance.UserRegister(form, response => TryLogin(form, onResult), onError);
        }

        public void TryLogin(UserForm form, Action<bool> onResult)
        {
            if (string.IsNullOrEmpty(form.FBToken))
            {
                WebServices.Instance.UserLogin(form.Email, form.Password, (response, error) =>
                {
                    if (error == WebServices.WebServicesException.None)
                        SaveUser(form, response.User, response.IdToken, response.AccessToken, response.RefreshToken, response.UserSettings, response.UserProfiles);
                    else
                        Refuse(error);
                    onResult(error == WebServices.WebServicesException.None);
                });
                return;
            }

            WebServices.Instance.FacebookLogin(_facebookId, form.FBToken, form, response =>
            {
                var data = response.Data;
                WebServices.Instance.UpdateRequestHeader(data.IdToken);
                WebServices.Instance.RegisterDevice(data.User.Email, () =>
                {
                    SaveUser(form, data.User, data.IdToken, data.AccessToken, data.RefreshToken, data.Settings, data.Profiles);
                    onResult(true);
                }, failure =>
                {
                    Refuse(WebServices.WebServicesException.ExceededUsers);
                    onResult(false);
                });
            }, failure =>
            {
                Refuse(WebServices.WebServicesException.NotAuthorizedException);
                onResult(false);
            });
        }

        /// <summary>
        /// Facebook button: logs in to Facebook, reads the person's name and e-mail, then runs the login flow with
        /// the Facebook token.
        /// </summary>
        public void FacebookLogin()
        {
            FB.Init(() => FB.LogInWithReadPermissions(new[] { "public_profile", "email" }, login =>
            {
                if (login.Cancelled || login.AccessToken == null)
                    return;

                FB.API("me?fields=id,name,email", HttpMethod.GET, me =>
                {
                    _facebookId = login.AccessToken.UserId;
                    TempUser.FBToken = login.AccessToken.TokenString;
                    TempUser.Email = me.ResultDictionary["email"] as string;
                    TempUser.Information = new UserInformation(me.ResultDictionary["name"] as string, "", "");
                    LoginRegisterScreenFlow.Instance.LoginConditionalNavigation(true, true);
                });
            }));
        }

        private void SaveUser(UserForm form, User user, string idToken, string accessToken, string refreshToken, UserSettings settings, List<Profile> profiles)
        {
            form.UserId = user.Id;
            form.Email = user.Email;
            form.IdToken = idToken;
            form.AccessToken = accessToken;
            form.RefreshToken = refreshToken;
            form.PremiumAccount = user.Authorized;
            form.Verified = user.Verified;
            form.ItemId = user.ItemId;
            form.Information = new UserInformation(user.Name, user.Gender, user.Birthday);
            form.Profiles = profiles ?? new List<Profile>();
            form.ActiveProfile = form.Profiles.FirstOrDefault(p => p.Active);

            GameManagerSingleton.Instance.SavePlayerPrefsUserForm(form);
            if (settings != null)
            {
                GameManagerSingleton.Instance.UserSettings = settings;
            }
            GameManagerSingleton.Instance.SavePlayerPrefsUserSettings(GameManagerSingleton.Instance.UserSettings);
        }

        private static void Refuse(WebServices.WebServicesException error)
        {
            string message;
            switch (error)
            {
                case WebServices.WebServicesException.UserNotFoundException: message = "userNotFound_message"; break;
                case WebServices.WebServicesException.NotAuthorizedException: message = "wrongPassword_message"; break;
                case WebServices.WebServicesException.UserNotConfirmedException: message = "userNotConfirmed_message"; break;
                case WebServices.WebServicesException.ExceededUsers: message = "devicesLimit_message"; break;
                default: message = "noInternet_message"; break;
            }
            NotificationPanelController.Instance.DisplayPopupError(L10N.Get(message));
        }

        /// <summary>
        /// Sends the recovery of the password of the e-mail on the recover form, then goes back to the login.
        /// </summary>
        public void RecoverPassword()
        {
            NotificationPanelController.Instance.DisplayLoading();
            WebServices.Instance.UserLostPassword(TempUser.Email, () =>
            {
                NotificationPanelController.Instance.DestroyLoading();
                NotificationPanelController.Instance.DisplayPopupError(L10N.Get("recoverPassword_message"), LoginRegisterScreenFlow.Instance.ToLogin);
            }, message =>
            {
                NotificationPanelController.Instance.DestroyLoading();
                NotificationPanelController.Instance.DisplayPopupError(L10N.Get(message.Contains("UserNotFound") ? "userNotFound_message" : "noInternet_message"));
            });
        }

        /// <summary>
        /// Takes the server's copy of the settings when it is the newer one, then sends the settings kept back to it.
        /// </summary>
        public IEnumerator UpdatePlatform()
        {
            var answered = false;
            WebServices.Instance.GetUserSettings(GameManagerSingleton.Instance.User.IdToken, settings =>
            {
                GameManagerSingleton.Instance.UserSettings = settings;
                answered = true;
            }, failure => answered = true);
            yield return new WaitUntil(() => answered);

            WebServices.Instance.UpdateUserSettings(GameManagerSingleton.Instance.UserSettings);
        }

        /// <summary>
        /// Ends the session on the server (which frees this device), then forgets the user on this device.
        /// </summary>
        public void Logout(Action onDone)
        {
            WebServices.Instance.Logout(() =>
            {
                GameManagerSingleton.Instance.User = null;
                PlayerPrefs.SetString(APIConfig.USER_KEY, "");
                PlayerPrefs.Save();
                WebServices.Instance.UpdateRequestHeader("");
                onDone?.Invoke();
            }, failure => NotificationPanelController.Instance.DisplayPopupError(L10N.Get("noInternet_message")));
        }
    }
}
