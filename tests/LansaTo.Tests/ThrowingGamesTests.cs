using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LansaTo.Example;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class ThrowingGamesTests
{
    public ThrowingGamesTests() => TestApp.Reset();

    [Fact]
    public void ThrownBalloonsScoreOnDucksAndTheRoundEndsWhenAllAreHitOrWithTheClock()
    {
        Load("ShootTheDuckGame");
        var victory = Find<VictoryCanvasController>();
        var row = Find<DuckContainer>();
        // The row keeps moving, a spot (2.25 apart) to each duck.
        void Moving()
        {
            var before = row.controllers.Select(d => d.transform.position.x).ToArray();
            RunFor(3f);
            var spots = row.controllers.Select(d => Mathf.RoundToInt(d.transform.position.x / 2.25f)).Distinct().Count();
            Assert.Equal((row.controllers.Count, true), (spots, row.controllers.Select(d => d.transform.position.x).ToArray().Where((x, i) => x != before[i]).Any()));
        }
        // The round starts behind the tutorial; the tutorial's end starts it over.
        RunFor(2f);
        GameScenes.TapThrough(Find<ShootTheDuckGameTutorialController>());
        Moving();
        var balloon = Find<WaterBalloonController>();
        var spot = ActionGames.WaterBalloonSpot;
        void Throw(Vector3 at) => Drag(spot, at - new Vector3(0, 0.5f, 0));
        DuckController InSight(DuckController.Type type)
        {
            DuckController target = null;
            TestApp.RunUntil(() => (target = Object.FindObjectsOfType<DuckController>().FirstOrDefault(d => d.myType == type && d.IsVisible
                && !(d.ShotDown && type == DuckController.Type.Duck) && Mathf.Abs(d.transform.position.x) < 5)) != null, 800);
            return target;
        }
        void BackInHand() => TestApp.RunUntil(() => balloon.transform.position == spot && balloon.GetComponent<Collider2D>().enabled, 200);
        Assert.Equal("0/7", Points);  // ten in the queue, three of them flowers
        Assert.False(victory.IsOpen || row.AllShotDown);

        // A throw into the sky misses; a flower is no duck.
        Throw(new Vector3(3, -1, 0));
        BackInHand();
        Throw(InSight(DuckController.Type.Flower).transform.position + new Vector3(0.5f, 0, 0));
        BackInHand();
        Assert.Equal("0/7", Points);

        // Throws at ducks in sight score (aimed ahead of the moving row); the last duck ends the round at once, three stars.
        for (int n = 1; n <= 7; n++)
        {
            var duck = InSight(DuckController.Type.Duck);
            Throw(duck.transform.position + new Vector3(0.5f, 0, 0));
            TestApp.RunUntil(() => Points == n + "/7", 50);
            Assert.True(duck.ShotDown && duck.GetComponent<SpriteRenderer>().sprite.name == "duck_shot");
            BackInHand();
        }
        Assert.True(victory.IsOpen && Time.time < 60 && row.AllShotDown);
        Assert.Equal(3, victory.Stars());
        Assert.Null(GameObject.Find("BackButton"));

        // Played again at the next level, twelve in the queue; sixty seconds without a hit end it with no star.
        victory.transform.Find("AgainButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(("0/8", false), (Points, victory.IsOpen));
        var start = Time.time;
        Moving();
        TestApp.RunUntil(() => victory.IsOpen, 3100);
        Assert.InRange(Time.time - start, 59.9f, 60.2f);
        Assert.Equal(0, victory.Stars());
        Assert.Empty(Exceptions);
    }

    [Fact]
    public void PiesThatHitTheCharacterScoreTheClockEndsTheRoundWithMedalsAndItCanBePlayedAgain()
    {
        GameScenes.OpenThroughApp("PieGame");
        var character = Find<PieFaceCharMovement>().transform;
        var victory = Find<VictoryCanvasController>();
        var pies = Object.FindObjectsOfType<PieController>();
        PieController OnTable() { PieController pie = null; TestApp.RunUntil(() => (pie = pies.FirstOrDefault(p => (Vector2)p.transform.position == p.mySpot)) != null, 200); return pie; }

        for (int hits = 1; hits <= 20; hits++)
        {
            Drag(OnTable().transform.position, character.position);
            TestApp.RunUntil(() => CanvasScore.canvas.score == hits, 40);
        }
        Assert.NotEqual(new Vector3(0, 2, 0), character.position);

        // A pie thrown past the character flies away without a point and comes back to the table.
        var missed = OnTable();
        Drag(missed.transform.position, new Vector3(6, 3, 0));
        TestApp.RunUntil(() => (Vector2)missed.transform.position == missed.mySpot, 300);
        Assert.Equal(20, CanvasScore.canvas.score);

        // At sixty seconds the round ends: 20 to 29 hits win two medals, and pies no longer fly.
        TestApp.RunUntil(() => victory.IsOpen, 3100);
        Assert.Equal(2, victory.Stars());
        var last = OnTable();
        Drag(last.transform.position, character.position);
        Run(50);
        Assert.Equal((Vector2)last.transform.position, last.mySpot);

        // Played again, the scene starts over.
        victory.transform.Find("AgainButton").GetComponent<Button>().onClick.Invoke();
        TestApp.RunUntil(() => victory == null && Find<VictoryCanvasController>() is var again && again != null && !again.IsOpen, 300);
        Assert.Equal((0, "PieGame"), (CanvasScore.canvas.score, ActiveScene));
        Assert.Empty(Exceptions);
    }
}
