using System.Collections.Generic;
using System.Linq;
using LansaTo.Example;
using DrawEmitterControl = LansaTo.PaintingGame.DrawEmitterControl;
using LansaTo.WritingGame;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class WritingGameTests
{
    public WritingGameTests() => TestApp.Reset();

    GameManager manager;
    List<Letter> letters;
    AudioSource voice;
    TracerFlare tracer;
    ParticleSystem correct;
    GameObject next, previous;

    // The WritingGame scene: letters A and B with three dots each on a board, the brush with its spray, the tracer, and the game under its tutorial (inactive until the tutorial ends).
    void Build()
    {
        Boot.BuildCamera();
        Obj("Board", null, true, typeof(BoxCollider)).transform.localScale = new Vector3(12, 8, 1);
        voice = Obj("Audio", null, true, typeof(AudioSource), typeof(AudioManager)).GetComponent<AudioSource>();
        voice.GetComponent<AudioManager>().Set("eraserClip", Clip("eraser")).Set("letterClipList", new List<AudioClip> { Clip("A"), Clip("B") });
        var brush = Obj("Brush", null, true, typeof(Rigidbody), typeof(SphereCollider), typeof(DrawEmitterControl), typeof(ParticleLauncher), typeof(BrushController));
        brush.GetComponent<SphereCollider>().isTrigger = true;
        var trail = Add<ParticleSystem>("Trail", brush.transform);
        brush.GetComponent<ParticleLauncher>().Set("particleLauncher", trail).Set("pSystem", trail).Set("emitterControl", brush.GetComponent<DrawEmitterControl>());
        tracer = Add<TracerFlare>("Tracer");
        Add<ParticleSystem>("Flare", tracer.transform);
        correct = Add<ParticleSystem>("Correct");
        next = Obj("Next");
        previous = Obj("Previous");
        var container = Obj("Letters");
        letters = new[] { ("A", new[] { (-2, -1), (0, 2), (2, -1) }), ("B", new[] { (-1, -2), (-1, 2), (1, 0) }) }.Select(l =>
        {
            var letter = Obj(l.Item1, container.transform, true, typeof(SpriteRenderer), typeof(Letter)).GetComponent<Letter>();
            foreach (var (x, y) in l.Item2) Obj("Dot", letter.transform, true, typeof(LetterDot)).transform.position = new Vector3(x, y, 0);
            return letter;
        }).ToList();
        manager = Obj("GameManager", null, false).AddComponent<GameManager>().Set("lettersList", letters).Set("palette", new List<Color> { Color.red, Color.green, Color.blue })
            .Set("pencil", brush.GetComponent<BrushController>()).Set("tracer", tracer).Set("correct", correct).Set("audioManager", voice.GetComponent<AudioManager>())
            .Set("callNextLetterButton", next).Set("callPreviousLetterButton", previous).Set("pLauncher", brush.GetComponent<ParticleLauncher>());
        GameParts.Tutorial<WritingGameTutorialController>().controller = manager;
    }

    static void PointAt(Component dot)
    {
        Input.SetMouse(ScreenOf(dot), true);
        EngineHost.Run(3);
    }

    static LetterDot[] Dots(Letter letter) => letter.GetComponentsInChildren<LetterDot>();

    [Fact]
    public void TracesEachLetterDotByDotThenMovesOnAndGoesNextPreviousAndRedo()
    {
        PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("WritingGame"), 1);  // tutorial seen: the game starts at once
        Load("WritingGame", Build);
        EngineHost.Step();
        Assert.True(manager.gameObject.activeSelf);
        Assert.Equal(new[] { true, false }, letters.Select(l => l.gameObject.activeSelf));
        Assert.Equal("A", voice.clip.name);
        Assert.Equal(manager.randomLetterColor, letters[0].GetComponent<SpriteRenderer>().color);
        Assert.True(tracer.IsPlaying);  // the flare shows the stroke
        TestApp.RunUntil(() => !tracer.IsPlaying, 300);
        Assert.True(Vector3.Distance(Dots(letters[0])[2].transform.position, tracer.transform.position) < 0.11f);
        Assert.Equal((false, true), (previous.activeSelf, next.activeSelf));

        var a = Dots(letters[0]);
        PointAt(a[2]);  // out of order: nothing is passed
        Assert.Same(a[0], letters[0].CurrentDot);
        PointAt(a[0]);
        PointAt(a[1]);
        Assert.Same(a[2], letters[0].CurrentDot);
        PointAt(a[2]);
        Input.SetMouse(Input.mousePosition, false);
        EngineHost.Step();
        Assert.True(correct.isPlaying);
        TestApp.RunUntil(() => letters[1].gameObject.activeSelf, 100);
        Assert.False(letters[0].gameObject.activeSelf);
        Assert.Equal("B", voice.clip.name);
        Assert.Equal((true, false), (previous.activeSelf, next.activeSelf));

        PointAt(Dots(letters[1])[0]);
        manager.RestartLetter();  // redo: the eraser sounds, the dots start over
        Assert.Equal("eraser", voice.clip.name);
        Assert.Same(Dots(letters[1])[0], letters[1].CurrentDot);
        manager.ButtonControl(false);
        Assert.Equal(new[] { true, false }, letters.Select(l => l.gameObject.activeSelf));
        manager.ButtonControl(true);
        Assert.Equal(new[] { false, true }, letters.Select(l => l.gameObject.activeSelf));
        Assert.Empty(EngineHost.Exceptions);
    }
}
