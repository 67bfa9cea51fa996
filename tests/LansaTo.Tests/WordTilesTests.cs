using System.Collections.Generic;
using System.Linq;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class WordTilesTests
{
    public WordTilesTests() => TestApp.Reset();

    GameObject victory, back;
    List<LetterBehavior> tiles, deposit;

    static List<LetterBehavior> Row(string name, int count) => Enumerable.Range(0, count).Select(i =>
    {
        var tile = Obj(name + i, GameObject.Find(name).transform, true, typeof(BoxCollider), typeof(TransformGesture), typeof(Transformer), typeof(LetterBehavior)).GetComponent<LetterBehavior>();
        tile.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        tile.bg = Add<RawImage>("Background", tile.transform);
        tile.letter = Add<Text>("Letter", tile.transform);
        return tile;
    }).ToList();

    // The word scene (a screen-space canvas, positions in pixels): four draggable tiles, four word tiles.
    void Build()
    {
        victory = Obj("Victory");
        back = Obj("Back");
        Obj("Container");
        Obj("Deposit");
        tiles = Row("Container", 4);
        deposit = Row("Deposit", 4);
        Obj("LearnToWrite").AddComponent<LearnToWriteManager>().Set("listOfWords", new List<string> { "CASA" }).Set("victoryCanvas", victory)
            .Set("backButton", back).Set("container_obj", GameObject.Find("Container").transform).Set("deposit_obj", GameObject.Find("Deposit").transform);
    }

    static void Drop(LetterBehavior tile, Vector3 at)
    {
        tile.gesture.BeginDrag(tile.transform.position);
        tile.gesture.DragTo(at);
        tile.gesture.EndDrag();
        EngineHost.Step();
    }

    [Fact]
    public void LettersDroppedOnTheSameWordLetterStayAWrongDropReturnsAllPlacedEndsTheRound()
    {
        Load("WordGame", Build);
        EngineHost.Step();
        Assert.Equal("CASA", string.Concat(deposit.Select(t => t.letter.text)));
        Assert.Equal("AACS", string.Concat(tiles.Select(t => t.letter.text)));
        Assert.All(deposit, t => Assert.False(t.gesture.enabled));
        Assert.False(victory.activeSelf);

        var c = tiles[2];
        var start = c.transform.position;
        Drop(c, deposit[1].transform.position);  // C on A
        Assert.Equal(new Vector3(start.x, start.y, 10), c.transform.position);
        Assert.Equal(LetterBehavior.Type.Interactible, c.myType);
        Assert.Equal(LetterBehavior.Type.Static, deposit[1].myType);
        Drop(c, new Vector3(100, 900, 0));  // on nothing
        Assert.Equal((start.x, start.y), (c.transform.position.x, c.transform.position.y));

        foreach (var tile in tiles)
        {
            var target = deposit.First(d => d.myType == LetterBehavior.Type.Static && d.letter.text == tile.letter.text);
            Drop(tile, target.transform.position);
            Assert.Equal((LetterBehavior.Type.Completed, LetterBehavior.Type.Completed), (tile.myType, target.myType));
            Assert.Equal(Color.green, target.bg.color);
            Assert.False(tile.gesture.enabled);
        }
        Assert.True(victory.activeSelf);
        Assert.False(back.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
