/*
 * Builds shared game parts on their own and checks the result screen and the countdown clock with
 * its score canvas. The victory test shows a two-star loss, then follows the stars, particles and
 * sound through Close. The clock test drives the static ClockTimer.clock and CanvasScore.canvas
 * instances that the Build step creates.
 */
using LansaTo.Example;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class SharedGamePartsTests
{
    public SharedGamePartsTests() => TestApp.Reset();

    [Fact]
    public void ResultScreenPopsOneStarAStepAndCloseResetsIt()
    {
        VictoryCanvasController victory = null;
        EngineHost.Build(() => victory = GameParts.Victory());
        // Close runs before Show, so the screen starts from its reset state.
        victory.Close();
        victory.Show(false, 2);
        var stars = Enumerable.Range(0, 3).Select(i => victory.transform.Find("Star" + i)).ToArray();
        var audio = victory.GetComponent<AudioSource>();
        Assert.Equal(("lose", true), (audio.clip.name, audio.isPlaying));
        Assert.Equal(new[] { true, true, false }, stars.Select(s => s.gameObject.activeSelf));
        // At 1.25 s the first star has scaled to 1 while the second is still at 0, so the stars
        // pop one after another. By 1.65 s particles show only for the two earned stars.
        EngineHost.RunFor(1.25f);
        Assert.Equal(new[] { 1f, 0f }, stars.Take(2).Select(s => s.localScale.x));
        EngineHost.RunFor(0.4f);
        Assert.Equal(new[] { true, true, false }, stars.Select(s => victory.transform.Find("StarParticles" + s.name.Last()).gameObject.activeSelf));

        victory.Close();
        Assert.False(victory.IsOpen);
        Assert.False(audio.isPlaying);
        Assert.All(stars, s => Assert.Equal((false, Vector3.zero), (s.gameObject.activeSelf, s.localScale)));
        Assert.Equal(new Vector3(26, -234, 0), victory.transform.Find("Pimp").position);
    }

    [Fact]
    public void ClockCountsDownSixtySecondsPausesAndCallsBackOnceAtZero()
    {
        ClockTimer clock = null;
        EngineHost.Build(() =>
        {
            clock = Obj("Clock").AddComponent<ClockTimer>().Set("_clock", Obj("Dial", null, false))
                .Set("timerImage", Add<Image>("Fill")).Set("timerPointer", Obj("Pointer", null, true, typeof(RectTransform)).GetComponent<RectTransform>());
            Obj("Score", null, true, typeof(CanvasScore)).GetComponent<CanvasScore>().Set("scoreTxt", Add<Text>("ScoreText"));
            Obj("SecondScore", null, true, typeof(CanvasScore));
        });
        int over = 0;
        ClockTimer.clock.DoWhenTimerIsOver(() => over++);
        // On a sixty-second clock, at 30 s the fill is half and the pointer stands at 180 degrees.
        ClockTimer.clock.StartClock(true, 60f, true, 60f);
        EngineHost.RunFor(30f);
        Assert.Equal(0.5f, Object.FindObjectOfType<Image>().fillAmount, 2);
        Assert.Equal(180f, GameObject.Find("Pointer").transform.eulerAngles.z, 0);
        // Paused for 40 s, the clock still has 30 s left. Once resumed, the callback has not run
        // after 29 s but has run exactly once after 31 s.
        ClockTimer.clock.PauseClock();
        EngineHost.RunFor(40f);
        Assert.Equal(30f, ClockTimer.clock.TimeLeft, 0);
        ClockTimer.clock.PauseClock(false);
        EngineHost.RunFor(29f);
        Assert.Equal(0, over);
        EngineHost.RunFor(2f);
        Assert.Equal(1, over);
        Assert.Equal(1f, Object.FindObjectOfType<Image>().fillAmount, 2);
        // Any total makes one turn: half of thirty seconds is half a turn.
        ClockTimer.clock.StartClock(true, 30f);
        EngineHost.RunFor(15f);
        Assert.Equal(180f, GameObject.Find("Pointer").transform.eulerAngles.z, 0);

        // Adding 1 and then 2 shows the running total of 3 on the score text.
        CanvasScore.canvas.AddScore(1);
        CanvasScore.canvas.AddScore(2);
        Assert.Equal("3", Object.FindObjectOfType<Text>().text);
        Assert.Equal("Score", CanvasScore.canvas.name);  // the first one wins
    }
}
