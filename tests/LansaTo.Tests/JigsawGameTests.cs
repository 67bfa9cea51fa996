/*
 * Drives the jigsaw game end to end through the app shell. The tutorial is tapped away and a theme
 * button deals a four-piece puzzle. One piece is dropped on a tile with another tag and must
 * spring back. Then every piece is dropped on the tile sharing its tag, which wins the round.
 * After the victory, Next must deal nine pieces, and Back must return to the theme window with no
 * pieces left. Pieces and tiles are paired only by Unity tag.
 */
using System.Linq;
using Firebase.Analytics;
using LansaTo.JigsawGame;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class JigsawGameTests
{
    public JigsawGameTests() => TestApp.Reset();

    /// <summary>
    /// Plays a whole drag in one go: it begins at the piece's screen point, moves to the target's
    /// screen point and releases there.
    /// </summary>
    static void Drag(Piece piece, Component target)
    {
        piece.transformGesture.BeginDrag(ScreenOf(piece));
        piece.transformGesture.DragTo(ScreenOf(target));
        piece.transformGesture.EndDrag();
    }

    /// <summary>
    /// Single throws unless exactly one component of type T carries the tag, so a missing or
    /// duplicated tag fails the test here.
    /// </summary>
    static T Tagged<T>(string tag) where T : Component => Object.FindObjectsOfType<T>().Single(c => c.CompareTag(tag));

    [Fact]
    public void TutorialThenThemePuzzleWrongDropStaysLooseAllPlacedWinsTheGridGrowsAndBackGoesToTheThemes()
    {
        OpenThroughApp("JigsawGame");
        var (tutorial, victory, back) = (TestApp.Find<JigsawTutorialController>(), TestApp.Find<VictoryCanvasController>(), ShellApp.Find<Button>("BackButton").gameObject);
        var (selection, blocker) = (ShellApp.Find<Transform>("ThemeSelection").gameObject, tutorial.blockThemeSelection);
        Assert.Equal((true, true), (blocker.activeSelf, tutorial.background.activeSelf));
        TapThrough(tutorial);
        Assert.Equal((false, true), (blocker.activeSelf, selection.activeSelf));

        ShellApp.Find<Button>("PP").onClick.Invoke();  // a theme button
        TestApp.RunUntil(() => !selection.activeSelf, 200);
        Assert.Contains(FirebaseAnalytics.Calls, c => c.ToString().Contains("Game_Theme") && c.ToString().Contains("PP"));
        var pieces = Object.FindObjectsOfType<Piece>();
        Assert.Equal((4, 4), (pieces.Length, Object.FindObjectsOfType<BackgroundPiece>().Length));
        var block = new MaterialPropertyBlock();
        pieces[0].pieceRenderer.GetPropertyBlock(block);
        Assert.StartsWith("pp_illustration-", block.GetTexture("_MainTex").name);

        var a1 = Tagged<Piece>("A1");
        var wrongTile = Tagged<BackgroundPiece>("A2");
        Drag(a1, wrongTile);
        // The wrong drop is checked twice: the scale after 0.3 s, then the settled state after 0.9
        // s more.
        EngineHost.RunFor(0.3f);
        Assert.Equal(3f, a1.transform.localScale.x, 3);  // let go at once: never smaller than its size
        EngineHost.RunFor(0.9f);
        // After 1.2 s in all, the piece can be dragged again, the wrong tile still accepts drops,
        // and the piece's last one-shot is the wrong-drop clip.
        Assert.Equal((true, true, "piece_wrong"), (a1.transformGesture.enabled, wrongTile.ColliderEnabled, a1.GetComponent<AudioSource>().OneShots.Last().name));
        Assert.Equal(Vector3.one * 3, a1.transform.localScale);  // back to its size

        foreach (var piece in pieces)
        {
            // Each tile is looked up by its piece's tag, so this loop also requires exactly one
            // tile per tag.
            var tile = Tagged<BackgroundPiece>(piece.tag);
            Drag(piece, tile);
            Assert.Equal((false, false, "piece_right"), (piece.transformGesture.enabled, tile.ColliderEnabled, piece.GetComponent<AudioSource>().OneShots.Last().name));
            // Compared as Vector2, so only x and y must match and depth is left out.
            Assert.Equal((Vector2)tile.transform.position, (Vector2)piece.transform.position);
        }
        TestApp.RunUntil(() => victory.IsOpen, 200);
        Assert.False(back.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Piece>());

        ShellApp.Find<Button>("Next").onClick.Invoke();  // the grid grows
        // Next closes the victory canvas and deals nine pieces on nine tiles, up from four.
        Assert.Equal((false, 9, 9), (victory.IsOpen, Object.FindObjectsOfType<Piece>().Length, Object.FindObjectsOfType<BackgroundPiece>().Length));
        back.GetComponent<Button>().onClick.Invoke();  // back during a round: the theme window again
        // Back during a round shows the theme selection again and removes every piece.
        Assert.Equal((true, 0), (selection.activeSelf, Object.FindObjectsOfType<Piece>().Length));
        Assert.Empty(EngineHost.Exceptions);
    }
}
