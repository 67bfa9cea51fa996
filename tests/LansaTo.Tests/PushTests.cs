/*
 * Feeds Firebase messages to the app after it boots to the splash screen and checks their effects.
 * An update-settings message turns on baby mode and drops the filters of cartoons missing from the
 * catalogue. erase-local-content deletes the content.json document. go-to-scene opens the Main
 * scene.
 */
using System.Collections.Generic;
using System.IO;
using Firebase.Messaging;
using Xunit;

namespace LansaTo.Tests
{
    public class PushTests
    {
        public PushTests() => TestApp.Reset();

        [Fact]
        public void PushMessagesApplySettingsEraseContentAndOpenAScene()
        {
            ShellApp.BootToSplash();
            var content = PathUtil.Instance.GetDocumentFilePath("content.json");
            Assert.True(File.Exists(content));
            FirebaseMessaging.DeliverToken("token-deste-aparelho");

            // Both keys travel in one message. The test waits only for baby mode before checking
            // the filters and the deleted file.
            FirebaseMessaging.DeliverMessage("lansato", new Dictionary<string, string>
            {
                ["update-settings"] = "{\"BabyMode\":true,\"Filters\":[1,2,9999],\"LastUpdate\":\"2999-01-01T00:00:00Z\"}",
                ["erase-local-content"] = "true",
            });
            TestApp.RunUntil(() => GameManagerSingleton.Instance.IsEnabledBabyMode);
            // The catalogue holds cartoons 1 and 2: only the filter of a cartoon no longer in it goes.
            Assert.Equal(new[] { 1, 2 }, GameManagerSingleton.Instance.UserSettings.VideoFilters);
            Assert.False(File.Exists(content));

            FirebaseMessaging.DeliverMessage("lansato", new Dictionary<string, string> { ["go-to-scene"] = "{\"scene\":\"Main\",\"cartoonId\":1}" }, true);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }
    }
}
