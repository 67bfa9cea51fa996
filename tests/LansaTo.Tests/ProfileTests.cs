/*
 * Checks that profiles made, picked, edited and removed in the profile manager change the
 * signed-in user's list, reach the server and are saved locally. ServerProfiles reads the server's
 * list as sorted name:picture strings, so a test can wait until the server matches what the
 * screens did. Row finds a manager row by profile name. The first test seeds one profile on the
 * server through another login before signing in. The second test checks that removing an unknown
 * profile id reports a 404 failure rather than success.
 */
using System.Linq;
using LansaTo.API;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.AccountScreens;
using Kind = LoginInputField.Type;

namespace LansaTo.Tests
{
    public class ProfileTests
    {
        public ProfileTests() => TestApp.Reset();

        static UserForm User => GameManagerSingleton.Instance.User;

        /// <summary>
        /// Sorting the name:picture strings makes the comparison independent of the order in which
        /// the server returns profiles.
        /// </summary>
        static string[] ServerProfiles() =>
            JObject.Parse(Server("GET", "user/profiles/" + User.UserId, token: User.IdToken))["profiles"]
                .Select(p => (string)p["name"] + ":" + (int)p["picture"]).OrderBy(p => p).ToArray();

        static ProfileSelectionButton Row(string name) =>
            ShellApp.Find<Transform>("Rows").GetComponentsInChildren<ProfileSelectionButton>().First(r => r.profile.Name == name);

        [Fact]
        public void ProfilesAreCreatedSelectedEditedAndRemovedAndSynced()
        {
            Server("POST", "user/profiles", new { profiles = new[] { new { name = "Ana", age = 5, picture = 0, active = true } } }, LoginElsewhere("familia@lansato.test"));
            LogIn("familia@lansato.test");
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
            EngineHost.RunFor(0.2f);
            ShellApp.Navigate(() => ShellApp.Find<Button>("ProfileButton").onClick.Invoke(), "ProfileManager");
            Assert.True(Shown("ManagerCanvas"));

            Press("ManagerCanvas", "Add");
            Field("ProfileCreationCanvas", Kind.ProfileName).SimulateTyping("Beto");
            // Confirming before an age is entered creates nothing, so the user still holds only
            // the seeded profile.
            Press("ProfileCreationCanvas", "Confirm");
            Assert.Single(User.Profiles);
            Field("ProfileCreationCanvas", Kind.ProfileAge).SimulateTyping("7");
            Press("ProfileCreationCanvas", "Avatar");
            Press("PictureCanvas", "Hippo");
            Press("ProfileCreationCanvas", "Confirm");
            WaitPopup("registerProfileSucessfull_message");
            Assert.Equal(("Beto", 7, EvvaRo.Profile.Picture.Hippo), (User.ActiveProfile.Name, User.ActiveProfile.Age, User.ActiveProfile.PictureEnum));
            // The server shows the Hippo picture as 1 in name:picture form, beside the seeded
            // profile's 0.
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Ana:0", "Beto:1" }));
            TestApp.RunUntil(() => Shown("ManagerCanvas") && ShellApp.Find<Transform>("Rows").childCount == 2);
            EngineHost.Step();

            Row("Ana").button.onClick.Invoke();
            Assert.Equal("Ana", User.ActiveProfile.Name);

            // Beto was made on this device: the app holds it without the id the server gave it.
            Row("Beto").editButton.onClick.Invoke();
            // Editing a profile goes through the parental gate before the edit screen fills in the
            // name.
            ShellApp.AnswerGate(true);
            Assert.Equal("Beto", Field("ProfileEditCanvas", Kind.ProfileName).text);
            Field("ProfileEditCanvas", Kind.ProfileName).text = "Betinho";
            Press("ProfileEditCanvas", "Avatar");
            Press("PictureEditCanvas", "Dog");
            Press("ProfileEditCanvas", "Confirm");
            WaitPopup("editedProfileSucessfull_message");
            // After the edit, the server holds the new name with picture 7, which is how Dog
            // appears in name:picture form.
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Ana:0", "Betinho:7" }));
            TestApp.RunUntil(() => Shown("ManagerCanvas"));

            Row("Ana").deleteButton.onClick.Invoke();
            ShellApp.AnswerGate(true);
            // The removal is checked after three engine frames, both in the user's profile list
            // and in the number of rows.
            EngineHost.Run(3);
            Assert.Equal(new[] { "Betinho" }, User.Profiles.Select(p => p.Name));
            Assert.Equal(1, ShellApp.Find<Transform>("Rows").childCount);
            ShellApp.Navigate(() => Press("ManagerCanvas", "Quit"), "Main");
            // Removing the profile that was active leaves the edited one active, so the profile
            // button on Main shows its Dog picture.
            Assert.Equal("Dog", ShellApp.Find<Transform>("ProfileButton").Find("Pressed").GetComponent<Image>().sprite?.name);
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Betinho:7" }));

            // Reading the user back from PlayerPrefs checks the local save, not only the user held
            // in memory.
            var saved = UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(("Betinho", EvvaRo.Profile.Picture.Dog), (saved.Profiles.Single().Name, saved.ActiveProfile.PictureEnum));
        }

        [Fact]
        public void RemovingAProfileTheServerDoesNotHoldFails()
        {
            LogIn("familia@lansato.test");
            EvvaRo.Response failure = null;
            // A profile id the server does not hold must reach the failure callback. The success
            // callback fails the test outright.
            LansaTo.Network.WebServices.Instance.RemoveUserProfile(new EvvaRo.Profile { UserId = User.UserId, Id = "nenhum" },
                () => Assert.Fail("reported as removed"), r => failure = r);
            TestApp.RunUntil(() => failure != null);
            Assert.Equal(404, failure.ErrorCode);
        }
    }
}
