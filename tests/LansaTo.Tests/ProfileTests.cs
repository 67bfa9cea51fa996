using System.Linq;
using LansaTo.API;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.AccountScreens;
using Step = ProfileButton.Type;

namespace LansaTo.Tests
{
    public class ProfileTests
    {
        public ProfileTests()
        {
            TestApp.Reset();
            Online();
        }

        static UserForm User => GameManagerSingleton.Instance.User;

        static string[] ServerProfiles() =>
            JObject.Parse(Server("GET", "user/profiles/" + User.UserId, token: User.IdToken))["profiles"]
                .Select(p => (string)p["name"] + ":" + (int)p["picture"]).OrderBy(p => p).ToArray();

        [Fact]
        public void ProfilesAreCreatedSelectedEditedAndRemovedAndSynced()
        {
            Server("POST", "user/profiles", new { profiles = new[] { new { name = "Ana", age = 5, picture = 0, active = true } } }, LoginElsewhere("familia@lansato.test"));
            LogIn("familia@lansato.test");
            var scene = ProfileScene.Build();
            Assert.True(scene.Manager.gameObject.activeSelf);

            scene.Press(Step.ToProfileCreation);
            scene.Name.SimulateTyping("Beto");
            scene.Press(Step.ToProfileConfirmation);
            Assert.Single(User.Profiles);
            scene.Age.SimulateTyping("7");
            scene.Press(Step.ToProfilePicture);
            scene.Hippo.onClick.Invoke();
            scene.Press(Step.ToProfileConfirmation);
            WaitPopup("registerProfileSucessfull_message");
            Assert.Equal(("Beto", 7, EvvaRo.Profile.Picture.Hippo), (User.ActiveProfile.Name, User.ActiveProfile.Age, User.ActiveProfile.PictureEnum));
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Ana:0", "Beto:1" }));
            TestApp.RunUntil(() => scene.Manager.gameObject.activeSelf && scene.Rows.childCount == 2);

            scene.Row("Ana").button.onClick.Invoke();
            Assert.Equal("Ana", User.ActiveProfile.Name);

            scene.Row("Ana").editButton.onClick.Invoke();
            scene.Press(Step.ToProfileEdit);
            ShellApp.AnswerGate(true);
            Assert.Equal("Ana", scene.EditName.text);
            scene.EditName.text = "Aninha";
            scene.Press(Step.ToProfilePictureEdit);
            scene.Dog.onClick.Invoke();
            scene.Press(Step.ToProfileConfirmation);
            WaitPopup("editedProfileSucessfull_message");
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Aninha:7", "Beto:1" }));
            TestApp.RunUntil(() => scene.Manager.gameObject.activeSelf);

            scene.Row("Beto").deleteButton.onClick.Invoke();
            ShellApp.AnswerGate(true);
            EngineHost.Run(3);
            Assert.Equal(new[] { "Aninha" }, User.Profiles.Select(p => p.Name));
            Assert.Equal(1, scene.Rows.childCount);
            scene.Press(Step.Quit);
            TestApp.RunUntil(() => ServerProfiles().SequenceEqual(new[] { "Aninha:7" }));

            scene.Root.SetActive(false);
            var saved = UserForm.FromJson(PlayerPrefs.GetString(APIConfig.USER_KEY));
            Assert.Equal(("Aninha", EvvaRo.Profile.Picture.Dog), (saved.Profiles.Single().Name, saved.ActiveProfile.PictureEnum));
        }
    }
}
