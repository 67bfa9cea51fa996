/*
 * Runs the painting game. It shows one painting at a time from a serialized list, labels it and
 * plays its name in the current language, and moves through the list when the scroll buttons ask.
 * In Awake it wires itself to the palette and language controllers among its children. As a
 * result, colour taps play the colour's name and end eraser mode, and language changes rebuild the
 * current painting. Switching paintings takes two steps: RestartPainting hides and clears the
 * current one, then CreatePainting shows the one at index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Es.InkPainter.Sample;

namespace LansaTo.PaintingGame
{
    public class PaintMechanics : MonoBehaviour
    {
        [SerializeField] private List<PaintingController> listPaintings = new List<PaintingController>();

        private int index = 0;
        private PaintingController paint;

        private bool isPainting;
        public Text paintingNameText;

        [SerializeField] private GameObject _forwardButton;
        [SerializeField] private GameObject _backButton;

        /// <summary>
        /// Writing through this property, not the field, keeps the arrows in step: back shows for
        /// any index above 0, and forward for any index short of the last. With 4 paintings,
        /// setting 3 shows back and hides forward; setting 0 hides back and shows forward. The
        /// starting 0 never passes through the setter, so the initial button states come from the
        /// scene.
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;

                if (!_backButton.activeSelf && index != 0)
                    _backButton.SetActive(true);
                else if (_backButton.activeSelf && index == 0)
                    _backButton.SetActive(false);


                if (!_forwardButton.activeSelf && index + 1 != listPaintings.Count)
                    _forwardButton.SetActive(true);
                else if (_forwardButton.activeSelf && index + 1 == listPaintings.Count)
                    _forwardButton.SetActive(false);
            }
        }

        private PaletteController palette;
        private EraserButtonController eraserButton;
        private PencilSizeController pencilSizeController;
        private LanguageController languageController;
        private AudioManager audioManager;

        void Awake()
        {
            audioManager = GetComponentInChildren<AudioManager>();

            palette = GetComponentInChildren<PaletteController>();
            palette.OnChanged += OnColorChanged;

            eraserButton = GetComponentInChildren<EraserButtonController>();

            pencilSizeController = GetComponentInChildren<PencilSizeController>();

            languageController = GetComponentInChildren<LanguageController>();
            languageController.OnChanged += OnLanguageChanged;
        }

        void Start()
        {
            GameStart();
        }

        public void GameStart()
        {
            isPainting = true;
            eraserButton.Settings(audioManager);
            CreatePainting();
        }

        public void CreatePainting()
        {
            // Does nothing while a painting is shown, so RestartPainting has to clear paint first.
            if (paint == null)
            {
                paint = listPaintings[index];
                paint.gameObject.SetActive(true);

                // Name and sound follow the stored language. If none of the three matches, the
                // painting is shown with the label unchanged and no sound.
                if (languageController.GetLanguage == LanguageController.Language.PT_BR)
                {
                    paintingNameText.text = paint.portugueseName;
                    audioManager.PlaySingleClip(paint.portugueseSound);
                }
                else if (languageController.GetLanguage == LanguageController.Language.US_EN)
                {
                    paintingNameText.text = paint.englishName;
                    audioManager.PlaySingleClip(paint.englishSound);
                }
                else if (languageController.GetLanguage == LanguageController.Language.ES_SP)
                {
                    paintingNameText.text = paint.spanishName;
                    audioManager.PlaySingleClip(paint.spanishSound);
                }
            }
        }

        public void RestartPainting()
        {
            eraserButton.ChangeToNormal(false);
            paint.gameObject.SetActive(false);
            paint = null;
        }
               

        private void OnColorChanged(ColorController color)
        {
            if (languageController.GetLanguage == LanguageController.Language.PT_BR)
            {
                audioManager.PlaySingleClip(color.portugueseClip);
            }
            else if (languageController.GetLanguage == LanguageController.Language.US_EN)
            {
                audioManager.PlaySingleClip(color.englishClip);
            }
            else if (languageController.GetLanguage == LanguageController.Language.ES_SP)
            {
                audioManager.PlaySingleClip(color.spanishClip);
            }

            // Picking a colour ends eraser mode: the button returns to normal and MousePainter
            // stops erasing. The tapped swatch has already set the brush colour.
            eraserButton.ChangeToNormal(false);
            Singleton<MousePainter>.Instance.erase = false;
        }

        private void OnLanguageChanged(LanguageController.Language language)
        {
            // Before the first painting exists this does nothing. Afterwards, the painting is
            // rebuilt to refresh its name and sound in the new language.
            if (paint != null)
            {
                RestartPainting();
                CreatePainting();
            }
        }

        public void ScrollPainting(PaintingScrollButtonController.Way way)
        {
            if (way == PaintingScrollButtonController.Way.Forward)
            {
                // The bounds use the field before the step. Forward needs index below Count - 1
                // and backward needs index of at least 1, so index stays inside the list. A None
                // direction matches neither branch.
                if (index < listPaintings.Count -1 && isPainting)
                {
                    Index++;
                    RestartPainting();
                    CreatePainting();
                }
            }
            else if(way == PaintingScrollButtonController.Way.Backward)
            {
                if (index >= 1 && isPainting)
                {
                    Index--;
                    RestartPainting();
                    CreatePainting();
                }
            }
        }
    }
}
