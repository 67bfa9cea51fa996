/*
 * Keeps one theme button highlighted and passes each choice on to InstrumentsThemeController. It
 * exposes itself through a static Instance. Start clears every button and selects Default. On each
 * instrument change, it shows only the buttons for themes that the instrument has clips in.
 */
using UnityEngine;
using System;
using System.Linq;

namespace LansaTo.MusicGame
{
    public class ThemeSelectionController : MonoBehaviour
    {
        [SerializeField] private ThemeSelectionData[] _themes;

        private ThemeSelectionData _currentTheme;

        public static ThemeSelectionController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            InstrumentSelectionController.Instance.OnChangeInstrument += this.OnChangeInstrument;

            foreach(var theme in _themes)
            {
                theme.Deselect();
            }

            this.SelectTheme(MusicThemes.Default);
        }

        public void SelectTheme(MusicThemes theme)
        {
            var themeToSelect = _themes.FirstOrDefault(i => i.Theme == theme);

            // A theme without a configured entry is ignored.
            if (themeToSelect == null)
                return;

            // Unlike instrument selection, picking the current theme again still runs here, and
            // InstrumentsThemeController then ignores the repeat.
            _currentTheme?.Deselect();
            _currentTheme = themeToSelect;
            _currentTheme.Select();

            InstrumentsThemeController.Instance.SetTheme(theme);
        }

        private void OnChangeInstrument(Instrument instrument)
        {
            var themes = InstrumentsThemeController.Instance.GetAvailableThemes(instrument);

            foreach(var theme in _themes)
            {
                // Buttons appear only when there is a real choice: with 2 or more themes for the
                // instrument the matching buttons show, and with 0 or 1 all are hidden.
                if(themes.Count > 1)
                    theme.Button.gameObject.SetActive(themes.Contains(theme.Theme));
                else
                    theme.Button.gameObject.SetActive(false);
            }
        }

        [Serializable]
        private class ThemeSelectionData
        {
            public MusicThemes Theme;
            public ThemeSelectionButton Button;

            public void Select()
            {
                Button?.Select();
            }

            public void Deselect()
            {
                Button?.Deselect();
            }
        }
    }
}
