/*
 * Plays the music game with simulated touches. The piano and the default theme come first. A key
 * touched in the Began phase starts its clip, while a held or moved touch does not restart it. Two
 * fingers press two keys in the same frame. Choosing the drums hides the piano, stops all sound
 * and hides the theme choice.
 */
using System.Linq;
using LansaTo.MusicGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class MusicGameTests
{
    public MusicGameTests() => TestApp.Reset();

    /// <summary>
    /// Sends one frame with a single touch by finger 0 on the given key and moves the mouse there
    /// too. It then clears the touches so the next frame has none.
    /// </summary>
    static void Touch(InstrumentController instrument, int key, TouchPhase phase)
    {
        var position = ScreenOf(instrument.transform.GetChild(key));
        Input.mousePosition = position;  // the engine mirrors the first touch on the mouse
        Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = position });
        EngineHost.Step();
        Input.SetTouches();
    }

    /// <summary>
    /// Names of the clips whose audio sources under the music audio controller are still playing.
    /// </summary>
    static string[] Playing() => Object.FindObjectOfType<MusicGameAudioController>().GetComponentsInChildren<AudioSource>()
        .Where(v => v.isPlaying).Select(v => v.clip.name).ToArray();

    [Fact]
    public void ChosenInstrumentAndThemePlayTheTouchedKeysClip()
    {
        OpenThroughApp("MusicGame");
        var (piano, drums) = (ShellApp.Find<InstrumentController>("Piano"), ShellApp.Find<InstrumentController>("Drums"));
        var defaultTheme = ShellApp.Find<ThemeSelectionButton>("DefaultTheme");
        Assert.Equal((true, false), (piano.gameObject.activeSelf, drums.gameObject.activeSelf));
        Assert.True(defaultTheme.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(MusicThemes.Default, InstrumentsThemeController.Instance.CurrentTheme);

        Touch(piano, 1, TouchPhase.Began);
        Assert.Equal(new[] { "re" }, Playing());
        // Still a single re after the Moved frame, so a held touch counts as no new press.
        Touch(piano, 1, TouchPhase.Moved);  // holding the key does not play it again
        Assert.Equal(new[] { "re" }, Playing());
        Touch(piano, 1, TouchPhase.Ended);
        Assert.False(piano.GetComponentsInChildren<InstrumentTouch>()[1].IsPressed);
        Touch(piano, 2, TouchPhase.Began);
        // re still sounds next to mi, so releasing a key does not cut its clip.
        Assert.Equal(new[] { "re", "mi" }, Playing());

        // Two fingers: each presses the key under it, and the first key stays held while the second is pressed.
        var keys = piano.GetComponentsInChildren<InstrumentTouch>();
        Touch(piano, 2, TouchPhase.Ended);
        // Both touches begin in the same frame; finger 0 is mirrored on the mouse, as in Touch.
        Input.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = ScreenOf(keys[3]) },
            new Touch { fingerId = 1, phase = TouchPhase.Began, position = ScreenOf(keys[4]) });
        Input.mousePosition = ScreenOf(keys[3]);
        EngineHost.Step();
        Input.SetTouches();
        Assert.Equal((true, true), (keys[3].IsPressed, keys[4].IsPressed));

        var drumsButton = ShellApp.Find<Button>("DrumsButton");
        drumsButton.onClick.Invoke();
        Assert.Equal((false, true), (piano.gameObject.activeSelf, drums.gameObject.activeSelf));
        Assert.True(drumsButton.transform.GetChild(0).gameObject.activeSelf);
        // Switching to the drums silences every source.
        Assert.Empty(Playing());
        Assert.False(defaultTheme.gameObject.activeSelf);  // one theme for the drums: no theme choice shown
        Touch(drums, 0, TouchPhase.Began);
        Touch(drums, 0, TouchPhase.Moved);
        Touch(drums, 0, TouchPhase.Ended);
        Touch(drums, 1, TouchPhase.Began);
        // Drum key 0 plays kick and key 1 plays snare; the Moved and Ended frames in between add
        // no sound.
        Assert.Equal(new[] { "kick", "snare" }, Playing());
        Assert.Empty(EngineHost.Exceptions);
    }
}
