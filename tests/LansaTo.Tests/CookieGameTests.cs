using System.Linq;
using LansaTo.SaveTheCookieGame;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using LansaTo.Example;
using static LansaTo.Tests.Kit;
using static LansaTo.Tests.TestApp;
using static UnityEngine.EngineHost;

namespace LansaTo.Tests;

public class CookieGameTests
{
    public CookieGameTests() => TestApp.Reset();

    /// <summary>A plate of five cookies in the middle, five ants waiting at the edges, the wave banner and the score.</summary>
    static void Build()
    {
        GameParts.Score();
        var banner = Obj("WavePanel");
        var bannerBg = Image("Dim", banner.transform).gameObject;
        var waveObj = Obj("Wave", banner.transform);
        Text("Label", waveObj.transform);
        banner.AddComponent<WavePanel>().Set("waveObj", waveObj).Set("_waveObjFinalPosition", Obj("WaveEnd", banner.transform).transform).Set("blackBGObj", bannerBg);

        var plate = Obj("Plate", Vector3.zero, null, typeof(CircleCollider2D));
        plate.GetComponent<CircleCollider2D>().isTrigger = true;
        plate.GetComponent<CircleCollider2D>().radius = 1.2f;
        Particles("Confetti", plate.transform);
        var crumbs = Particles("Crumbs").gameObject.AddComponent<CookieParticle>();
        for (int i = 0; i < 5; i++)
        {
            var cookie = Obj("Cookie" + i, new Vector3(-0.8f + 0.4f * i, 0, 0), plate.transform, typeof(TapGesture), typeof(AudioSource));
            Add<SpriteRenderer>("Sprite", cookie.transform);
            cookie.AddComponent<SweetController>().Set("CookieParticle", crumbs);
        }
        var cookies = plate.AddComponent<CookieController>();
        var manager = Add<SaveTheCookieManager>("Manager").Set("_victoryWindow", GameParts.Victory()).Set("_buttonBack", Obj("Back"));
        manager.CookieController = cookies;

        var feedback = Obj("PointsFeedB");
        Text("Points", feedback.transform);
        feedback.SetActive(false);
        var ants = Obj("Ants");
        var spawns = new[] { new Vector3(-9.5f, 0, 0), new Vector3(9.5f, 1, 0), new Vector3(2, 6.5f, 0), new Vector3(-2, -6.5f, 0), new Vector3(-9.5f, 4, 0) };
        foreach (var spawn in spawns)
        {
            var ant = Obj("Ant", spawn, ants.transform, typeof(TapGesture), typeof(AudioSource), typeof(BoxCollider2D));
            var body = ant.AddComponent<Rigidbody2D>();
            body.gravityScale = 0;
            body.mass = 0.05f;
            Particles("Blast", ant.transform);
            ant.AddComponent<AntController>().Set("_plate", cookies).Set("_smashed", Clip("smash")).Set("_gotTheCookie", Clip("got"));
        }
        var antManager = ants.AddComponent<AntManager>().Set("_manager", manager).Set("_pointsFeedB", feedback);
        foreach (var ant in ants.GetComponentsInChildren<AntController>()) ant.Set("_controller", antManager);
    }

    [Fact]
    public void WavesOfAntsTakeCookiesUnlessTappedAndTheCookiesLeftGiveStars()
    {
        Load("SaveTheCookie", Build);
        var manager = SaveTheCookieManager.Instance;
        var victory = Find<VictoryCanvasController>();
        var waveText = Find<WavePanel>().GetComponentInChildren<Text>();
        var ants = Object.FindObjectsOfType<AntController>();
        Step();
        Assert.Equal("FASE 1", waveText.text);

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
        manager.InitGame();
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
