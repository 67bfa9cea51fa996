using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class TowerGameTests
{
    public TowerGameTests() => TestApp.Reset();

    static SpriteRenderer Slice(string name, Transform parent)
    {
        var sr = Add<SpriteRenderer>(name, parent);
        (sr.drawMode, sr.size) = (SpriteDrawMode.Sliced, new Vector2(2, 0.66f));
        return sr;
    }

    /// <summary>The hook swings above a base block on a narrow ground; four more blocks wait on a shelf aside.</summary>
    static void Build()
    {
        var manager = Add<TowerGameManager>("Manager");
        var hook = Obj("Hook", new Vector3(0, 4, 0), null).AddComponent<Hook_Script>();
        var anchor = Obj("Blocks").transform;
        var blocks = new List<Block_Script>();
        for (int i = 0; i < 5; i++)
        {
            var block = Obj("Block" + i, i < 4 ? new Vector3(8 + 2.5f * i, -8, 0) : new Vector3(0, -3.5f, 0), anchor, typeof(Rigidbody2D));
            (block.tag, block.transform.localScale) = ("TowerGameBlock", new Vector3(1, 1.52f, 1));
            block.AddComponent<BoxCollider2D>().Box(2, 0.66f);
            var shade = Slice("Shade", block.transform);
            Slice("Sprite", shade.transform);
            Slice("Sprite", Slice("ShadeFall", shade.transform).transform);
            Obj("BlockFall", block.transform, typeof(SpriteRenderer)).SetActive(false);
            blocks.Add(block.AddComponent<Block_Script>().Set("_hookTransform", hook.transform).Set("_anchorBlockTransform", anchor).Set("_Manager", manager));
        }
        Obj("Ground", new Vector3(0, -4.5f, 0), null).AddComponent<BoxCollider2D>().Box(2, 1);
        Obj("Shelf", new Vector3(12, -9, 0), null).AddComponent<BoxCollider2D>().Box(10, 1);
        var perfect = Obj("Perfect");
        perfect.SetActive(false);
        manager.Set("_scenery", Obj("Scenery").transform).Set("_gObjBackGround", Obj("Background")).Set("_gameText", Text("GameText")).Set("_hook", hook)
            .Set("_blockList", blocks).Set("particleCenter", Particles("Center")).Set("scoreTxt", Text("Score")).Set("perfectGObj", perfect);
    }

    static void Click() { Press(Vector3.zero); Release(Vector3.zero); }

    [Fact]
    public void BlocksLandOnTheTowerUntilOneFallsOffAndTheSceneReloads()
    {
        Load("TowerGame", Build);
        var manager = Find<TowerGameManager>();
        var hook = Find<Hook_Script>().transform;
        var blocks = manager.Get<List<Block_Script>>("_blockList");
        var (score, perfect) = (manager.Get<Text>("scoreTxt"), manager.Get<GameObject>("perfectGObj"));
        Run(30);
        Click();
        Assert.True(manager._inGame);
        Assert.Equal(hook, blocks[0].transform.parent);

        // Dropped right above the base: a perfect landing, and the next block hangs.
        TestApp.RunUntil(() => Mathf.Abs(hook.position.x) < 0.1f);
        Click();
        TestApp.RunUntil(() => score.text == "01", 200);
        Assert.True(perfect.activeSelf);
        Assert.Equal(hook, blocks[1].transform.parent);
        TestApp.RunUntil(() => !perfect.activeSelf);

        // Dropped overhanging to the right: it scores without "perfect", and the overhang is cut off.
        TestApp.RunUntil(() => hook.position.x > 0.7f && hook.position.x < 0.9f);
        Click();
        TestApp.RunUntil(() => score.text == "02", 200);
        Assert.False(perfect.activeSelf);
        Assert.InRange(blocks[1].transform.GetChild(0).GetComponent<SpriteRenderer>().size.x, 1.1f, 1.3f);
        Assert.True(blocks[1].transform.GetChild(1).gameObject.activeSelf);

        // Dropped at the end of the swing it misses the tower and falls off: game over, and the scene starts again.
        TestApp.RunUntil(() => hook.position.x < -4.5f);
        Click();
        TestApp.RunUntil(() => manager._gameOver, 300);
        Assert.Equal("02", score.text);
        TestApp.RunUntil(() => manager == null, 100);
        Assert.False(Find<TowerGameManager>()._inGame);
        Assert.Empty(Exceptions);
    }
}
