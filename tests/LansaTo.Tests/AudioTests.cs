/*
 * Checks sound from two sides: the first test follows the main music and the sound button through
 * scene changes, the second builds bare objects carrying the audio components and drives toggles,
 * taps and snapshots directly. Both read the user settings and the master mixer snapshot held by
 * GameManagerSingleton, which these components change, and the one-shots recorded by ShellApp.Sfx.
 */
using System.Collections.Generic;
using LansaTo.Example;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class AudioTests
    {
        public AudioTests() => TestApp.Reset();

        static GameManagerSingleton Game => GameManagerSingleton.Instance;
        /// <summary>
        /// Null while the mixer has no current snapshot.
        /// </summary>
        static string Mixer => Game.MasterMixer.CurrentSnapshot?.name;

        [Fact]
        public void MainMusicPausesInGamesAndTheSoundButtonTurnsAllSoundOff()
        {
            ShellApp.BootToMain();
            var music = BgmHandler.Instance.GetComponent<AudioSource>();
            Assert.Equal("main_theme", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.Equal("EnabledBGM", Mixer);

            ShellApp.Navigate(() => SceneNavigation.Instance.GoTo("MemoryGame"), "MemoryGame");
            // The music stops inside a game and plays again on the Games screen.
            Assert.False(music.isPlaying);
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToGames(), "Games");
            Assert.True(music.isPlaying);
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");

            var soundButton = ShellApp.Find<SoundSettingsButton>("SoundButton");
            // One tap turns both music and effects off and shows the sound_off sprite; the second
            // tap turns both back on.
            soundButton.GetComponent<Button>().onClick.Invoke();
            Assert.False(Game.UserSettings.AllowedBGM || Game.UserSettings.AllowedSFX);
            Assert.Equal("DisabledBGM", Mixer);
            Assert.Equal("sound_off", soundButton.GetComponent<Image>().sprite.name);
            soundButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(Game.UserSettings.AllowedBGM && Game.UserSettings.AllowedSFX);
            Assert.Equal("EnabledBGM", Mixer);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void SettingsTogglesTapSoundsGameTracksAndTheTutorialSnapshot()
        {
            ScrollbarController toggle = null;
            PlaySoundWithButton tapSound = null;
            // Set and SetEnum write the named field and return the component, which allows the
            // chained calls.
            EngineHost.Build(() =>
            {
                var row = new GameObject("MusicToggle", typeof(Image), typeof(Toggle));
                toggle = row.AddComponent<ScrollbarController>();
                row.AddComponent<AudioControllerToggle>().SetEnum("myType", 1);
                tapSound = new GameObject("Duck", typeof(TapGesture)).AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("quack")).Set("_gestureInsteadButton", true);
                new GameObject("GameMusic", typeof(AudioSource)).AddComponent<GameBgmControl>()
                    .Set("trackList", new List<AudioClip> { Shell.Clip("track_1"), Shell.Clip("track_2"), Shell.Clip("track_3") });
            });
            // Three frames let the new components start before the toggle is read.
            EngineHost.Run(3);
            Assert.True(toggle.IsOn);
            // Switching this toggle off affects only the music: effects stay allowed and the mixer
            // moves to DisabledBGM.
            toggle.GetComponent<Toggle>().isOn = false;
            Assert.False(Game.UserSettings.AllowedBGM);
            Assert.True(Game.UserSettings.AllowedSFX);
            Assert.Equal("DisabledBGM", Mixer);

            var gameMusic = GameObject.Find("GameMusic").GetComponent<AudioSource>();
            Assert.True(gameMusic.isPlaying);
            // The game music must start on the first or the second track, never the third.
            Assert.Contains(gameMusic.clip.name, new[] { "track_1", "track_2" });

            tapSound.GetComponent<TapGesture>().Tap();
            GameManagerSingleton.isPlayingTutorial = true;
            tapSound.GetComponent<TapGesture>().Tap();
            // The tap during the tutorial plays nothing, so only the first tap left a one-shot.
            Assert.Single(ShellApp.Sfx.OneShots);
            GameManagerSingleton.isPlayingTutorial = false;
            var switchSound = new GameObject("Switch", typeof(ExtensionsToggle)).AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("click"));
            switchSound.PlaySound();
            // While its ExtensionsToggle is off the switch plays no sound; once on, its click
            // becomes the second one-shot.
            Assert.Single(ShellApp.Sfx.OneShots);
            switchSound.GetComponent<ExtensionsToggle>().IsOn = true;
            switchSound.PlaySound();
            Assert.Equal("click", ShellApp.Sfx.OneShots[1].name);

            Game.ToggleSnapshot("Tutorial");
            Assert.Equal("Tutorial", Mixer);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
