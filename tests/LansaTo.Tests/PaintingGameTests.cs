using System.Collections.Generic;
using System.Linq;
using Es.InkPainter;
using Es.InkPainter.Sample;
using LansaTo.Example;
using LansaTo.PaintingGame;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class PaintingGameTests
{
    public PaintingGameTests() => TestApp.Reset();

    internal PaintMechanics mechanics;
    internal InkCanvas canvas;
    internal AudioSource voice;
    internal ParticleSystem spray;
    internal List<PaintingController> pictures;
    internal readonly Dictionary<string, Component> buttons = new Dictionary<string, Component>();

    T Button<T>(string name, Transform parent, params System.Type[] more) where T : Component
    {
        var button = Obj(name, parent, true, more.Concat(new[] { typeof(TapGesture), typeof(T) }).ToArray()).GetComponent<T>();
        buttons[name] = button;
        return button;
    }

    // The PaintingGame scene: canvas, painter, spray pencil, two pictures, palette, eraser, sizes, languages, picture arrows. With its tutorial, the game waits disabled until the tutorial ends.
    internal PaintingGameTutorialController Build(bool withTutorial)
    {
        Boot.BuildCamera();
        Add<MousePainter>("MousePainter");
        canvas = Obj("Canvas", null, true, typeof(MeshCollider), typeof(InkCanvas)).GetComponent<InkCanvas>();
        canvas.transform.localScale = new Vector3(8, 6, 1);
        var pencil = Obj("Pencil", null, true, typeof(Rigidbody), typeof(SphereCollider), typeof(DrawEmitterControl), typeof(PencilController), typeof(ParticleLauncher));
        pencil.layer = 2;  // Ignore Raycast: the painter's ray goes through it
        pencil.GetComponent<SphereCollider>().isTrigger = true;
        spray = Add<ParticleSystem>("Spray", pencil.transform);
        pencil.GetComponent<ParticleLauncher>().Set("particleLauncher", spray).Set("pSystem", spray).Set("emitterControl", pencil.GetComponent<DrawEmitterControl>());

        var game = Obj("PaintingGame");
        voice = Obj("Audio", game.transform, true, typeof(AudioSource), typeof(AudioManager)).GetComponent<AudioSource>();
        voice.GetComponent<AudioManager>().Set("eraserClip", Clip("eraser"));
        var palette = Obj("Palette", game.transform, true, typeof(PaletteController), typeof(PaletteScrollController));
        foreach (var (name, color) in new[] { ("Red", Color.red), ("Blue", Color.blue) })
        {
            var swatch = Button<ColorController>(name, palette.transform).Set("myColor", color).Set("mySplatter", new Gradient())
                .Set("splatterPatterns", new List<Material> { new Material(Shader.Find("Splat")) });
            (swatch.portugueseClip, swatch.englishClip) = (Clip(name + "-pt"), Clip(name + "-en"));
            Add<ParticleSystem>("Splatter", swatch.transform);
        }
        var spots = Enumerable.Range(0, 9).Select(i => Obj("Spot" + i, palette.transform).transform).ToList();
        spots.ForEach(s => s.position = new Vector3(-4, s.GetSiblingIndex(), 0));
        palette.GetComponent<PaletteScrollController>().Set("spots", spots)
            .Set("scrollUpButton", Button<TapGesture>("Up", game.transform)).Set("scrollDownButton", Button<TapGesture>("Down", game.transform));
        Button<EraserButtonController>("Eraser", game.transform, typeof(SpriteRenderer)).Set("normal", Sprite("eraser")).Set("pressed", Sprite("eraser-on"));
        var sizes = Obj("Sizes", game.transform, true, typeof(PencilSizeController));
        foreach (var size in new[] { PencilSizeController.Size.Pencil, PencilSizeController.Size.Brush, PencilSizeController.Size.Atomic })
            Button<PencilSizeButtonController>(size.ToString(), sizes.transform, typeof(Animator)).Set("mySize", size).Set("startPencil", size == PencilSizeController.Size.Pencil);
        var languages = Obj("Languages", game.transform, true, typeof(LanguageController));
        foreach (var language in new[] { LanguageController.Language.PT_BR, LanguageController.Language.US_EN })
            Button<LanguageButtonController>(language.ToString(), languages.transform, typeof(SpriteRenderer))
                .Set("myLanguage", language).Set("normal", Sprite("flag")).Set("pressed", Sprite("flag-on"));
        Button<PaintingScrollButtonController>("Forward", game.transform).Set("myWay", PaintingScrollButtonController.Way.Forward);
        Button<PaintingScrollButtonController>("Backward", game.transform).Set("myWay", PaintingScrollButtonController.Way.Backward).gameObject.SetActive(false);
        pictures = new[] { ("Casa", "House"), ("Gato", "Cat") }.Select(n =>
        {
            var picture = Obj(n.Item2, game.transform, false, typeof(PaintingController)).GetComponent<PaintingController>();
            (picture.portugueseName, picture.englishName) = n;
            (picture.portugueseSound, picture.englishSound) = (Clip(n.Item1), Clip(n.Item2));
            return picture;
        }).ToList();
        mechanics = game.AddComponent<PaintMechanics>().Set("listPaintings", pictures)
            .Set("_forwardButton", buttons["Forward"].gameObject).Set("_backButton", buttons["Backward"].gameObject);
        mechanics.paintingNameText = Add<Text>("PaintingName");
        if (!withTutorial) return null;
        mechanics.enabled = false;
        var tutorial = GameParts.Tutorial<PaintingGameTutorialController>(palette, buttons["Eraser"].gameObject);
        tutorial.controller = mechanics;
        return tutorial;
    }

    internal void Tap(string button) => GameScenes.Tap(buttons[button]);
    string Look(string button) => buttons[button].GetComponent<SpriteRenderer>().sprite.name;
    bool Selected(string button) => buttons[button].GetComponent<Animator>().GetBool("isSelected");

    static Brush Brush => MousePainter.Instance.brush;
    InkStroke PaintAt(Vector3 world)
    {
        Input.SetMouse(Camera.main.WorldToScreenPoint(world), true);
        EngineHost.Run(2);
        Assert.Equal(world.x < 4, spray.isPlaying);  // the pencil sprays only over the canvas
        Input.SetMouse(Input.mousePosition, false);
        EngineHost.Step();
        Assert.False(spray.isPlaying);
        return canvas.Strokes.Last();
    }

    [Fact]
    public void PicksPictureColourSizeEraserAndLanguageAndPaintsOnTheCanvas()
    {
        Load("PaintingGame", () => Build(false));
        EngineHost.Step();
        Assert.Equal((true, "Casa", "Casa"), (pictures[0].gameObject.activeSelf, mechanics.paintingNameText.text, voice.clip.name));

        Tap("Blue");
        Assert.Equal("Blue-pt", voice.clip.name);
        Assert.Equal(1, buttons["Blue"].GetComponentInChildren<ParticleSystem>().EmittedCount);
        var stroke = PaintAt(new Vector3(1, 1, 0));
        Assert.Equal(("Paint", Color.blue, 0.035f), (stroke.method, stroke.color, stroke.scale));

        Tap("Atomic");
        Assert.Equal((true, false), (Selected("Atomic"), Selected("Pencil")));
        Tap("Eraser");
        Assert.Equal(("eraser-on", "eraser"), (Look("Eraser"), voice.clip.name));
        stroke = PaintAt(new Vector3(-1, 0, 0));
        Assert.Equal(("Erase", 0.085f), (stroke.method, stroke.scale));
        Tap("Eraser");
        Assert.Equal(("Paint", Color.blue), (PaintAt(Vector3.zero).method, Brush.Color));
        Tap("Eraser");
        Tap("Red");  // a colour leaves the eraser
        Assert.Equal(("Paint", Color.red), (PaintAt(Vector3.zero).method, Brush.Color));
        Assert.Equal("eraser", Look("Eraser"));
        var strokes = canvas.Strokes.Count;
        PaintAt(new Vector3(9, 0, 0));  // off the canvas: nothing painted
        Assert.Equal(strokes, canvas.Strokes.Count);

        var red = buttons["Red"].transform.position;
        Tap("Down");
        Assert.Equal(red + Vector3.down, buttons["Red"].transform.position);

        Tap("US_EN");
        Assert.Equal(("House", "House"), (mechanics.paintingNameText.text, voice.clip.name));
        Assert.Equal(("flag", "flag-on"), (Look("PT_BR"), Look("US_EN")));
        Tap("Forward");
        Assert.Equal((false, true, "Cat", "Cat"), (pictures[0].gameObject.activeSelf, pictures[1].gameObject.activeSelf, mechanics.paintingNameText.text, voice.clip.name));
        Assert.Equal((false, true), (buttons["Forward"].gameObject.activeSelf, buttons["Backward"].gameObject.activeSelf));
        Tap("Backward");
        Assert.True(pictures[0].gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }
}
