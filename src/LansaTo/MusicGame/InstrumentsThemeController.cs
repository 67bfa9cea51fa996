/*
 * Serves the audio clip for an instrument key under the current theme and exposes itself through a
 * static Instance. SetTheme swaps the active InstrumentTheme and raises OnChangeTheme. Keys
 * respond by fetching new clips, and the audio controller responds by stopping playback. GetClip
 * falls back to the Default theme when the current theme has no clips for the instrument.
 * GetAvailableThemes lists the themes that do have clips for it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System.Collections.Generic;

namespace LansaTo.MusicGame
{
    public class InstrumentsThemeController : MonoBehaviour
    {
        [SerializeField] private InstrumentTheme[] _themes;
        private InstrumentTheme _currentInstrumentTheme;
        private InstrumentTheme _defaultInstrumentTheme;

        public static InstrumentsThemeController Instance { get; private set; }

        public MusicThemes CurrentTheme { get; private set; }

        public event Action<MusicThemes> OnChangeTheme;

        private void Awake()
        {
            Instance = this;
            // None stands for no selection, so the first SetTheme call with any other theme,
            // Default included, goes through.
            CurrentTheme = MusicThemes.None;
            _defaultInstrumentTheme = this.GetTheme(MusicThemes.Default);
        }

        private void Start()
        {

        }

        public AudioClip GetClip(Instrument instrument, int index)
        {
            // The current theme stays null until SetTheme finds a matching theme in _themes.
            var instrumentData = _currentInstrumentTheme.GetInstrumentData(instrument);

            if (instrumentData == null || instrumentData.AudioClips.Length < 1)
            {
                instrumentData = _defaultInstrumentTheme.GetInstrumentData(instrument);
            }

            // The index must fall inside the chosen clip array. Example: a theme with 8 clips for
            // Piano serves indexes 0 to 7.
            return instrumentData.AudioClips[index];
        }

        private InstrumentTheme GetTheme(MusicThemes theme)
        {
            return _themes.FirstOrDefault(t => t.Theme == theme);
        }

        public void SetTheme(MusicThemes theme)
        {
            // Setting the same theme again changes nothing and fires no event, so listeners do not
            // stop their sounds.
            if (theme == CurrentTheme)
                return;

            // A theme that is not in _themes leaves the current theme null, while CurrentTheme
            // still changes.
            _currentInstrumentTheme = GetTheme(theme);
            CurrentTheme = theme;

            OnChangeTheme?.Invoke(CurrentTheme);
        }

        public List<MusicThemes> GetAvailableThemes(Instrument instrument)
        {
            List<MusicThemes> list = new List<MusicThemes>();

            // A theme counts only if it has an entry for the instrument with at least one clip,
            // which is the same test GetClip uses before falling back.
            foreach(var theme in _themes.Where(t => t.GetInstrumentData(instrument) != null)
                .Where(t => t.GetInstrumentData(instrument).AudioClips.Length > 0).ToArray())
            {
                list.Add(theme.Theme);
            }

            return list;
        }

        [Serializable]
        private class InstrumentTheme
        {
            public MusicThemes Theme;
            public InstrumentThemeData[] Data;

            public InstrumentThemeData GetInstrumentData(Instrument instrument)
            {
                return this.Data.FirstOrDefault(d => d.Instrument == instrument);
            }
        }

        [Serializable]
        private class InstrumentThemeData
       {
            public Instrument Instrument;
            [FormerlySerializedAs("_audioClips")]
            public AudioClip[] AudioClips;
        }
    }
}
