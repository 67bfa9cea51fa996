/*
 * Plays the word game scene through simulated drags. Letter tiles are dragged onto the row of word
 * letters: a wrong or empty drop sends a tile back, and a matching drop completes both letters.
 * Completing every letter shows the victory panel, and its Next button deals a fresh word.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests;

public class WordTilesTests
{
    public WordTilesTests() => TestApp.Reset();

    /// <summary>
    /// Collects the LetterBehavior components under the named row in hierarchy order, so indexes
    /// follow the letters as they read; for example, the deposit row reads C, A, S, A.
    /// </summary>
    static List<LetterBehavior> Row(string name) => ShellApp.Find<Transform>(name).GetComponentsInChildren<LetterBehavior>().ToList();

    /// <summary>
    /// Drags from the tile's own position to the given point, then steps one frame so the drop's
    /// result is in place before the caller asserts.
    /// </summary>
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
        Kit.Load("WordGame");
        EngineHost.Step();
        var (tiles, deposit) = (Row("Container"), Row("Deposit"));
        var (victory, back) = (TestApp.Find<VictoryCanvasController>().gameObject, TestApp.Find<ButtonGoToScene>().gameObject);
        Assert.Equal("CASA", string.Concat(deposit.Select(t => t.letter.text)));
        Assert.Equal("AACS", string.Concat(tiles.Select(t => t.letter.text)));
        Assert.All(deposit, t => Assert.False(t.gesture.enabled));
        Assert.False(victory.activeSelf);

        var c = tiles[2];
        var start = c.transform.position;
        Drop(c, deposit[1].transform.position);  // C on A
        // A refused tile goes back to its starting x and y, with z set to 10.
        Assert.Equal(new Vector3(start.x, start.y, 10), c.transform.position);
        Assert.Equal(LetterBehavior.Type.Interactible, c.myType);
        Assert.Equal(LetterBehavior.Type.Static, deposit[1].myType);
        Drop(c, new Vector3(100, 900, 0));  // on nothing
        Assert.Equal((start.x, start.y), (c.transform.position.x, c.transform.position.y));
        Drop(tiles[0], tiles[1].transform.position);  // an A on the other A: not a word letter, both stay to place
        Assert.Equal((LetterBehavior.Type.Interactible, LetterBehavior.Type.Interactible, "A"), (tiles[0].myType, tiles[1].myType, tiles[1].letter.text));

        foreach (var tile in tiles)
        {
            // First picks the first match that is still Static. Tiles run A, A, C, S, so the first
            // A fills deposit[1]; the second A finds that one Completed and fills deposit[3].
            var target = deposit.First(d => d.myType == LetterBehavior.Type.Static && d.letter.text == tile.letter.text);
            Drop(tile, target.transform.position);
            Assert.Equal((LetterBehavior.Type.Completed, LetterBehavior.Type.Completed), (tile.myType, target.myType));
            Assert.Equal(Color.green, target.bg.color);
            Assert.False(tile.gesture.enabled);
        }
        Assert.True(victory.activeSelf);
        Assert.False(back.activeSelf);
        ShellApp.Find<UnityEngine.UI.Button>("Next").onClick.Invoke();  // a new word
        // After Next, the victory panel hides, the back button returns, and four single-letter
        // Static word letters are waiting again.
        Assert.Equal((false, true, 4), (victory.activeSelf, back.activeSelf, deposit.Count(d => d.myType == LetterBehavior.Type.Static && d.letter.text.Length == 1)));
        Assert.All(tiles, t => Assert.True(t.gesture.enabled));
        Assert.Empty(EngineHost.Exceptions);
    }
}
