/*
 * Exercises the main menu's Ferris wheel and its scenery. Eight cabin slots get cartoon IDs in
 * repeating order. A cabin's tap gesture only works once its window animation is in the opened
 * state, and tapping it opens the Videos scene for that cartoon with its season pictures. Further
 * tests cover menu sprite names that match no cartoon, a cabin taking a new cartoon as the wheel
 * turns, and the Main scene loaded alone with its background, night overlay, roller coaster,
 * version label and baby mode.
 */
using System;
using System.Linq;
using LansaTo.Example;
using LansaTo.Loader;
using TMPro;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class MainMenuTests
    {
        public MainMenuTests() => TestApp.Reset();

        static CabinButton Cabin(int slot) => ShellApp.Find<CabinButton>("Cabin_" + slot);

        /// <summary>
        /// Forces the animator into the opened-window state and steps one frame; the tests below
        /// rely on this to enable the cabin's tap gesture.
        /// </summary>
        static void OpenWindow(CabinButton cabin)
        {
            cabin.animator.Play(CabinButton.WINDOW_OPENED_STATE);
            EngineHost.Step();
        }

        [Fact]
        public void TheWheelShowsTheCartoonsAndACabinTappedOpensItsVideos()
        {
            ShellApp.BootToMain();
            var cabins = Enumerable.Range(0, 8).Select(Cabin).ToArray();
            // With two cartoons the eight slots alternate 1, 2; with three, as in a later test,
            // they cycle 1, 2, 3, 1, 2, 3, 1, 2.
            Assert.Equal(new[] { 1, 2, 1, 2, 1, 2, 1, 2 }, cabins.Select(c => c.CartoonID));
            Assert.Equal(new[] { "turma-do-lago_menu", "estrelinhas_menu" }, cabins.Take(2).Select(c => c.cartoonButton.SpriteRenderer.sprite.name));
            Assert.Equal(new Color(46 / 255f, 139 / 255f, 87 / 255f, 1), cabins[0].transform.Find("Seat").GetComponent<SpriteRenderer>().color);
            Assert.Equal(new[] { false, true }, cabins.Take(2).Select(c => c.FreeSign.gameObject.activeSelf));
            // Only the first three slots start in view.
            Assert.Equal(new[] { true, true, true, false }, cabins.Take(4).Select(c => c.IsVisible));

            var tap = cabins[1].Tap;
            // Before the window opens the tap gesture is off, although the open trigger is already
            // set on the animator.
            Assert.False(tap.enabled);
            Assert.Contains(CabinButton.WINDOW_OPEN_TRIGGER, cabins[1].animator.TriggersSet);
            OpenWindow(cabins[1]);
            ShellApp.Navigate(() => tap.Tap(), "Videos");
            Assert.Equal(2, GameManagerSingleton.Instance.CartoonsList.CurrentCartoonID);
            // The tapped cartoon is stored both as the current cartoon and as the ID the wheel
            // starts from.
            Assert.Equal(2, GameManagerSingleton.Instance.firstCabinId);
            SeasonsShowTheirPictures("estrelinhas");

            ShellApp.Navigate(() => VideoScreens.Tap(ShellApp.Find<Button>("BackButton").gameObject), "Main");
            // Back on Main the wheel starts from cartoon 2, so slot 0 now holds 2 and slot 1 holds
            // 1.
            Assert.Equal(new[] { 2, 1 }, new[] { Cabin(0).CartoonID, Cabin(1).CartoonID });
            OpenWindow(Cabin(1));
            ShellApp.Navigate(() => Cabin(1).Tap.Tap(), "Videos");
            VideoScreens.Tap(SeasonsShowTheirPictures("turma-do-lago").Thumbnails[1].gameObject);
            // Gives the season change time to load the section image and the episode thumbnails
            // checked below.
            EngineHost.Run(5);
            Assert.Equal("turma-do-lago_lago-t2_season_section", ShellApp.Find<Image>("VideosSection").sprite.name);
            Assert.Equal("turma-do-lago_lago-t2_lago-t2-e1", VideoScreens.Tile(1004).transform.Find("Thumb").GetComponent<Image>().sprite.name);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// Waits for the second season thumbnail's sprite. It then requires each of the first two
        /// thumbnails to be named from the cartoon key, the season key and season_thumbnail, joined
        /// by underscores.
        /// </summary>
        static SeasonManager SeasonsShowTheirPictures(string cartoon)
        {
            var seasons = TestApp.Find<SeasonManager>();
            TestApp.RunUntil(() => seasons.Thumbnails[1].ImageThumb.sprite != null, 100);
            Assert.All(seasons.Thumbnails.Take(2), t => Assert.Equal(cartoon + "_" + t.SeasonInfo.Key + "_season_thumbnail", t.ImageThumb.sprite.name));
            return seasons;
        }

        [Fact]
        public void MenuSpritesNamedForNoCartoonLeaveTheCabinsTheirSprites()
        {
            ShellApp.BootToSplash();
            // Adds two menu sprite names, frame and shadow, that belong to no cartoon before Main
            // loads; cabin 1 must still show estrelinhas_menu.
            System.IO.File.AppendAllText(PathUtil.Instance.GetDocumentFilePath("cartoons-menu"), "frame\nshadow\n");
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");
            Assert.Equal("estrelinhas_menu", Cabin(1).cartoonButton.SpriteRenderer.sprite.name);
        }

        [Fact]
        public void AsTheWheelTurnsTheCabinBehindTheOneComingIntoViewTakesTheNextCartoon()
        {
            ShellApp.BootToSplash();
            var extra = new EvvaRo.Cartoon { Id = 3, Key = "terceiro", Title = "Terceiro", Enabled = true, sortOrder = 3, Seasons = new EvvaRo.Season[0] };
            // A third enabled cartoon with no seasons joins the loaded list before Main builds the
            // wheel.
            GameManagerSingleton.Instance.CartoonsList.Cartoons.Add(extra);
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");
            Assert.Equal(new[] { 1, 2, 3, 1, 2, 3, 1, 2 }, Enumerable.Range(0, 8).Select(slot => Cabin(slot).CartoonID));

            TestApp.RunUntil(() => Cabin(3).IsVisible, 2000);
            Assert.False(Cabin(3).Tap.enabled);
            OpenWindow(Cabin(3));
            Assert.True(Cabin(3).Tap.enabled);
            // Worked case: when slot 7, holding cartoon 2, comes into view, slot 0 has left view.
            // Slot 0 takes the next ID, 3, with no sprite yet. Slot 1 still holds 1 once slot 0 is
            // back in view.
            TestApp.RunUntil(() => Cabin(7).IsVisible, 5000);
            Assert.False(Cabin(0).IsVisible);
            Assert.Equal(3, Cabin(0).CartoonID);
            Assert.Null(Cabin(0).cartoonButton.SpriteRenderer.sprite);
            TestApp.RunUntil(() => Cabin(0).IsVisible, 2000);
            Assert.Equal(1, Cabin(1).CartoonID);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheMainMenuSceneryRunsOnItsOwn()
        {
            // Loads Main directly, without the boot and navigation path the other tests use.
            Shell.RegisterScenes();
            SceneManager.BuildScenes.Add("Main");
            SceneManager.LoadScene("Main");
            EngineHost.Run(2);

            var background = GameObject.Find("Background").GetComponent<Image>();
            EngineHost.RunFor(1.1f);
            Assert.Equal("park_morning", background.sprite.name);
            EngineHost.RunFor(30f);
            Assert.Equal("park_afternoon", background.sprite.name);
            // The night sprite follows the local clock: enabled from 19:00 through 05:59 and
            // disabled otherwise.
            var hour = DateTime.Now.Hour;
            Assert.Equal(hour >= 19 || hour <= 5, GameObject.Find("Night").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(2, GameObject.Find("RollerCoaster").GetComponent<Animator>().TriggersSet.Count(t => t == "isRiding"));
            Assert.Equal(4, GameObject.Find("RollerCoasterCars").GetComponent<AudioSource>().OneShots.Count);
            Assert.Equal(5f, Camera.main.orthographicSize);
            Assert.Equal(Application.version + LansaTo.Network.WebServices.DisplayVersionType, GameObject.Find("Version").GetComponent<Text>().text);

            var baby = ShellApp.Find<BabyModeButton>("BabyModeButton");
            // A long press turns baby mode on. Reloading Main shows the on sprite again, so the
            // setting outlives the scene.
            baby.GetComponent<LongPressGesture>().LongPress();
            Assert.True(GameManagerSingleton.Instance.IsEnabledBabyMode);
            Assert.Equal("baby_on", baby.GetComponent<Image>().overrideSprite.name);
            Assert.Equal(L10N.Get("deactivateBabyMode_message"), ShellApp.Find<TextMeshProUGUI>("BabyModeInfo").text);
            SceneManager.LoadScene("Main");
            EngineHost.Run(2);
            Assert.Equal("baby_on", ShellApp.Find<Image>("BabyModeButton").overrideSprite.name);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
