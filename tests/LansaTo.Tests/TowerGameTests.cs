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

    static void Click() { Press(Vector3.zero); Release(Vector3.zero); }

    [Fact]
    public void BlocksLandOnTheTowerUntilOneFallsOffAndTheSceneReloads()
    {
        GameScenes.OpenThroughApp("TowerGame");
        var manager = Find<TowerGameManager>();
        var hook = Find<Hook_Script>().transform;
        var blocks = manager.Get<List<Block_Script>>("_blockList");
        var (score, perfect) = (manager.Get<Text>("scoreTxt"), manager.Get<GameObject>("perfectGObj"));
        Run(30);
        // The blocks wait at their start positions, held in both axes, before and after the start.
        Assert.Equal(RigidbodyConstraints2D.FreezePosition, blocks[3].GetComponent<Rigidbody2D>().constraints);
        Click();
        Assert.True(manager._inGame);
        Assert.Equal(RigidbodyConstraints2D.FreezePosition, blocks[3].GetComponent<Rigidbody2D>().constraints);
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
        // The next block hangs with the width that was kept.
        Assert.InRange(blocks[2].GetComponentInChildren<Renderer>().bounds.size.x, 1.1f, 1.3f);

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
