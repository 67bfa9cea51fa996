using System.Linq;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class ShapeGameTests
{
    public ShapeGameTests() => TestApp.Reset();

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
    public void ShapesDroppedIntoTheMatchingOpenBinFillItUntilAllBinsAreFullAndTheNextLevelOpensTwoAtATime()
    {
        PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("ShapeGame"), 1);
        Load("ShapeGame");
        var bins = Object.FindObjectsOfType<ShapeDepositController>();
        var victory = Find<VictoryCanvasController>();
        TestApp.RunUntil(() => bins.Count(b => b.Active) == 1, 10);

        // A shape dropped on a bin of another type, or on a closed bin of its type, is refused.
        Drop(b => b.Active, sameType: false);
        Drop(b => !b.Active);
        Assert.Equal(0, bins.Sum(b => b.CollectedShapes));

        // The open bin takes its own shapes until it is full, and then another bin opens (never more than the level's).
        int open = 1;
        void FillAll()
        {
            while (!victory.IsOpen)
            {
                var (bin, before) = Drop(b => b.Active && !b.IsFilled);
                Assert.True(bin.CollectedShapes == before + 1 || !bin.Active);
                Assert.InRange(bins.Count(b => b.Active && !b.IsFilled), 0, open);
            }
            Assert.All(bins, b => Assert.True(b.IsFilled));
            Assert.Equal(3, victory.Stars());
        }
        FillAll();
        Assert.Null(GameObject.Find("BackButton"));

        // Played again, level 1: the conveyor moves again, all five bins are back and two are open at a time.
        victory.transform.Find("AgainButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.False(victory.IsOpen);
        Assert.All(bins, b => Assert.Equal((0, 7f), (b.CollectedShapes, b.GetComponentInChildren<UnityEngine.UI.Slider>().maxValue)));
        Assert.Equal(2, bins.Count(b => b.Active));
        // The last round's timer is gone: the bins change only after the full eight seconds.
        var opened = bins.Where(b => b.Active).ToArray();
        RunFor(7.5f);
        Assert.Equal(opened, bins.Where(b => b.Active));
        open = 2;
        FillAll();

        // From level 4 a shape crosses the conveyor a little faster, not in under a second.
        var shape = Find<ShapeController>();
        shape.InitGame(4);
        shape.MoveInTrack();
        RunFor(1f);
        Assert.InRange(shape.transform.position.x, -3f, -1f);

        // A round ended through the end flag ends once.
        var manager = Find<ShapeGameManager>();
        manager.end = true;
        Run(5);
        Assert.Equal((false, 3), (manager.end, manager.Get<int>("level")));
        Assert.Empty(Exceptions);
    }
}
