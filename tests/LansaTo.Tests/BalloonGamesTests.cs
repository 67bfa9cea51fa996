using System.Collections.Generic;
using System.Linq;
using LansaTo.BalloonGame;
using LansaTo.ClickerGame;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class BalloonGamesTests
{
    public BalloonGamesTests() => TestApp.Reset();

    /// <summary>The main menu's scenery without its scripts, a camera that rises, and rows of balloons with their HUD.</summary>
    static void BuildBalloonPop()
    {
        Add<MainSceneOverrideController>("Override");
        var hud = Obj("Hud");
        var clock = Obj("Clock", hud.transform);
        var camera = Camera.main.gameObject;
        camera.AddComponent<Animator>();
        var balloons = Obj("Balloons");
        for (int i = 0; i < 6; i++)
        {
            var balloon = Obj("Balloon" + i, new Vector3(-5 + 2 * i, -6, 0), balloons.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(AudioSource));
            Particles("Pop", balloon.transform);
            balloon.AddComponent<LoadingBalloonController>();
        }
        var cameraController = camera.AddComponent<BalloonGameCameraController>().Set("balloonContainers", balloons).Set("hudCanvas", hud).Set("_game", true);
        var manager = balloons.AddComponent<BalloonContainerManager>().Set("timerImage", Image("Fill", clock.transform)).Set("timerPointer", Obj("Hand", clock.transform, typeof(RectTransform)).transform)
            .Set("victoryWindow", Obj("Victory")).Set("cameraController", cameraController).Set("_clock", clock);
        (manager.pointsBoard, manager.pointsBoardAdded, manager.mainBackBtn) = (Text("Points", hud.transform), Text("Added", hud.transform), Obj("Back"));
        balloons.SetActive(false);
        hud.SetActive(false);
    }

    [Fact]
    public void PoppingBalloonsScoresWhileTheCameraRisesForSixtySeconds()
    {
        Singleton<SceneNavigation>.Instance.SceneParameters = new Dictionary<string, bool> { ["no-scripts"] = true };
        Load("BalloonGame", BuildBalloonPop);
        Assert.True(MainSceneOverrideController.IsNoScripts);
        var camera = Camera.main.transform;
        camera.GetComponent<BalloonGameCameraController>().StartGame();
        Run(300);
        var manager = Find<BalloonContainerManager>();
        var balloons = Object.FindObjectsOfType<LoadingBalloonController>();
        void Pop() => balloons.First(b => b.GetComponent<SpriteRenderer>().enabled).GetComponent<TapGesture>().Tap();

        // Nothing counts and the clock stands still until the first pop.
        Assert.Equal((0, 60f, 0f), (manager.missed, manager.timeLeft, camera.position.y));
        Pop();
        Pop();
        Step();
        Assert.Equal(("2", "1"), (manager.pointsBoard.text, manager.pointsBoardAdded.text));

        // Balloons left alone float away as misses; the camera climbs with the clock.
        TestApp.RunUntil(() => manager.missed > 0, 600);
        Pop();
        RunFor(30);
        Assert.Equal(28 * (60 - manager.timeLeft) / 60, camera.position.y, 2);
        TestApp.RunUntil(() => manager.gameEnded, 1600);
        Assert.Equal(3, manager.points);
        Assert.True(manager.Get<GameObject>("victoryWindow").activeSelf);
        Assert.True(GameObject.Find("Back") == null && GameObject.Find("Clock") == null);
        Assert.InRange(camera.position.y, 27.9f, 28.2f);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void EachPumpInflatesTheBalloonUntilItBurstsAndANewOneComes()
    {
        Load("ClickerGame", () =>
        {
            var game = Add<PumpControl>("Game", null, typeof(AudioSource));
            Obj("Choice", game.transform, typeof(SpriteRenderer), typeof(TapGesture)).AddComponent<BalloonButton>().mySprites = Enumerable.Range(0, 4).Select(n => Sprite("b" + n)).ToList();
            (game.balloon, game.pump, game.handler) = (Obj("Balloon", null, typeof(SpriteRenderer)).AddComponent<BalloonController>(), Obj("Pump", null, typeof(TapGesture)), Obj("Handler"));
            (game.airpumping, game.puff) = (Particles("Air"), Particles("Puff"));
        });
        var control = Find<PumpControl>();
        var (balloon, pump, choice) = (control.balloon.transform, control.pump.GetComponent<TapGesture>(), Find<BalloonButton>());
        var exploded = 0;
        control.balloon.OnExploded += () => exploded++;
        pump.Tap();
        Assert.Equal(Vector3.one, balloon.localScale);

        // Once a balloon is chosen each pump inflates it, it shrinks between pumps, and pumped fast it bursts.
        choice.GetComponent<TapGesture>().Tap();
        Assert.False(control.handler.activeSelf);
        pump.Tap();
        RunFor(0.5f);
        Assert.InRange(balloon.localScale.x, 0.85f, 0.9f);
        for (int i = 0; i < 6; i++) { pump.Tap(); Step(); }
        Assert.Equal((0, choice.secondSprite), (exploded, control.balloon.GetComponent<SpriteRenderer>().sprite));
        pump.Tap();
        Step();
        Assert.True(exploded == 1 && control.puff.isPlaying);

        // A second later the choice is back for a new balloon, and the pump waits for it.
        RunFor(1.1f);
        var size = balloon.localScale;
        pump.Tap();
        Assert.True(control.handler.activeSelf && balloon.localScale == size);
        choice.GetComponent<TapGesture>().Tap();
        Assert.Equal(1, control.balloon.GetComponent<SpriteRenderer>().color.a);

        // The carousel version: the pump bursts the front balloon and then stops; a swipe brings the next one to fill.
        Load("ClickerCarousel", () =>
        {
            var carousel = Obj("Carousel");
            for (int i = 0; i < 4; i++)
            {
                var b = Obj("Balloon" + i, Obj("Seat" + i, carousel.transform).transform, typeof(SpriteRenderer)).AddComponent<NewBalloonController>();
                (b.transform.localScale, b.normalBalloon, b.fatBalloon) = (Vector3.one * 0.8f, Sprite("normal"), Sprite("fat" + i));
            }
            var controller = Add<ClickerCarouselController>("Controller").Set("_carousel", carousel.transform).Set("_btnContainer", Obj("Buttons").transform);
            (controller.BalloonContainer, controller.NormalSprites, controller.FatSprites) = (new List<NewBalloonController>(), Enumerable.Repeat(Sprite("n"), 6).ToList(), Enumerable.Repeat(Sprite("f"), 6).ToList());
            controller.airpump = Add<AirPumpControl>("AirPump", null, typeof(AudioSource));
            (controller.airpump.puff, controller.airpump.controller) = (Particles("Puff"), controller);
        });
        var (air, controller) = (Find<AirPumpControl>(), Find<ClickerCarouselController>());
        for (int i = 0; i < 7; i++) air.PumpingAir();
        Step();
        air.PumpingAir();
        Assert.True(!controller.BalloonContainer[0].gameObject.activeSelf && air.BalloonExploded && air.puff.isPlaying);
        Assert.Equal(0.8f, controller.BalloonContainer[0].transform.localScale.x, 3);
        Drag(new Vector3(-3, 0, 0), new Vector3(3, 0, 0));
        Assert.True(controller.BalloonIndex == 1 && !air.BalloonExploded);
        for (int i = 0; i < 4; i++) air.PumpingAir();
        Step();
        Assert.Equal("fat1", controller.BalloonContainer[1].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Exceptions);
    }
}
