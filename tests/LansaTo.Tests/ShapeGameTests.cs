using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LansaTo.Example;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class ShapeGameTests
{
    public ShapeGameTests() => TestApp.Reset();

    static SpriteRenderer Face(string name, Transform parent) => Add<SpriteRenderer>(name, parent);

    /// <summary>Eight shapes on the conveyor, a pool of dragged copies, five bins below, and the tutorial (already seen).</summary>
    static void Build()
    {
        var deposits = Add<ShapeDepositContainer>("Bins", null, typeof(AudioSource));
        var types = new[] { ShapeDepositController.Type.Circle, ShapeDepositController.Type.Cross, ShapeDepositController.Type.Square, ShapeDepositController.Type.Star, ShapeDepositController.Type.Triangle };
        for (int id = 0; id < 5; id++)
        {
            var bin = Obj("Bin" + types[id], new Vector3(-6 + 3 * id, -2.5f, 0), deposits.transform, typeof(SpriteRenderer));
            bin.tag = "Deposit";
            bin.AddComponent<BoxCollider2D>().Box(2, 1).isTrigger = true;
            Particles("Match", bin.transform);
            var slider = Add<Slider>("Progress", bin.transform);
            Image("Fill", slider.transform);
            var deposit = bin.AddComponent<ShapeDepositController>();
            deposit.myType = types[id];
            deposit.myId = id;
        }
        var conveyor = Add<ShapeContainer>("Conveyor");
        var pool = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            var copy = Obj("Dragged", null, typeof(SpriteRenderer), typeof(AudioSource));
            copy.AddComponent<BoxCollider2D>().isTrigger = true;
            copy.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var extra = copy.AddComponent<ExtraShapeController>();
            extra.happyFace = Face("Happy", copy.transform);
            extra.sadFace = Face("Sad", copy.transform);
            pool.Add(copy);
        }
        conveyor.Set("tempShapeList", pool);
        for (int i = 0; i < 8; i++)
        {
            var slot = Obj("Slot" + i, conveyor.transform);
            var shape = Obj("Shape", new Vector3(-3.7f, -0.33f, 0.6f), slot.transform, typeof(SpriteRenderer), typeof(AudioSource), typeof(BoxCollider2D), typeof(TapGesture));
            var controller = shape.AddComponent<ShapeController>().Set("happyFace", Face("Happy", shape.transform)).Set("sadFace", Face("Sad", shape.transform));
            controller.deposit = deposits;
            controller.shapes = Enumerable.Range(0, 5).Select(n => Sprite("shape" + n)).ToList();
            controller.happy = controller.shapes;
            controller.sad = new List<Sprite> { Sprite("sad"), Sprite("sad_triangle") };
        }
        deposits.container = conveyor;
        var manager = Add<ShapeGameManager>("Manager").Set("shapeContainer", conveyor).Set("depositContainer", deposits)
            .Set("_victoryCanvas", GameParts.Victory()).Set("buttonBack", Obj("Back"));
        var tutorial = Obj("Tutorial", null, typeof(AudioSource));
        Obj("Tap", tutorial.transform, typeof(TapGesture));
        tutorial.AddComponent<ShapeGameTutorialController>().controller = manager;
    }

    static ShapeDepositController.Type TypeOf(ShapeController shape) => (ShapeDepositController.Type)shape.Get<ShapeController.Type>("myType");

    /// <summary>Waits for a bin as picked and a shape on the conveyor of its type (or of another), taps the shape
    /// and drops it above the bin; gives the bin and its count before the drop.</summary>
    static (ShapeDepositController, int) Drop(System.Func<ShapeDepositController, bool> pick, bool sameType = true)
    {
        ShapeController shape = null;
        ShapeDepositController bin = null;
        bool OnTop(ShapeController s) => Physics2D.GetRayIntersection(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(s.transform.position))).transform == s.transform;
        TestApp.RunUntil(() => (bin = Object.FindObjectsOfType<ShapeDepositController>().FirstOrDefault(pick)) != null
            && (shape = Object.FindObjectsOfType<ShapeController>().FirstOrDefault(s => s.isVisible && OnTop(s)
                && s.transform.position.x > -3 && s.transform.position.x < 8 && (TypeOf(s) == bin.myType) == sameType)) != null, 2000);
        var before = bin.CollectedShapes;
        Press(shape.transform.position);
        Press(bin.transform.position + new Vector3(0, 1.5f, 0));
        Release(bin.transform.position + new Vector3(0, 1.5f, 0));
        TestApp.RunUntil(() => !Object.FindObjectsOfType<ExtraShapeController>().Any(), 100);
        return (bin, before);
    }

    [Fact]
    public void ShapesDroppedIntoTheMatchingOpenBinFillItUntilAllBinsAreFull()
    {
        PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("ShapeGame"), 1);
        Load("ShapeGame", Build);
        var bins = Object.FindObjectsOfType<ShapeDepositController>();
        var victory = Find<VictoryCanvasController>();
        TestApp.RunUntil(() => bins.Count(b => b.Active) == 1, 10);

        // A shape dropped on a bin of another type, or on a closed bin of its type, is refused.
        Drop(b => b.Active, sameType: false);
        Drop(b => !b.Active);
        Assert.Equal(0, bins.Sum(b => b.CollectedShapes));

        // The open bin takes its own shapes until it is full, and then another bin opens.
        while (!victory.IsOpen)
        {
            var (bin, before) = Drop(b => b.Active && !b.IsFilled);
            Assert.True(bin.CollectedShapes == before + 1 || !bin.Active);
        }
        Assert.All(bins, b => Assert.True(b.IsFilled));
        Assert.Equal(3, victory.Stars());
        Assert.Null(GameObject.Find("Back"));
        Assert.Empty(Exceptions);
    }
}
