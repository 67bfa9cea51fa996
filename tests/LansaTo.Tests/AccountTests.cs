using System.Linq;
using LansaTo.API;
using LansaTo.Network;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.AccountScreens;

namespace LansaTo.Tests
{
    public class AccountTests
    {
        public AccountTests()
        {
            TestApp.Reset();
            Online();
        }

        static UserForm User => GameManagerSingleton.Instance.User;

        [Fact]
        public void RegisterCreatesTheAccountAndLogsIntoIt()
        {
            var scene = LoginScene.Build();
            scene.Flow.ToRegister();
            scene.RegisterEmail.SimulateTyping("nova@lansato.test");
            scene.RegisterPassword.SimulateTyping("segredo1");
            scene.RegisterName.SimulateTyping("Nova Família");
            scene.RegisterBirthday.SimulateTyping("03/02/1991");
            scene.Flow.RegisterConditionalNavigation();

            WaitPopup("loginSucessfully_message");
            Assert.Equal("Nova Família", User.Information.name);
            Assert.Equal("1991-02-03", (string)JObject.Parse(Server("POST", "user/get", new { email = "nova@lansato.test" }, User.IdToken))["data"]["user"]["Birthday"]);
            TestApp.RunUntil(() => scene.FirstProfile.gameObject.activeSelf);

            scene.Flow.ToProfileCreation();
            scene.ProfileName.SimulateTyping("Lia");
            scene.ProfileAge.SimulateTyping("3");
            scene.Flow.ToProfilePicture();
            EngineHost.Step();
            scene.Hippo.onClick.Invoke();
            scene.Flow.ToProfileConfirmation();
            WaitPopup("registerProfileSucessfull_message");
            Assert.Equal(("Lia", 3, EvvaRo.Profile.Picture.Hippo), (User.ActiveProfile.Name, User.ActiveProfile.Age, User.ActiveProfile.PictureEnum));
            TestApp.RunUntil(() => Server("GET", "user/profiles/" + User.UserId, token: User.IdToken).Contains("\"name\":\"Lia\""));
        }

        [Fact]
        public void RegisterRefusesAnEmptyFieldAnExistingAccountAndNoInternet()
        {
            var scene = LoginScene.Build();
            scene.Flow.ToRegister();
            scene.RegisterEmail.SimulateTyping("familia@lansato.test");
            scene.RegisterPassword.SimulateTyping(Password);
            scene.RegisterBirthday.SimulateTyping("03/02/1991");
            scene.Flow.RegisterConditionalNavigation();
            EngineHost.Run(100);
            Assert.True(scene.Register.gameObject.activeSelf);
            Assert.Null(Popup);

            scene.RegisterName.SimulateTyping("Família");
            scene.Flow.RegisterConditionalNavigation();
            WaitPopup("accountAlreadyExist_message");
            Assert.True(scene.Login.gameObject.activeSelf);
            Assert.Null(User);

            StandInServer.Online = false;
            scene.Flow.ToRegister();
            scene.Flow.RegisterConditionalNavigation();
            TestApp.RunUntil(() => GameObject.Find("ErrorPanel") != null);
        }

        [Fact]
        public void LoginSavesTheUserItsSettingsAndProfilesAndRegistersTheDevice()
        {
            Server("POST", "user/profiles", new { profiles = new[] { new { name = "Ana", age = 5, picture = 2, active = true } } }, LoginElsewhere("familia@lansato.test"));

            var scene = LogIn("familia@lansato.test");

            TestApp.RunUntil(() => Popup == "Olá, Família Silva! Boas-vindas ao Lansato!");
            var saved = UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(("user-familia", "Ana", EvvaRo.Profile.Picture.Rabbit), (saved.UserId, saved.ActiveProfile.Name, saved.ActiveProfile.PictureEnum));
            Assert.NotNull(GameManagerSingleton.Instance.PlayerPrefsUserSettings);
            var devices = JObject.Parse(Server("POST", "user/devices-list", new { email = "familia@lansato.test" }, User.IdToken))["data"];
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)devices[0]["DeviceId"]["S"]);
        }

        [Theory]
        [InlineData("familia@lansato.test", "senha errada", "wrongPassword_message")]
        [InlineData("pendente@lansato.test", Password, "userNotConfirmed_message")]
        [InlineData("lotado@lansato.test", Password, "devicesLimit_message")]
        public void LoginRefusesWithItsReason(string email, string password, string message)
        {
            var scene = LoginScene.Build();
            scene.Flow.ToLogin();
            scene.LoginEmail.SimulateTyping(email);
            scene.LoginPassword.SimulateTyping(password);
            scene.Flow.LoginConditionalNavigation();

            WaitPopup(message);
            Assert.Null(User);
            Assert.Equal("", scene.LoginPassword.text);
        }
            [Fact]
        public void FacebookLoginSendsTheTokenMadeHereAndLogsIn()
        {
            var scene = LoginScene.Build();
            LoginManager.Instance.FacebookLogin();

            TestApp.RunUntil(() => Popup == "Olá, Família Facebook! Boas-vindas ao Lansato!");
            Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, PlayerPrefs.GetString("AUTH_TOKEN_FB"));
            Assert.Equal("facebook@lansato.test", User.Email);
            Assert.Contains("\"status\":true", Server("POST", "user/get", new { email = User.Email }, User.IdToken));
            TestApp.RunUntil(() => scene.FirstProfile.gameObject.activeSelf);
        }

        [Fact]
        public void LostPasswordSendsTheRecoveryOrSaysTheAccountIsUnknown()
        {
            var scene = LoginScene.Build();
            scene.Flow.ToRecoverPassword();
            scene.RecoverEmail.SimulateTyping("ninguem@lansato.test");
            scene.Flow.RecoverPasswordConfirm();
            WaitPopup("userNotFound_message");

            scene.RecoverEmail.text = "familia@lansato.test";
            scene.Flow.RecoverPasswordConfirm();
            WaitPopup("recoverPassword_message");
            TestApp.RunUntil(() => scene.Login.gameObject.activeSelf);
        }

        [Fact]
        public void GuestEntryNeedsAnAdultBirthday()
        {
            var scene = LoginScene.Build();
            scene.Flow.ToAgeConfirm();
            scene.AgeBirthday.SimulateTyping("01/01/2015");
            scene.Flow.AgeConfirmNavigation();
            EngineHost.Run(50);
            Assert.Null(User);

            scene.AgeBirthday.text = "01/01/1980";
            scene.Flow.AgeConfirmNavigation();
            WaitPopup("loginSucessfully_message");
            Assert.Equal("Não registrado", UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY)).Information.name);
            Assert.False(User.IsComplete);
        }

        [Fact]
        public void LogoutFromTheSettingsEndsTheSessionAndForgetsTheUser()
        {
            LogIn("familia@lansato.test");
            var token = User.IdToken;
            Text loggedAs = null;
            SettingsButtonController logout = null;
            EngineHost.Build(() =>
            {
                var settings = new GameObject("Settings").AddComponent<SettingsCanvasManager>();
                loggedAs = Child<Text>(settings.transform, "LoggedAs");
                settings.Set("loggedUserText", loggedAs);
                logout = Child<Button>(Child<Image>(settings.transform, "LogoutRow").transform, "Logout").gameObject.AddComponent<SettingsButtonController>();
                logout.myType = SettingsButtonController.Type.Logout;
            });
            EngineHost.Step();
            Assert.Equal("familia@lansato.test", loggedAs.text);

            logout.GetComponent<Button>().onClick.Invoke();
            Click("ConfirmationPanel", "Confirm");

            WaitPopup("confirmedLogout_message");
            Assert.Null(User);
            Assert.Equal("", PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(L10N.Get("unregisteredUser_message"), loggedAs.text);
            Assert.False(logout.transform.parent.gameObject.activeSelf);
            Assert.Contains("\"errorCode\":401", Server("POST", "user/get", new { email = "familia@lansato.test" }, token));
            Assert.Contains("\"data\":[]", Server("POST", "user/devices-list", new { email = "familia@lansato.test" }, LoginElsewhere("familia@lansato.test")));
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedAndTheCallSentAgain()
        {
            LogIn("familia@lansato.test");
            var expired = User.IdToken;
            StandInServer.ExpireTokens();

            WebServices.Instance.UpdateUserProfiles(new System.Collections.Generic.List<EvvaRo.Profile> { new EvvaRo.Profile { Name = "Bia", Age = 4 } });

            TestApp.RunUntil(() => User.IdToken != expired);
            TestApp.RunUntil(() => Server("GET", "user/profiles/user-familia", token: User.IdToken).Contains("Bia"));
        }

        [Fact]
        public void ADeviceNoLongerListedIsLoggedOut()
        {
            LogIn("familia@lansato.test");
            Server("POST", "user/logout", new { email = "familia@lansato.test", deviceId = SystemInfo.deviceUniqueIdentifier }, LoginElsewhere("familia@lansato.test"));

            GameManagerSingleton.Instance.CheckDevicesList();

            TestApp.RunUntil(() => User == null);
            Assert.Null(UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY)));
        }
    }
}
