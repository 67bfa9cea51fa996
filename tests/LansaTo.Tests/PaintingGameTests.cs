/*
 * Plays the painting game with the tutorial marked as seen. Picture, colour, brush size, eraser,
 * colour scrolling, language and picture arrows are all chosen by tapping buttons found by their
 * TapGesture. Paint is laid down by holding the mouse over the InkCanvas. The checks read button
 * sprites, animator flags, the voice clip and the strokes the canvas recorded.
 */
using System.Linq;
using Es.InkPainter;
using Es.InkPainter.Sample;
using LansaTo.PaintingGame;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests;

public class PaintingGameTests
{
    public PaintingGameTests() => TestApp.Reset();

    static Component Button(string name) => ShellApp.Find<TapGesture>(name);
    static void Tap(string button) => ShellApp.Find<TapGesture>(button).Tap();
    static string Look(string button) => Button(button).GetComponent<SpriteRenderer>().sprite.name;
    static bool Selected(string button) => Button(button).GetComponent<Animator>().GetBool("isSelected");
    internal static bool Showing(string picture) => ShellApp.Find<PaintingController>(picture).gameObject.activeSelf;
    internal static string Name => Object.FindObjectOfType<PaintMechanics>().paintingNameText.text;
    static AudioSource Voice => Object.FindObjectOfType<LansaTo.PaintingGame.AudioManager>().GetComponent<AudioSource>();
    static InkCanvas Canvas => Object.FindObjectOfType<InkCanvas>();

    /// <summary>
    /// Holds the mouse down over a world point for two frames, then releases it for one. During the
    /// hold the spray must run only when x is below 4, and it must stop after release. Returns the
    /// canvas's last stroke, which is the earlier one if nothing new was painted.
    /// </summary>
    static InkStroke PaintAt(Vector3 world)
    {
        var spray = ShellApp.Find<ParticleSystem>("Spray");
        Input.SetMouse(Camera.main.WorldToScreenPoint(world), true);
        EngineHost.Run(2);
        Assert.Equal(world.x < 4, spray.isPlaying);  // the pencil sprays only over the canvas
        Input.SetMouse(Input.mousePosition, false);
        EngineHost.Step();
        Assert.False(spray.isPlaying);
        return Canvas.Strokes.Last();
    }

    [Fact]
    public void PicksPictureColourSizeEraserAndLanguageAndPaintsOnTheCanvas()
    {
        PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("PaintingGame"), 1);  // tutorial seen: the game starts at once
        GameScenes.OpenThroughApp("PaintingGame");
        Assert.Equal((true, "Casa", "House_pt"), (Showing("House"), Name, Voice.clip.name));

        Tap("Blue");
        Assert.Equal("Blue_pt", Voice.clip.name);
        Assert.Equal(1, Button("Blue").GetComponentInChildren<ParticleSystem>().EmittedCount);
        var stroke = PaintAt(new Vector3(1, 1, 0));
        // In blue, the starting brush paints at scale 0.035.
        Assert.Equal(("Paint", Color.blue, 0.035f), (stroke.method, stroke.color, stroke.scale));

        Tap("Atomic");
        // Selecting Atomic clears the Pencil selection.
        Assert.Equal((true, false), (Selected("Atomic"), Selected("Pencil")));
        Tap("Eraser");
        Assert.Equal(("eraser_pressed", "eraser"), (Look("Eraser"), Voice.clip.name));
        stroke = PaintAt(new Vector3(-1, 0, 0));
        // With Atomic and the eraser chosen, the stroke erases at scale 0.085.
        Assert.Equal(("Erase", 0.085f), (stroke.method, stroke.scale));
        // A second eraser tap returns to painting in the blue chosen before.
        Tap("Eraser");
        Assert.Equal(("Paint", Color.blue), (PaintAt(Vector3.zero).method, MousePainter.Instance.brush.Color));
        Tap("Eraser");
        Tap("Red");  // a colour leaves the eraser
        Assert.Equal(("Paint", Color.red), (PaintAt(Vector3.zero).method, MousePainter.Instance.brush.Color));
        // The eraser button shows its plain sprite again.
        Assert.Equal("eraser", Look("Eraser"));
        var strokes = Canvas.Strokes.Count;
        PaintAt(new Vector3(6, 0, 0));  // off the canvas: nothing painted
        Assert.Equal(strokes, Canvas.Strokes.Count);

        var red = Button("Red").transform.position;
        Tap("Down");
        // Down moves the colour buttons 0.9 units lower, checked to three decimals.
        Assert.Equal(red.y - 0.9f, Button("Red").transform.position.y, 3);

        Tap("US_EN");
        Assert.Equal(("House", "House_en"), (Name, Voice.clip.name));
        // Only the chosen flag shows its pressed sprite.
        Assert.Equal(("flag_PT_BR", "flag_US_EN_pressed"), (Look("PT_BR"), Look("US_EN")));
        Tap("Forward");
        Assert.Equal((false, true, "Cat", "Cat_en"), (Showing("House"), Showing("Cat"), Name, Voice.clip.name));
        Assert.Equal((true, true), (Button("Forward").gameObject.activeSelf, Button("Backward").gameObject.activeSelf));
        Tap("Backward");
        // On the first picture the Backward arrow is hidden.
        Assert.Equal((true, false), (Showing("House"), Button("Backward").gameObject.activeSelf));
        Assert.Empty(EngineHost.Exceptions);
    }
}
