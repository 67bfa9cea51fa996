/*
 * Covers the settings screen and the internet checks it relies on. The first test changes settings
 * on screen and checks that each takes effect in the game manager. It waits for baby mode to reach
 * the server, then resets the engine and checks that the choices and the signed-in user are read
 * back. The second test runs InternetManager operations on carrier data and offline, recording
 * which of three callbacks fired.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.AccountScreens;

namespace LansaTo.Tests
{
    public class SettingsTests
    {
        public SettingsTests() => TestApp.Reset();

        static GameManagerSingleton Game => GameManagerSingleton.Instance;

        [Fact]
        public void SettingsAreChangedSavedSyncedAndReadBackAtTheNextStart()
        {
            LogIn("familia@lansato.test");
            // Marking one tutorial as seen lets the test check that a confirmed reset removes that
            // PlayerPrefs key.
            var tutorialSeen = Constants.ListPrefsTutorial().First();
            PlayerPrefs.SetInt(tutorialSeen, 1);
            ShellApp.Navigate(() => SceneNavigation.Instance.GoTo("Settings"), "Settings");

            Press("Settings", "FilterContent");
            Assert.True(Shown("FilterCanvas"));
            Press("Settings", "ResetTutorial");
            Press("ConfirmationPanel", "Confirm");
            Assert.False(PlayerPrefs.HasKey(tutorialSeen));

            Part<Toggle>("Settings", "BabyMode").isOn = true;
            EngineHost.Step();
            Assert.True(Game.IsEnabledBabyMode);

            // Set twice, the sleep timer runs the time chosen last.
            Part<Toggle>("Settings", "SleepTimer").isOn = true;
            Assert.True(Shown("SleepTimeCanvas"));
            var minutes = Part<Slider>("SleepTimeCanvas", "Minutes");
            minutes.value = 2;
            Press("SleepTimeCanvas", "Confirm");
            SleepTimerTimeCanvas.Instance.Show(); // asked again, as the sleep switch asks
            minutes.value = 1;
            Press("SleepTimeCanvas", "Confirm");
            var ended = 0;
            Game.OnSleepTimerEnd += () => ended++;
            // With one minute chosen last, nothing ends within 45 s. The end event then fires
            // once, stays at one after three more frames, and the timer turns itself off.
            EngineHost.RunFor(45f);
            Assert.Equal(0, ended);
            TestApp.RunUntil(() => ended > 0);
            EngineHost.Run(3);
            Assert.Equal(1, ended);
            Assert.False(Game.IsSleepTimerEnabled);

            ShellApp.Navigate(() => Press("Settings", "Quit"), "Main");
            TestApp.RunUntil(() => (bool)JObject.Parse(Server("GET", "user/settings", token: Game.User.IdToken))["settings"]["BabyMode"]);
            Assert.Equal("Segure o botão para desativar o modo bebê.", ShellApp.Find<TextMeshProUGUI>("BabyModeInfo").text);
            // Pressing the sound button turns both music and effects off, and the checks after the
            // reset show that this choice was saved.
            ShellApp.Find<Button>("SoundButton").onClick.Invoke();

            EngineHost.Reset();
            Assert.True(Game.IsEnabledBabyMode);
            Assert.False(Game.IsEnabledBGM || Game.IsEnabledSFX);
            Assert.Equal("familia@lansato.test", Game.User.Email);
        }

        [Fact]
        public void InternetOperationsWaitForAllowedMobileData()
        {
            var said = "";
            // On carrier data, Run(false) stops at the mobile callback, while Run(true) goes
            // through to done.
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

                // Offline, even an overriding call reaches the offline callback.
                StandInServer.Online = false;
                Run(true);
                TestApp.RunUntil(() => said == "offline");
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
    }
}
