/*
 * Represents one playable key. It reads its instrument from the nearest parent
 * InstrumentController and subscribes to theme changes once. On each theme change it fetches its
 * clip from InstrumentsThemeController by _index. Pressed plays that clip through
 * MusicGameAudioController, and IsPressed blocks repeat plays until Released is called.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaTo.MusicGame
{
    public class InstrumentTouch : MonoBehaviour
    {
        [SerializeField] [FormerlySerializedAs("index")] private int _index;
        public bool IsPressed { get; private set; }

        private AudioClip _pressSound = null;

        private bool _isInitialized = false;
        private Instrument _instrument;

        void Awake()
        {
            // Needs an InstrumentController on this object or one of its parents, or this line
            // throws.
            _instrument = GetComponentInParent<InstrumentController>().Instrument;
        }

        private void Start()
        {
            Init();
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            // Start and OnEnable both call Init, and this flag keeps the theme handler from being
            // added twice.
            if (_isInitialized)
                return;

            _isInitialized = true;

            _instrument = GetComponentInParent<InstrumentController>().Instrument;

            InstrumentsThemeController.Instance.OnChangeTheme += OnChangeTheme;
        }

        private void OnChangeTheme(MusicThemes theme)
        {
            GetSound();
        }

        private void GetSound()
        {
            _pressSound = InstrumentsThemeController.Instance.GetClip(_instrument, _index);
        }

        public void Pressed()
        {
            if (this.IsPressed)
                return;

            // Fetches the clip on first use if no theme change has set one yet.
            if (_pressSound == null)
            {
                GetSound();
            }

            this.IsPressed = true;

            MusicGameAudioController.Instance.PlaySound(_pressSound, transform.position);
        }

        public void Released()
        {
            if (!this.IsPressed)
                return;

            this.IsPressed = false;
        }
    }
}
