using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.AccountScreens;
using Kind = SettingsButtonController.Type;

namespace LansaTo.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            TestApp.Reset();
            Online();
        }

        static GameManagerSingleton Game => GameManagerSingleton.Instance;

        static Toggle Switch(Transform parent, SettingsToggleController.Type type)
        {
            var toggle = Child<Image>(parent, type.ToString()).gameObject.AddComponent<Toggle>();
            toggle.gameObject.AddComponent<ScrollbarController>();
            toggle.gameObject.AddComponent<SettingsToggleController>().myType = type;
            return toggle;
        }

        [Fact]
        public void SettingsAreChangedSavedSyncedAndReadBackAtTheNextStart()
        {
            LogIn("familia@lansato.test");
            var tutorialSeen = Constants.ListPrefsTutorial().First();
            PlayerPrefs.SetInt(tutorialSeen, 1);
            Canvas filters = null, sleepCanvas = null;
            Slider minutes = null;
            Toggle baby = null, sleep = null;
            var buttons = new System.Collections.Generic.Dictionary<Kind, Button>();
            EngineHost.Build(() =>
            {
                var root = new GameObject("Settings").AddComponent<SettingsCanvasManager>();
                filters = Child<Canvas>(root.transform, "Filters", false);
                root.Set("filterContentCanvas", filters).Set("loggedUserText", Child<Text>(root.transform, "LoggedAs"));
                baby = Switch(root.transform, SettingsToggleController.Type.BabyMode);
                root.gameObject.AddComponent<ControllerPanelScroolbar>().Set("babyMode", baby.GetComponent<ScrollbarController>());
                sleep = Switch(root.transform, SettingsToggleController.Type.SleepTimer);
                sleepCanvas = Child<Canvas>(root.transform, "SleepTime", false);
                minutes = Child<Image>(sleepCanvas.transform, "Minutes").gameObject.AddComponent<Slider>();
                minutes.maxValue = 60;
                new GameObject("SleepTimerTime").AddComponent<SleepTimerTimeCanvas>().Set("canvas", sleepCanvas).Set("minutes", minutes);
                foreach (var kind in new[] { Kind.FilterContent, Kind.ResetTutorial, Kind.Quit })
                {
                    buttons[kind] = Child<Button>(root.transform, kind.ToString());
                    buttons[kind].gameObject.AddComponent<SettingsButtonController>().myType = kind;
                }
            });
            EngineHost.Step();

            buttons[Kind.FilterContent].onClick.Invoke();
            Assert.True(filters.gameObject.activeSelf);
            buttons[Kind.ResetTutorial].onClick.Invoke();
            Click("ConfirmationPanel", "Confirm");
            Assert.False(PlayerPrefs.HasKey(tutorialSeen));

            baby.isOn = true;
            EngineHost.Step();
            Assert.True(Game.IsEnabledBabyMode);
            sleep.isOn = true;
            Assert.True(sleepCanvas.gameObject.activeSelf);
            minutes.value = 1;
            SleepTimerTimeCanvas.Instance.Confirm();
            var ended = false;
            Game.OnSleepTimerEnd += () => ended = true;
            EngineHost.Run(60);
            Assert.False(ended);
            TestApp.RunUntil(() => ended);
            Assert.False(Game.IsSleepTimerEnabled);

            buttons[Kind.Quit].onClick.Invoke();
            TestApp.RunUntil(() => (bool)JObject.Parse(Server("GET", "user/settings", token: Game.User.IdToken))["settings"]["BabyMode"]);

            EngineHost.Reset();
            Assert.True(Game.IsEnabledBabyMode);
            Assert.Equal("familia@lansato.test", Game.User.Email);
        }

        [Fact]
        public void InternetOperationsWaitForAllowedMobileData()
        {
            var said = "";
            void Run(bool toOverride) => InternetManager.Instance.InternetOperationWithMobileData(() => said = "done", () => said = "offline", () => said = "mobile", toOverride);

            try
            {
                Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
                Run(false);
                TestApp.RunUntil(() => said == "mobile");
                Run(true);
                TestApp.RunUntil(() => said == "done");
                InternetManager.Instance.InternetOperationWithoutMobileData(() => said = "any-network");
                TestApp.RunUntil(() => said == "any-network");

                StandInServer.Online = false;
                Run(true);
                TestApp.RunUntil(() => said == "offline");
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
    }
}
