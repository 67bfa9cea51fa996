/*
 * Tests moving between scenes through SceneNavigation and the back key. It covers the Games button
 * and back, and back handling under a loading overlay and with a confirmation panel open. It also
 * covers throttling of rapid requests, scene parameters, asset bundle unloading, loading a scene
 * without switching to it, the configuration menu with its parental gate, and an animation state
 * that sends the app back.
 */
using System.Linq;
using TMPro;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class NavigationTests
    {
        public NavigationTests() => TestApp.Reset();

        static SceneNavigation Nav => SceneNavigation.Instance;

        [Fact]
        public void TheGamesButtonOpensGamesAndTheBackKeyGoesBack()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => GameObject.Find("GamesButton").GetComponent<TapGesture>().Tap(), "Games");
            Assert.Equal("Main", GameManagerSingleton.Instance.LastLoadedScene);
            // Main's Ferris wheel is gone once Games is active.
            Assert.Null(GameObject.Find("FerrisWheel"));

            ShellApp.PressBack();
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
            Assert.True(ShellApp.Played(ShellApp.Sfx, "back_click"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheBackKeyFirstClosesAnOpenPanelAndIsIgnoredUnderTheLoadingOverlay()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => Nav.GoToGames(), "Games");
            var pressed = 0;
            var onBack = new UnityEvent();
            onBack.AddListener(() => pressed++);
            new GameObject("BackEvent").AddComponent<BackButtonEvent>().Set("_OnBackButtonPress", onBack).Set("_audioClip", LansaTo.Example.Shell.Clip("back_event"));

            NotificationPanelController.Instance.DisplayLoading();
            // Under the loading overlay the back key reaches no handler.
            ShellApp.PressBack();
            Assert.Equal(0, pressed);
            NotificationPanelController.Instance.DestroyLoading();

            var cancelled = false;
            NotificationPanelController.Instance.DisplayConfirmationPanel(null, () => cancelled = true);
            // With a confirmation panel open, back runs the cancel callback and closes the panel;
            // half a second later the scene is still Games.
            ShellApp.PressBack();
            Assert.True(cancelled);
            Assert.False(NotificationPanelController.Instance.ConfirmationPanelIsOpen);
            EngineHost.RunFor(0.5f);
            Assert.Equal("Games", TestApp.ActiveScene);

            ShellApp.PressBack();
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
            // The counter, still 0 under the overlay, reads 2 after the two later presses, and the
            // last press leaves Games for Main with the handler's clip.
            Assert.Equal(2, pressed);
            Assert.True(ShellApp.Played(ShellApp.Sfx, "back_event"));
        }

        [Fact]
        public void NavigationThrottlesSetsParametersUnloadsOldScenesAndHidesInactiveOnes()
        {
            ShellApp.BootToMain();
            Nav.GoToVideos(2, true);
            // Sent in the same frame as the Videos request, this one is dropped. A second later
            // Videos is active with cartoon 2 and the alternative flag set.
            Nav.GoToGames();
            EngineHost.RunFor(1f);
            Assert.Equal("Videos", TestApp.ActiveScene);
            Assert.Equal(2, GameManagerSingleton.Instance.CartoonsList.CurrentCartoonID);
            Assert.True(Nav.SceneParameters["alternative"]);

            ShellApp.Navigate(() => Nav.GoToGames(), "Games");
            // Leaving Videos unloads its scene bundle.
            Assert.DoesNotContain(AssetBundle.GetAllLoadedAssetBundles(), b => b.name == "videos-scene");
            ShellApp.Navigate(() => Nav.GoToMain(), "Main");
            // A plain GoToMain sets the alternative flag back to false, and the main-scene bundle
            // stays loaded.
            Assert.False(Nav.SceneParameters["alternative"]);
            Assert.Contains(AssetBundle.GetAllLoadedAssetBundles(), b => b.name == "main-scene");
            Assert.DoesNotContain(AssetBundle.GetAllLoadedAssetBundles(), b => b.name == "videos-scene");

            // This first call only loads Settings, so 0.2 s later Main is still active. The second
            // call switches to Settings, deactivates every root of Main and keeps Main as the last
            // loaded scene.
            Nav.GoTo("Settings", null, true);
            TestApp.RunUntil(() => SceneManager.GetSceneByName("Settings").isLoaded);
            EngineHost.RunFor(0.2f);
            Assert.Equal("Main", TestApp.ActiveScene);
            ShellApp.Navigate(() => Nav.GoTo("Settings", null, true), "Settings");
            Assert.DoesNotContain(SceneManager.GetSceneByName("Main").GetRootGameObjects(), root => root.activeSelf);
            Assert.Equal("Main", GameManagerSingleton.Instance.LastLoadedScene);

            // GoToConditional returns to Main here. After Settings is loaded again the same way,
            // GoToLoading still reaches Loading.
            ShellApp.Navigate(() => Nav.GoToConditional(), "Main");
            Nav.GoTo("Settings", null, true);
            TestApp.RunUntil(() => SceneManager.GetSceneByName("Settings").isLoaded);
            EngineHost.RunFor(0.2f);
            ShellApp.Navigate(() => Nav.GoToLoading(), "Loading");
        }

        [Fact]
        public void TheConfigMenuOpensAndItsSettingsButtonGoesThroughTheParentalGate()
        {
            ShellApp.BootToMain();
            var menu = GameObject.Find("ConfigMenu");
            ShellApp.Find<Button>("ConfigButton").onClick.Invoke();
            Assert.True(menu.GetComponent<Animator>().GetBool("OpenMenuConf"));
            Assert.True(ShellApp.Played(menu.GetComponent<AudioSource>(), "menu_open"));
            // Left alone, the menu sets its close flag within 5.5 s.
            EngineHost.RunFor(5.5f);
            Assert.True(menu.GetComponent<Animator>().GetBool("CloseMenuConf"));

            ShellApp.Find<Button>("SettingsButton").onClick.Invoke();
            Assert.True(NotificationPanelController.Instance.SecurityPanelIsOpen);
            // A right answer closes the security panel, and the Settings scene follows.
            ShellApp.AnswerGate(true);
            Assert.False(NotificationPanelController.Instance.SecurityPanelIsOpen);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Settings");
        }

        [Fact]
        public void AWrongGateAnswerKeepsTheProfileButtonFromRegistering()
        {
            ShellApp.BootToMain();
            ShellApp.Find<Button>("ProfileButton").onClick.Invoke();
            // A wrong answer keeps the panel open with the failure message, and Main stays active.
            // The next right answer opens Register with the alternative flag off.
            ShellApp.AnswerGate(false);
            Assert.True(NotificationPanelController.Instance.SecurityPanelIsOpen);
            Assert.Equal(L10N.Get("failedToAnswerQuestion_message"), ShellApp.Find<TextMeshProUGUI>("Explanation").text);
            EngineHost.RunFor(1f);
            Assert.Equal("Main", TestApp.ActiveScene);

            ShellApp.AnswerGate(true);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Register");
            Assert.False(Nav.SceneParameters["alternative"]);
        }

        [Fact]
        public void AnEndingAnimationStateGoesBack()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => Nav.GoToGames(), "Games");
            // Exiting the state with a null animator, a default state info and layer 0 is enough
            // to send Games back to Main.
            ScriptableObject.CreateInstance<StateMachineScene>().OnStateExit(null, default, 0);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }
    }
}
