using LansaTo.API;
using LansaTo.Network;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.AccountScreens;
using Kind = LoginInputField.Type;

namespace LansaTo.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test and no
        /// user, pop-up or server switch carries over between them.
        /// </summary>
        public AccountTests() => TestApp.Reset();

        /// <summary>
        /// Null while nobody is logged in, which several tests assert after a refusal or a logout.
        /// </summary>
        static UserForm User => GameManagerSingleton.Instance.User;

        [Fact]
        public void RegisterCreatesTheAccountAndLogsIntoIt()
        {
            Open("Register");
            Press("LoginRegisterCanvas", "Register");
            Field("RegisterCanvas", Kind.Email).SimulateTyping("nova@lansato.test");
            Field("RegisterCanvas", Kind.Password).SimulateTyping("segredo1");
            Field("RegisterCanvas", Kind.Name).SimulateTyping("Nova Família");
            // The birthday is typed as day/month/year; the assertion on the server below expects
            // "03/02/1991" stored as "1991-02-03", so the day and month must not be swapped on the
            // way.
            Field("RegisterCanvas", Kind.Birthday).SimulateTyping("03/02/1991");
            Press("RegisterCanvas", "Confirm");

            WaitPopup("loginSucessfully_message");
            Assert.Equal("Nova Família", User.Information.name);
            Assert.Equal("1991-02-03", (string)JObject.Parse(Server("POST", "user/get", new { email = "nova@lansato.test" }, User.IdToken))["data"]["user"]["Birthday"]);
            // The first-profile screen only appears after the login from registration has
            // finished.
            TestApp.RunUntil(() => Shown("FirstProfileCanvas"));

            Press("FirstProfileCanvas", "Create");
            Field("ProfileCreationCanvas", Kind.ProfileName).SimulateTyping("Lia");
            Field("ProfileCreationCanvas", Kind.ProfileAge).SimulateTyping("3");
            Press("ProfileCreationCanvas", "Avatar");
            Press("PictureCanvas", "Hippo");
            Press("ProfileCreationCanvas", "Confirm");
            WaitPopup("registerProfileSucessfull_message");
            Assert.Equal(("Lia", 3, EvvaRo.Profile.Picture.Hippo), (User.ActiveProfile.Name, User.ActiveProfile.Age, User.ActiveProfile.PictureEnum));
            // Polled because the profile upload finishes after the local pop-up; the raw JSON text
            // is searched for the saved name.
            TestApp.RunUntil(() => Server("GET", "user/profiles/" + User.UserId, token: User.IdToken).Contains("\"name\":\"Lia\""));
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }

        [Fact]
        public void RegisterRefusesAnEmptyFieldAnExistingAccountAndNoInternet()
        {
            Open("Register");
            Press("LoginRegisterCanvas", "Register");
            Field("RegisterCanvas", Kind.Email).SimulateTyping("familia@lansato.test");
            Field("RegisterCanvas", Kind.Password).SimulateTyping(Password);
            Field("RegisterCanvas", Kind.Birthday).SimulateTyping("03/02/1991");
            Press("RegisterCanvas", "Confirm");
            // No RunUntil here: with the Name field empty the form is refused without a server
            // reply, so 100 frames are enough to show that nothing changed.
            EngineHost.Run(100);
            Assert.True(Shown("RegisterCanvas"));
            // The error marker is the child named Error under the object named Name.
            Assert.True(Part<Transform>("Name", "Error").gameObject.activeSelf);
            Assert.Null(Popup);

            // The address belongs to an existing account, so the server refuses it and the app
            // moves to the login form with no user set.
            Field("RegisterCanvas", Kind.Name).SimulateTyping("Família");
            Press("RegisterCanvas", "Confirm");
            WaitPopup("accountAlreadyExist_message");
            Assert.True(Shown("LoginCanvas"));
            Assert.Null(User);

            // With the server offline, the same filled form now fails on the connection and opens
            // ErrorPanel instead of the pop-up.
            StandInServer.Online = false;
            Press("LoginCanvas", "Back");
            Press("LoginRegisterCanvas", "Register");
            Press("RegisterCanvas", "Confirm");
            TestApp.RunUntil(() => GameObject.Find("ErrorPanel") != null);
        }

        [Fact]
        public void LoginSavesTheUserItsSettingsAndProfilesAndRegistersTheDevice()
        {
            // The profile is stored on the server through a separate login before the app logs in,
            // so the app must download it; picture 2 is expected back as Rabbit below.
            Server("POST", "user/profiles", new { profiles = new[] { new { name = "Ana", age = 5, picture = 2, active = true } } }, LoginElsewhere("familia@lansato.test"));

            LogIn("familia@lansato.test");

            TestApp.RunUntil(() => Popup == "Olá, Família Silva! Boas-vindas ao Lansato!");
            var saved = UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(("user-familia", "Ana", EvvaRo.Profile.Picture.Rabbit), (saved.UserId, saved.ActiveProfile.Name, saved.ActiveProfile.PictureEnum));
            Assert.NotNull(GameManagerSingleton.Instance.PlayerPrefsUserSettings);
            var devices = JObject.Parse(Server("POST", "user/devices-list", new { email = "familia@lansato.test" }, User.IdToken))["data"];
            // The device list answer nests each value under its type key, so the device id is read
            // from ["DeviceId"]["S"].
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)devices[0]["DeviceId"]["S"]);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }

        [Theory]
        [InlineData("familia@lansato.test", "senha errada", "wrongPassword_message")]
        [InlineData("pendente@lansato.test", Password, "userNotConfirmed_message")]
        [InlineData("lotado@lansato.test", Password, "devicesLimit_message")]
        public void LoginRefusesWithItsReason(string email, string password, string message)
        {
            ShellApp.BootToMain();
            // Only that the login form was submitted is checked here; the refusal itself shows as
            // the pop-up and the missing user.
            Assert.True(LansaTo.Example.Accounts.LogIn(email, password, 20000));

            WaitPopup(message);
            Assert.Null(User);
            // After any of the three refusals the password field is emptied.
            Assert.Equal("", Field("LoginCanvas", Kind.Password).text);
        }

        [Fact]
        public void FacebookLoginSendsTheTokenMadeHereAndLogsIn()
        {
            Open("Register");
            Press("LoginRegisterCanvas", "Facebook");

            TestApp.RunUntil(() => Popup == "Olá, Família Facebook! Boas-vindas ao Lansato!");
            // The token the SDK holds must be the one the app saved under AUTH_TOKEN_FB.
            Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, PlayerPrefs.GetString("AUTH_TOKEN_FB"));
            Assert.Equal("facebook@lansato.test", User.Email);
            Assert.Contains("\"status\":true", Server("POST", "user/get", new { email = User.Email }, User.IdToken));
            // A Facebook account enters through the first-profile screen, as a new registration
            // does.
            TestApp.RunUntil(() => Shown("FirstProfileCanvas"));
        }

        [Fact]
        public void LostPasswordSendsTheRecoveryOrSaysTheAccountIsUnknown()
        {
            Open("Register");
            Press("LoginRegisterCanvas", "Login");
            Press("LoginCanvas", "LostPassword");
            Field("RecoverCanvas", Kind.Email).SimulateTyping("ninguem@lansato.test");
            Press("RecoverCanvas", "Confirm");
            WaitPopup("userNotFound_message");

            // Assigned rather than typed so that the unknown address is replaced, not added to.
            Field("RecoverCanvas", Kind.Email).text = "familia@lansato.test";
            Press("RecoverCanvas", "Confirm");
            WaitPopup("recoverPassword_message");
            TestApp.RunUntil(() => Shown("LoginCanvas"));
        }

        [Fact]
        public void GuestEntryNeedsAnAdultBirthday()
        {
            Open("Register");
            Press("LoginRegisterCanvas", "Guest");
            Field("AgeCanvas", Kind.Birthday).SimulateTyping("01/01/2015");
            Press("AgeCanvas", "Confirm");
            // A birthday in 2015 is refused; 50 frames pass and still no user exists.
            EngineHost.Run(50);
            Assert.Null(User);

            Field("AgeCanvas", Kind.Birthday).text = "01/01/1980";
            Press("AgeCanvas", "Confirm");
            WaitPopup("loginSucessfully_message");
            Assert.Equal("Não registrado", UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY)).Information.name);
            // The guest is saved under the name "Não registrado" and counts as not complete.
            Assert.False(User.IsComplete);
        }

        [Fact]
        public void LogoutFromTheSettingsEndsTheSessionAndForgetsTheUser()
        {
            LogIn("familia@lansato.test");
            // The token is kept so it can be tried on the server after the logout.
            var token = User.IdToken;
            ShellApp.Navigate(() => SceneNavigation.Instance.GoTo("Settings"), "Settings");
            // The same Text is read again after the logout, when it shows the unregistered
            // message.
            var loggedAs = Part<Text>("Settings", "LoggedAs");
            Assert.Equal("familia@lansato.test", loggedAs.text);

            Press("LogoutRow", "Logout");
            Press("ConfirmationPanel", "Confirm");

            WaitPopup("confirmedLogout_message");
            Assert.Null(User);
            Assert.Equal("", PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(L10N.Get("unregisteredUser_message"), loggedAs.text);
            Assert.False(Shown("LogoutRow"));
            // The old token must now be refused with 401.
            Assert.Contains("\"errorCode\":401", Server("POST", "user/get", new { email = "familia@lansato.test" }, token));
            // The devices list needs a valid token, so a fresh login from outside the app reads
            // it; it must be empty once this device is logged out.
            Assert.Contains("\"data\":[]", Server("POST", "user/devices-list", new { email = "familia@lansato.test" }, LoginElsewhere("familia@lansato.test")));
        }

        [Fact]
        public void AnExpiredTokenIsRefreshedAndTheCallSentAgain()
        {
            LogIn("familia@lansato.test");
            var expired = User.IdToken;
            // The token held by the app is now stale, so the next call is answered as
            // unauthorised.
            StandInServer.ExpireTokens();

            WebServices.Instance.UpdateUserProfiles(new System.Collections.Generic.List<EvvaRo.Profile> { new EvvaRo.Profile { Name = "Bia", Age = 4 } });

            // The profile upload succeeds only if the app fetched a new token and sent the same
            // call again, as both waits show.
            TestApp.RunUntil(() => User.IdToken != expired);
            TestApp.RunUntil(() => Server("GET", "user/profiles/user-familia", token: User.IdToken).Contains("Bia"));
        }

        [Fact]
        public void ATokenRefreshWithoutNetworkReachesItsFailureCallback()
        {
            LogIn("familia@lansato.test");
            StandInServer.Online = false;
            EvvaRo.Response refresh = null;

            // The success callback fails the test; only the failure callback may run, with a
            // Response whose Status is false.
            WebServices.Instance.RefreshIdToken(null, r => Assert.Fail("refreshed"), r => refresh = r);

            TestApp.RunUntil(() => refresh != null);
            Assert.False(refresh.Status);
        }

        [Fact]
        public void AUserRowKeepsItsEmailAndTokensInTheDatabase()
        {
            var db = new SQLite4Unity3d.SQLiteConnection(Application.persistentDataPath + "/users.db", SQLite4Unity3d.SQLiteOpenFlags.Create | SQLite4Unity3d.SQLiteOpenFlags.ReadWrite);
            db.CreateTable<LansaTo.Database.Models.Users>();
            db.Insert(new LansaTo.Database.Models.Users { email = "familia@lansato.test", tokenSession = "sessao" });
            var row = db.Table<LansaTo.Database.Models.Users>().First();
            // Closed before the asserts so a failing assert does not leave the database file open.
            db.Close();
            Assert.Equal(("familia@lansato.test", "sessao"), (row.email, row.tokenSession));
        }

        [Fact]
        public void ADeviceNoLongerListedIsLoggedOut()
        {
            LogIn("familia@lansato.test");
            // The server drops this device from outside the app, with a token from a separate
            // login.
            Server("POST", "user/logout", new { email = "familia@lansato.test", deviceId = SystemInfo.deviceUniqueIdentifier }, LoginElsewhere("familia@lansato.test"));

            GameManagerSingleton.Instance.CheckDevicesList();

            TestApp.RunUntil(() => User == null);
            // The saved user text no longer parses to a user.
            Assert.Null(UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY)));
        }
    }
}
