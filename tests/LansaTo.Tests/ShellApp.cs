// Helpers for the app-shell tests: boot to the splash and the main menu with the shell's scenes, navigate, press keys.
using System;
using System.Linq;
using LansaTo.BalloonGame;
using LansaTo.Core;
using LansaTo.Example;
using UnityEngine;
using UnityEngine.UI;

namespace LansaTo.Tests
{
    public static class ShellApp
    {
        /// <summary>TestApp.Reset, plus the statics the shell keeps between runs (the back-key event, the flags).</summary>
        /// <summary>Boots from "Loader" to the splash and waits until the content is loaded and the balloon shown.</summary>
        public static LoadingBalloonButton BootToSplash()
        {
            Boot.InstallPackage();
            Boot.RegisterScenes();
            Shell.RegisterScenes();
            Xunit.Assert.Equal(0, Boot.Run(20000));
            TestApp.RunUntil(() => TestApp.Find<LoadingBalloonButton>() is var b && b != null && b.gameObject.activeInHierarchy);
            EngineHost.RunFor(0.2f);
            return TestApp.Find<LoadingBalloonButton>();
        }

        public static void BootToMain()
        {
            BootToSplash();
            Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");
        }

        /// <summary>Acts, runs until the scene is active, then past the navigation throttle (as a user would wait).</summary>
        public static void Navigate(Action act, string scene)
        {
            act();
            TestApp.RunUntil(() => TestApp.ActiveScene == scene);
            EngineHost.RunFor(0.2f);
        }

        public static void PressBack()
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.Escape, false);
            EngineHost.Step();
        }

        /// <summary>Picks the right answer of the parental gate's times table, or a wrong one, and submits.</summary>
        public static void AnswerGate(bool right)
        {
            var factors = Find<TMPro.TextMeshProUGUI>("Operation").text.Split(" X ").Select(int.Parse).ToArray();
            var product = (factors[0] * factors[1]).ToString();
            Find<Button>(Enumerable.Range(0, 4).Select(i => "Answer_" + i)
                .First(a => (Find<Button>(a).GetComponentInChildren<TMPro.TextMeshProUGUI>().text == product) == right)).onClick.Invoke();
            Find<Button>("Submit").onClick.Invoke();
        }

        public static T Find<T>(string name) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.name == name);

        public static bool Played(AudioSource source, string clip) => source.OneShots.Any(c => c.name == clip);

        public static AudioSource Sfx => SFXController.Instance.GetComponent<AudioSource>();
    }
}
