using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using LansaTo.Example;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class ThrowingGamesTests
{
    public ThrowingGamesTests() => TestApp.Reset();

    static readonly Vector3 BalloonSpot = new Vector3(0, -4, 0);

    /// <summary>Ten ducks (every third a flower) on the conveyor, and a water balloon to throw.</summary>
    static void BuildDucks()
    {
        GameParts.Clock();
        GameParts.Score();
        var row = Obj("Ducks", new Vector3(0, 2, 0), null).AddComponent<DuckContainer>();
        for (int i = 0; i < 10; i++)
        {
            var duck = Obj("Duck" + i, row.transform, typeof(SpriteRenderer), typeof(AudioSource));
            duck.AddComponent<BoxCollider2D>().Box(1.5f, 1.5f);
            duck.GetComponent<SpriteRenderer>().sprite = Sprite("duck");
            duck.AddComponent<DuckController>().Set("wasShotSprite", Sprite("shot")).myType = i % 3 == 2 ? DuckController.Type.Flower : DuckController.Type.Duck;
        }
        var balloon = Obj("WaterBalloon", BalloonSpot, null, typeof(SpriteRenderer), typeof(AudioSource));
        balloon.AddComponent<CircleCollider2D>().isTrigger = true;
        balloon.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        balloon.AddComponent<WaterBalloonController>().Set("waterSplash", Particles("Water")).Set("_ballonSplash", Particles("Splash"));
        Add<ShootTheDuckManager>("Manager").Set("duckContainers", new List<DuckContainer> { row }).Set("_victoryCanvas", GameParts.Victory()).Set("backButton", Obj("Back"));
    }

    [Fact]
    public void ThrownBalloonsScoreOnDucksAndTheClockEndsTheRoundWithStars()
    {
        Load("ShootTheDuck", BuildDucks);
        var victory = Find<VictoryCanvasController>();
        var balloon = Find<WaterBalloonController>();
        void Throw(Vector3 at) => Drag(BalloonSpot, at - new Vector3(0, 0.5f, 0));
        DuckController InSight(DuckController.Type type) => Object.FindObjectsOfType<DuckController>()
            .First(d => d.myType == type && d.IsVisible && !(d.ShotDown && type == DuckController.Type.Duck) && Mathf.Abs(d.transform.position.x) < 5);
        void BackInHand() => TestApp.RunUntil(() => balloon.transform.position == BalloonSpot && balloon.GetComponent<Collider2D>().enabled, 200);
        Assert.Equal("0/10", Points);
        Assert.False(victory.IsOpen);

        // Five throws at ducks in sight score (aimed ahead of the moving row); each splash brings the balloon back.
        for (int n = 1; n <= 5; n++)
        {
            var duck = InSight(DuckController.Type.Duck);
            Throw(duck.transform.position + new Vector3(0.5f, 0, 0));
            TestApp.RunUntil(() => Points == n + "/10", 50);
            Assert.True(duck.ShotDown && duck.GetComponent<SpriteRenderer>().sprite.name == "shot");
            BackInHand();
        }

        // A throw into the sky misses; a flower is no duck.
        Throw(new Vector3(3, -1, 0));
        BackInHand();
        Throw(InSight(DuckController.Type.Flower).transform.position + new Vector3(0.5f, 0, 0));
        BackInHand();
        Assert.Equal("5/10", Points);

        // Sixty seconds after the start the round ends: half of the ducks is two stars.
        TestApp.RunUntil(() => victory.IsOpen, 3100);
        Assert.InRange(Time.time, 59.9f, 60.2f);
        Assert.Equal(2, victory.Stars());
        Assert.Null(GameObject.Find("Back"));
        Assert.Empty(Exceptions);
    }

    /// <summary>The character walking between two spots, and three pies coming to the table.</summary>
    static void BuildPies()
    {
        GameParts.Clock();
        var score = GameParts.Score();
        var character = Obj("Character", new Vector3(0, 2, 0), null);
        character.tag = "Player";
        var face = character.AddComponent<CircleCollider2D>();
        face.radius = 1;
        character.AddComponent<PieFaceCharMovement>().Set("positions", new List<Vector2> { new Vector2(-0.5f, 2), new Vector2(0.5f, 2) });
        var handler = Add<PieHandler>("Pies");
        foreach (var x in new[] { -3.19f, 1.31f, 5.81f })
        {
            var pie = Obj("Pie", new Vector3(x, -6, 0), handler.transform, typeof(SpriteRenderer), typeof(AudioSource), typeof(CircleCollider2D));
            Particles("Splash", pie.transform);
            var controller = pie.AddComponent<PieController>().Set("canvasScore", score).Set("playerCol", face);
            (controller.pieAnimSheet, controller.mySpot) = (Enumerable.Range(0, 5).Select(i => Sprite("pie" + i)).ToList(), new Vector2(x, -2.75f));
            handler.pies.Add(pie);
        }
        Add<PieGameManager>("Manager").Set("_victoryWindow", GameParts.Victory()).Set("_buttonBack", Obj("Back")).Set("canvasScore", score)
            .Set("character", character.GetComponent<PieFaceCharMovement>());
    }

    [Fact]
    public void PiesThatHitTheCharacterScoreAndTheClockEndsTheRoundWithMedals()
    {
        Load("PieGame", BuildPies);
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
        Assert.Empty(Exceptions);
    }
}
