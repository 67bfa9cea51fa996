using System.Collections.Generic;
using System.IO;
using Firebase.Messaging;
using LansaTo.PushNotificationService;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace LansaTo.Tests
{
    public class PushTests
    {
        public PushTests()
        {
            TestApp.Reset();
            AccountScreens.Online();
        }

        [Fact]
        public void PushMessagesApplySettingsEraseContentAndOpenAScene()
        {
            EngineHost.Build(() =>
            {
                var actions = new GameObject("Push").AddComponent<PushActionController>();
                AccountScreens.Child<Transform>(actions.transform, "Handler").gameObject.AddComponent<PushNotificationHandler>().Set("_pushActionController", actions);
            });
            EngineHost.Step();
            var content = PathUtil.Instance.GetDocumentFilePath("content.json");
            File.WriteAllText(content, "{}");
            FirebaseMessaging.DeliverToken("token-deste-aparelho");

            FirebaseMessaging.DeliverMessage("lansato", new Dictionary<string, string>
            {
                ["update-settings"] = "{\"BabyMode\":true,\"Filters\":[2],\"LastUpdate\":\"2999-01-01T00:00:00Z\"}",
                ["erase-local-content"] = "true",
            });
            TestApp.RunUntil(() => GameManagerSingleton.Instance.IsEnabledBabyMode);
            Assert.Equal(new[] { 2 }, GameManagerSingleton.Instance.UserSettings.VideoFilters);
            Assert.False(File.Exists(content));

            var assets = Path.Combine(Application.dataPath, "assets");
            Directory.CreateDirectory(assets);
            File.WriteAllText(Path.Combine(assets, "main-scene"), "Assets/Scenes/Main.unity\n");
            SceneManager.Register("Main", () => { });
            FirebaseMessaging.DeliverMessage("lansato", new Dictionary<string, string> { ["go-to-scene"] = "{\"scene\":\"Main\",\"cartoonId\":1}" }, true);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }
    }
}
