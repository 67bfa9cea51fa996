// Test helpers: one stand-in server for the run, a data folder of its own, and a clean engine for every test.
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LansaTo.Tests
{
    public static class TestApp
    {
        static TestApp()
        {
            StandInServer.Start();
            Environment.SetEnvironmentVariable("LANSATO_API_URL", StandInServer.BaseUrl);
            Environment.SetEnvironmentVariable("LANSATO_GIFTCARD_URL", StandInServer.BaseUrl + "v1/");
            Environment.SetEnvironmentVariable("LANSATO_DATA_DIR", Path.Combine(Path.GetTempPath(), "lansato-tests-" + Environment.ProcessId));
            UnityEngine.Debug.Echo = Environment.GetEnvironmentVariable("LANSATO_TEST_LOG") == "1";
        }

        /// <summary>A fresh install: no objects, no saved files or settings, the server back to its data and on line.</summary>
        public static void Reset()
        {
            EngineHost.Reset();
            StandInServer.Reset();
            if (Directory.Exists(Application.DataRoot)) Directory.Delete(Application.DataRoot, true);
            EngineHost.Reset();
            // Static state the app keeps across scenes: the back-key handlers of objects dropped without OnDisable, flags.
            typeof(BackButtonInput).GetField("OnBackButtonDown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            LansaTo.BalloonGame.MainSceneOverrideController.IsNoScripts = false;
            GameManagerSingleton.isPlayingTutorial = false;
        }

        /// <summary>Runs frames until the condition holds, failing the test when it never does.</summary>
        public static void RunUntil(Func<bool> condition, int maxFrames = 20000) =>
            Assert.True(EngineHost.RunUntil(condition, maxFrames), "condition not met within " + maxFrames + " frames");

        public static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).FirstOrDefault();
    }
}
