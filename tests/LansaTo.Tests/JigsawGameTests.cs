using System.Linq;
using Firebase.Analytics;
using LansaTo.Example;
using LansaTo.JigsawGame;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class JigsawGameTests
{
    public JigsawGameTests() => TestApp.Reset();

    JigsawController jigsaw;
    VictoryCanvasController victory;
    JigsawTutorialController tutorial;
    GameObject selection, blocker, back;

    static Mesh Quad() => new Mesh { uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) } };

    // The JigsawGame scene: pools of nine pieces and nine tiles, the theme window under the tutorial's blocker.
    void Build()
    {
        Boot.BuildCamera();
        if (AnalyticsManager.Instance == null) Add<AnalyticsManager>("AnalyticsManager");
        Add<GameAnalytics>("GameAnalytics");
        victory = GameParts.Victory();
        selection = Obj("ThemeSelection");
        blocker = Obj("BlockThemeSelection", selection.transform);
        back = Obj("Back");
        var pieces = Obj("Pieces");
        var tiles = Obj("Tiles");
        for (int i = 0; i < 9; i++)
        {
            var piece = Obj("Piece" + i, pieces.transform, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource), typeof(BoxCollider2D),
                typeof(TransformGesture), typeof(Transformer), typeof(PieceAnimator), typeof(Piece)).GetComponent<Piece>();
            (piece.transformGesture, piece.rightSound, piece.wrongSound) = (piece.GetComponent<TransformGesture>(), Clip("right"), Clip("wrong"));
            var tile = Obj("Tile" + i, tiles.transform, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider2D), typeof(BackgroundPiece));
            foreach (var quad in new[] { piece.gameObject, tile })
                (quad.GetComponent<MeshFilter>().mesh, quad.GetComponent<BoxCollider2D>().size) = (Quad(), Vector2.one * 0.333f);
        }
        var grid = Obj("Grid").AddComponent<GridController>().Set("_backgroundPiecesContainer", tiles).Set("background", Obj("GridBackground"));
        jigsaw = Obj("Jigsaw").AddComponent<JigsawController>().Set("allPiecesContainer", pieces).Set("selectionWindow", selection)
            .Set("_victoryWindow", victory).Set("buttonBack", back).Set("controller", grid).Set("pieceCamera", Obj("PieceCamera"))
            .Set("connector", new Texture2D(8, 8)).Set("invertedConnector", new Texture2D(8, 8)).Set("wallRound", new Texture2D(8, 8)).Set("wallFlat", new Texture2D(8, 8));
        tutorial = GameParts.Tutorial<JigsawTutorialController>(selection);
        tutorial.blockThemeSelection = blocker;
    }

    static void Drag(Piece piece, Component target)
    {
        piece.transformGesture.BeginDrag(ScreenOf(piece));
        piece.transformGesture.DragTo(ScreenOf(target));
        piece.transformGesture.EndDrag();
    }

    static T Tagged<T>(string tag) where T : Component => Object.FindObjectsOfType<T>().Single(c => c.CompareTag(tag));

    [Fact]
    public void TutorialThenThemePuzzleWrongDropStaysLooseAllPlacedWinsAndTheGridGrows()
    {
        OpenThroughApp("JigsawGame", Build);
        Assert.Equal((true, true), (blocker.activeSelf, tutorial.background.activeSelf));
        TapThrough(tutorial);
        Assert.Equal((false, true), (blocker.activeSelf, selection.activeSelf));

        jigsaw.SetCurrentTheme("PP");  // a theme button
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
        EngineHost.RunFor(1.2f);
        Assert.Equal((true, true, "wrong"), (a1.transformGesture.enabled, wrongTile.ColliderEnabled, a1.GetComponent<AudioSource>().OneShots.Last().name));
        Assert.Equal(Vector3.one * 3, a1.transform.localScale);  // back to its size

        foreach (var piece in pieces)
        {
            var tile = Tagged<BackgroundPiece>(piece.tag);
            Drag(piece, tile);
            Assert.Equal((false, false, "right"), (piece.transformGesture.enabled, tile.ColliderEnabled, piece.GetComponent<AudioSource>().OneShots.Last().name));
            Assert.Equal((Vector2)tile.transform.position, (Vector2)piece.transform.position);
        }
        TestApp.RunUntil(() => victory.IsOpen, 200);
        Assert.False(back.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Piece>());

        jigsaw.RestartGame();  // the victory screen's next button
        Assert.Equal((false, 9, 9), (victory.IsOpen, Object.FindObjectsOfType<Piece>().Length, Object.FindObjectsOfType<BackgroundPiece>().Length));
        Assert.Empty(EngineHost.Exceptions);
    }
}
