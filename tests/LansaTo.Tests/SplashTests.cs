/*
 * Boots the app through ShellApp to the splash and checks two paths. With content loaded, the
 * balloon rises and, when tapped, pops and leads to Main. With the content cleared and Loading
 * reopened, an error panel with the no-internet icon takes the balloon's place, and its Confirm
 * button loads the content again. Each test starts from TestApp.Reset in the constructor, so no
 * saved files, settings or objects carry over from an earlier test.
 */
using System.Text.RegularExpressions;
using LansaTo.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class SplashTests
    {
        public SplashTests() => TestApp.Reset();

        [Fact]
        public void TheSplashLoadsTheContentAndItsBalloonPoppedGoesToMain()
        {
            var balloon = ShellApp.BootToSplash();
            Assert.False(ShellApp.Find<Canvas>("LoadingCanvas").gameObject.activeSelf);
            Assert.Equal(2, GameManagerSingleton.Instance.CartoonsList.Cartoons.Count);
            Assert.Equal(10, GameManagerSingleton.Instance.Playlist.Videos.Count);

            // A second of frames lets the balloon rise; the check only needs it above -6, not at a
            // set height.
            EngineHost.RunFor(1f);
            Assert.True(balloon.transform.position.y > -6f);
            balloon.GetComponent<TouchScript.Gestures.TapGesture>().Tap();
            Assert.False(balloon.GetComponent<SpriteRenderer>().enabled);
            Assert.True(balloon.GetComponentInChildren<ParticleSystem>().isPlaying);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main", 200);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void WithNoContentTheSplashAsksForInternetAndTheRetryReconnects()
        {
            ShellApp.BootToSplash();
            // Clearing App.Instance.Content before reopening Loading is what sends the splash down
            // its no-content path instead of showing the balloon.
            App.Instance.Content = null;
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToLoading(), "Loading");

            var error = GameObject.Find("ErrorPanel");
            Assert.True(NotificationPanelController.Instance.ErrorPanelIsOpen);
            Assert.Equal("no_internet", error.transform.Find("Icon").GetComponent<Image>().sprite.name);
            Assert.False(error.transform.Find("Cancel").gameObject.activeSelf);
            Assert.False(TestApp.Find<LoadingBalloonButton>().gameObject.activeInHierarchy);

            error.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            var text = ShellApp.Find<Text>("LoadingText");
            // The label must reach the pattern of a non-digit text, three dots, a count over a
            // total and a percentage, such as "Abc... 3/10 (30%)", which shows the download
            // restarted.
            TestApp.RunUntil(() => Regex.IsMatch(text.text, @"^\D+\.\.\. \d+/\d+ \(\d+%\)$"));
            TestApp.RunUntil(() => TestApp.Find<LoadingBalloonButton>().gameObject.activeInHierarchy);
            Assert.NotNull(App.Instance.Content);
        }
    }
}
