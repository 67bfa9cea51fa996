/*
 * Plays short clips on a fixed pool of child AudioSources and exposes itself through a static
 * Instance. PlaySound takes the first source that is not playing, moves it to the given position
 * and plays the clip. When every source is busy, it logs a warning and drops the sound. All
 * sources stop when the instrument or the theme changes.
 */
using UnityEngine;
using System.Linq;

namespace LansaTo.MusicGame
{
    public class MusicGameAudioController : MonoBehaviour
    {
        public static MusicGameAudioController Instance { get; private set; }

        private AudioSource[] _sources;

        private void Awake()
        {
            Instance = this;
            _sources = GetComponentsInChildren<AudioSource>();
        }

        private void Start()
        {
            // Subscribes in Start because Unity runs every scene object's Awake, where the other
            // controllers set Instance, before any Start.
            InstrumentSelectionController.Instance.OnChangeInstrument += this.OnChangeInstruments;
            InstrumentsThemeController.Instance.OnChangeTheme += this.OnChangeTheme;
        }

        private void OnChangeInstruments(Instrument instrument)
        {
            this.StopAll();
        }

        private void OnChangeTheme(MusicThemes theme)
        {
            this.StopAll();
        }

        public void PlaySound(AudioClip sound, Vector3 position)
        {
            var source = this.GetSource();

            if (source == null)
            {
                Debug.LogWarning("YOU NEED MORE THAN " + _sources.Length + " AUDIO SOURCES");
                return;
            }

            source.transform.position = position;
            source.clip = sound;
            source.Play();
        }

        public void StopAll()
        {
            foreach(var source in _sources)
            {
                source.Stop();
            }
        }

        private AudioSource GetSource()
        {
            return _sources.FirstOrDefault(s => !s.isPlaying);
        }
    }
}
