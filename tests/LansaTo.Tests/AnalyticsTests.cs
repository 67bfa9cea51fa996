/*
 * Boots the app, opens a game, pauses and resumes its timer, then returns to Main, and checks the
 * calls recorded by the analytics class: the screens logged in order and the single Game_Played
 * event with its parameters.
 */
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class AnalyticsTests
    {
        public AnalyticsTests() => TestApp.Reset();

        [Fact]
        public void EveryScreenIsLoggedAndAGameLogsItsPlayTimeWithoutPauses()
        {
            ShellApp.BootToMain();
            ShellApp.Navigate(() => SceneNavigation.Instance.GoTo("MemoryGame"), "MemoryGame");
            // Ran 4.3 s, paused 3 s, ran 2 s: the expected Time of "6" means the paused seconds
            // are left out and the 6.3 s reach the event as whole seconds.
            EngineHost.RunFor(4.3f);
            GameAnalytics.Instance.PauseTimer();
            EngineHost.RunFor(3f);
            GameAnalytics.Instance.ResumeTimer();
            EngineHost.RunFor(2f);
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");

            var screens = FirebaseAnalytics.Calls.Where(c => c.Method == "SetCurrentScreen").Select(c => c.Name);
            Assert.Equal(new[] { "Loader", "Loading", "Main", "MemoryGame", "Main" }, screens);
            var played = Assert.Single(FirebaseAnalytics.Calls, c => c.Name == "Game_Played");
            string Value(string name) => played.Parameters.Single(p => p.Name == name).Value.ToString();
            Assert.Equal(("MemoryGame", "Play", "6"), (Value("Action"), Value("Label"), Value("Time")));
            Assert.Equal((L10N.Get("unregisteredUser_message"), "Not Registered", "0"), (Value("User_Email"), Value("User_Name"), Value("Is_Premium")));
            Assert.Equal(SystemInfo.deviceModel, Value("Device"));
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
