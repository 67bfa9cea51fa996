using System;
using System.Linq;
using LansaTo.Example;
using LansaTo.MusicGame;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.GameScenes;
using I = LansaTo.MusicGame.Instrument;

namespace LansaTo.Tests;

public class MusicGameTests
{
    public MusicGameTests() => TestApp.Reset();

    InstrumentSelectionButton drumsButton;
    ThemeSelectionButton defaultTheme;
    InstrumentController piano, drums;
    AudioSource[] voices;

    // An array of one of the game's private serializable inspector classes, fields given in order.
    static Array Data<T>(string type, params object[][] items)
    {
        var t = typeof(T).GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
        var array = Array.CreateInstance(t, items.Length);
        for (int i = 0; i < items.Length; i++)
        {
            var data = Activator.CreateInstance(t);
            for (int f = 0; f < items[i].Length; f++) t.GetFields()[f].SetValue(data, items[i][f]);
            array.SetValue(data, i);
        }
        return array;
    }

    static T Instrument<T>(I instrument, int keys) where T : InstrumentController
    {
        var controller = Obj(instrument.ToString()).AddComponent<T>().Set("_instrument", instrument).Set("_instrumentLayer", (LayerMask)(1 << 9));
        for (int i = 0; i < keys; i++)
        {
            var key = Obj("Key" + i, controller.transform, true, typeof(BoxCollider2D), typeof(InstrumentTouch));
            key.layer = 9;
            key.transform.position = new Vector3(i * 1.5f - 2, 0, 0);
            key.GetComponent<InstrumentTouch>().Set("_index", i);
        }
        return controller;
    }

    static T Button<T>(string name) where T : Component { var b = Add<T>(name); return b.Set("_selectionGameObject", Obj("Highlight", b.transform)); }

    // The MusicGame scene: piano and drums, their buttons, the Default theme's clips, two voices.
    void Build()
    {
        Boot.BuildCamera();
        Add<InstrumentsThemeController>("Themes").Set("_themes", Data<InstrumentsThemeController>("InstrumentTheme", new object[] { MusicThemes.Default,
            Data<InstrumentsThemeController>("InstrumentThemeData", new object[] { I.Piano, new[] { Clip("do"), Clip("re"), Clip("mi") } },
                new object[] { I.Drums, new[] { Clip("snare"), Clip("kick") } }) }));
        piano = Instrument<InstrumentController>(I.Piano, 3);
        drums = Instrument<DrumsController>(I.Drums, 2);
        var pianoButton = Button<InstrumentSelectionButton>("PianoButton").Set("_instrument", I.Piano);
        drumsButton = Button<InstrumentSelectionButton>("DrumsButton").Set("_instrument", I.Drums);
        Add<InstrumentSelectionController>("Instruments").Set("_instruments", new[]
        {
            new InstrumentSelectionController.InstrumentData { Instrument = I.Piano, InstrumentObject = piano, Button = pianoButton },
            new InstrumentSelectionController.InstrumentData { Instrument = I.Drums, InstrumentObject = drums, Button = drumsButton },
        });
        defaultTheme = Button<ThemeSelectionButton>("DefaultTheme").Set("_theme", MusicThemes.Default);
        Add<ThemeSelectionController>("ThemeSelection").Set("_themes", Data<ThemeSelectionController>("ThemeSelectionData", new object[] { MusicThemes.Default, defaultTheme }));
        var audio = Add<MusicGameAudioController>("Audio");
        voices = new[] { Add<AudioSource>("Voice0", audio.transform), Add<AudioSource>("Voice1", audio.transform) };
    }

    static void Touch(InstrumentController instrument, int key, TouchPhase phase)
    {
        var position = ScreenOf(instrument.transform.GetChild(key));
        Input.mousePosition = position;  // the engine mirrors the first touch on the mouse
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = position });
        EngineHost.Step();
        Input.SetTouches();
    }

    string[] Playing() => voices.Where(v => v.isPlaying).Select(v => v.clip.name).ToArray();

    [Fact]
    public void ChosenInstrumentAndThemePlayTheTouchedKeysClip()
    {
        Load("MusicGame", Build);
        EngineHost.Step();
        Assert.Equal((true, false), (piano.gameObject.activeSelf, drums.gameObject.activeSelf));
        Assert.True(defaultTheme.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(MusicThemes.Default, InstrumentsThemeController.Instance.CurrentTheme);

        Touch(piano, 1, TouchPhase.Began);
        Assert.Equal(new[] { "re" }, Playing());
        Touch(piano, 1, TouchPhase.Moved);  // holding the key does not play it again
        Assert.Equal(new[] { "re" }, Playing());
        Touch(piano, 1, TouchPhase.Ended);
        Assert.False(piano.GetComponentInChildren<InstrumentTouch>().IsPressed);
        Touch(piano, 2, TouchPhase.Began);
        Assert.Equal(new[] { "re", "mi" }, Playing());

        drumsButton.OnClick();
        Assert.Equal((false, true), (piano.gameObject.activeSelf, drums.gameObject.activeSelf));
        Assert.True(drumsButton.transform.GetChild(0).gameObject.activeSelf);
        Assert.Empty(Playing());
        Assert.False(defaultTheme.gameObject.activeSelf);  // one theme for the drums: no theme choice shown
        Touch(drums, 0, TouchPhase.Began);
        Touch(drums, 0, TouchPhase.Moved);
        Touch(drums, 0, TouchPhase.Ended);
        Touch(drums, 1, TouchPhase.Began);
        Assert.Equal(new[] { "snare", "kick" }, Playing());
        Assert.Empty(EngineHost.Exceptions);
    }
}
