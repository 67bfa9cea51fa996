/*
 * Drives the letter-tracing game by pointing the simulated mouse at each letter's dots in turn.
 * The test watches the guide flare play a letter's stroke and checks that dots are passed only in
 * order. It also checks that releasing after the last dot plays the success particles and brings
 * up the next letter, and that Redo, Previous and Next restart or switch letters. PlayerPrefs and
 * a seeded Random keep the run repeatable.
 */
using System.Linq;
using LansaTo.WritingGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class WritingGameTests
{
    public WritingGameTests() => TestApp.Reset();

    /// <summary>
    /// Presses the mouse over the dot's screen position and runs three frames, so the game
    /// registers that dot before the next call.
    /// </summary>
    static void PointAt(Component dot)
    {
        Input.SetMouse(ScreenOf(dot), true);
        EngineHost.Run(3);
    }

    static LetterDot[] Dots(Letter letter) => letter.GetComponentsInChildren<LetterDot>();
    /// <summary>
    /// Invokes the button's listeners directly, without sending a pointer event.
    /// </summary>
    static void Click(string button) => ShellApp.Find<Button>(button).onClick.Invoke();

    [Fact]
    public void TracesEachLetterDotByDotThenMovesOnAndGoesNextPreviousAndRedo()
    {
        PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("WritingGame"), 1);  // tutorial seen: the game starts at once
        OpenThroughApp("WritingGame");
        var manager = TestApp.Find<GameManager>();
        // Orders by sibling index so that letters[0] is the first letter shown, A, and letters[1]
        // is the second, E.
        var letters = Object.FindObjectsOfType<Letter>(true).OrderBy(l => l.transform.GetSiblingIndex()).Take(2).ToArray();
        var (voice, tracer, correct) = (TestApp.Find<AudioManager>().GetComponent<AudioSource>(), TestApp.Find<TracerFlare>(), ShellApp.Find<ParticleSystem>("Correct"));
        var (next, previous) = (ShellApp.Find<Button>("Next").gameObject, ShellApp.Find<Button>("Previous").gameObject);
        Assert.True(manager.gameObject.activeSelf);
        Assert.Equal(new[] { true, false }, letters.Select(l => l.gameObject.activeSelf));
        Assert.Equal("A", voice.clip.name);
        Assert.Equal(manager.randomLetterColor, letters[0].GetComponent<SpriteRenderer>().color);
        Assert.True(tracer.IsPlaying);  // the flare shows the stroke
        // Waits, with a limit of 600, for the demonstration stroke to end; the flare should then
        // rest within 0.11 of the letter's last dot.
        TestApp.RunUntil(() => !tracer.IsPlaying, 600);
        Assert.True(Vector3.Distance(Dots(letters[0]).Last().transform.position, tracer.transform.position) < 0.11f);
        Assert.Equal((false, true), (previous.activeSelf, next.activeSelf));

        var a = Dots(letters[0]);
        PointAt(a[2]);  // out of order: nothing is passed
        Assert.Same(a[0], letters[0].CurrentDot);
        foreach (var dot in a.SkipLast(1)) PointAt(dot);
        Assert.Same(a.Last(), letters[0].CurrentDot);
        PointAt(a.Last());
        // Releasing the mouse after the last dot is what finishes the letter; one step later the
        // success particles play.
        Input.SetMouse(Input.mousePosition, false);
        EngineHost.Step();
        Assert.True(correct.isPlaying);
        // The switch to the second letter is waited for, with a limit of 100, rather than expected
        // on the same frame.
        TestApp.RunUntil(() => letters[1].gameObject.activeSelf, 100);
        Assert.False(letters[0].gameObject.activeSelf);
        Assert.Equal("E", voice.clip.name);
        Assert.Equal((true, true), (previous.activeSelf, next.activeSelf));

        PointAt(Dots(letters[1])[0]);
        Click("Redo");  // the eraser sounds, the dots start over
        Assert.Equal("eraser", voice.clip.name);
        Assert.Same(Dots(letters[1])[0], letters[1].CurrentDot);
        Click("Previous");
        Assert.Equal(new[] { true, false }, letters.Select(l => l.gameObject.activeSelf));
        Click("Next");
        Assert.Equal(new[] { false, true }, letters.Select(l => l.gameObject.activeSelf));
        // Seeding makes the ten random colour draws below the same on every run.
        Random.InitState(1);
        for (int i = 0; i < 10; i++, Click("Next"))  // the pencil never takes the letter's colour
            Assert.NotEqual(manager.letter.GetComponent<SpriteRenderer>().color, manager.randomDrawColor);
        Assert.Empty(EngineHost.Exceptions);
    }
}
