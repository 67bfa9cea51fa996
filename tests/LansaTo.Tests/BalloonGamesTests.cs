using System.Collections.Generic;
using System.Linq;
using LansaTo.BalloonGame;
using LansaTo.ClickerGame;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class BalloonGamesTests
{
    public BalloonGamesTests() => TestApp.Reset();

    [Fact]
    public void PoppingBalloonsScoresWhileTheCameraRisesForSixtySeconds()
    {
        Singleton<SceneNavigation>.Instance.SceneParameters = new Dictionary<string, bool> { ["no-scripts"] = true };
        Load("BalloonGame");
        Assert.True(MainSceneOverrideController.IsNoScripts);
        var (camera, manager) = (Camera.main.transform, Find<BalloonContainerManager>());
        TestApp.RunUntil(() => manager.gameObject.activeInHierarchy, 150);  // when the camera's intro ends
        Run(300);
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
        Assert.True(GameObject.Find("BackButton") == null && GameObject.Find("BalloonClock") == null);
        Assert.InRange(camera.position.y, 27.9f, 28.2f);
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void EachPumpInflatesTheChosenBalloonUntilItBurstsAndTheChoiceComesBack()
    {
        Load("ClickerGame");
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
        Assert.Empty(Exceptions);
    }
}
