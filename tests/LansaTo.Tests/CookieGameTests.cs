using System.Linq;
using LansaTo.SaveTheCookieGame;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class CookieGameTests
{
    public CookieGameTests() => TestApp.Reset();

    [Fact]
    public void WavesOfAntsTakeCookiesUnlessTappedAndTheCookiesLeftGiveStars()
    {
        Load("SaveTheCookieGame");
        var manager = SaveTheCookieManager.Instance;
        var victory = Find<VictoryCanvasController>();
        var waveText = Find<WavePanel>().GetComponentInChildren<Text>();
        var ants = Object.FindObjectsOfType<AntController>();

        // Wave 1 runs behind the tutorial; its end starts the wave over, every cookie on the plate and none carried.
        TestApp.RunUntil(() => ants.Any(a => a.Get<SweetController>("_cookie") != null), 1000);
        GameScenes.TapThrough(Find<SaveTheCookieTutorialController>());
        Run(2);
        Assert.Equal((5, "FASE 1"), (manager.CookieController.GetCookiesCount(), waveText.text));
        TestApp.RunUntil(() => ants.All(a => a.gameObject.activeSelf), 200);
        Assert.All(ants, a => Assert.Null(a.Get<SweetController>("_cookie")));

        // One ant is smashed on its way in (+1), another is robbed of its cookie (+2); three get away with a cookie.
        TestApp.RunUntil(() => Mathf.Abs(ants[0].transform.position.x) < 8.5f, 400);
        ants[0].GetComponent<TapGesture>().Tap();
        Assert.Equal("+1", Object.FindObjectsOfType<Text>().Last(t => t.name == "Points").text);
        SweetController carried = null;
        TestApp.RunUntil(() => (carried = ants[1].Get<SweetController>("_cookie")) != null, 400);
        ants[1].GetComponent<TapGesture>().Tap();
        carried.GetComponent<TapGesture>().Tap();
        TestApp.RunUntil(() => victory.IsOpen, 1000);
        Assert.Equal("3", CanvasScore.canvas.Get<Text>("scoreTxt").text);
        Assert.Equal(2, manager.CookieController.GetCookiesCount());
        Assert.Equal(1, victory.Stars());

        // The next wave comes faster onto a full plate; when every cookie is taken, the game is lost.
        victory.transform.Find("AgainButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(victory.IsOpen);
        Assert.Equal(5, manager.CookieController.GetCookiesCount());
        Assert.Equal("FASE 2", waveText.text);
        TestApp.RunUntil(() => ants.All(a => a.gameObject.activeSelf), 200);
        Assert.All(ants, a => Assert.Contains(a.Get<float>("_movementForce"), new[] { 7f, 19f }));
        TestApp.RunUntil(() => victory.IsOpen, 1000);
        Assert.Equal(0, manager.CookieController.GetCookiesCount());
        Assert.Equal(0, victory.Stars());
        Assert.All(ants, a => Assert.Equal(15, a.Get<int>("maxSpped")));
        Assert.False(manager.StartedGame || manager.CanContinue);
        Assert.Empty(Exceptions);
    }
}
