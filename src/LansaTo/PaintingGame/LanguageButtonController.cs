/*
 * One language button in a group under a LanguageController. A tap shows the pressed sprite and
 * reports the button's language. Every button in the group listens to the controller's change
 * event, so only the one matching the new language stays pressed. A button left at None logs an
 * error in Awake but still reacts to taps.
 */
using UnityEngine;
using TouchScript.Gestures;

namespace LansaTo.PaintingGame
{
    public class LanguageButtonController : MonoBehaviour
    {
        [SerializeField] private LanguageController.Language myLanguage = LanguageController.Language.None;

        [SerializeField] private Sprite normal;
        [SerializeField] private Sprite pressed;

        private LanguageController controller;

        private SpriteRenderer spriteRenderer;
        private TapGesture tapGesture;

        void Awake()
        {
            if (myLanguage == LanguageController.Language.None)
                Debug.LogErrorFormat("#PAINTING-GAME# The Language Button {0} is not properly set. Please set proper language at {0} object.", transform.name);

            controller = GetComponentInParent<LanguageController>();
            controller.OnChanged += OnLanguageChanged;

            spriteRenderer = GetComponent<SpriteRenderer>();
            tapGesture = GetComponent<TapGesture>();

            tapGesture.Tapped += TapHandler;
        }

        private void ChangeToNormal()
        {
            spriteRenderer.sprite = normal;            
        }

        private void ChangeToPressed()
        {
            spriteRenderer.sprite = pressed;            
        }

        private void OnLanguageChanged(LanguageController.Language language)
        {
            if (language != myLanguage)
            {
                ChangeToNormal();
            }
            else
            {
                ChangeToPressed();
            }
        }

        private void TapHandler(object sender, System.EventArgs e)
        {
            // The pressed sprite is set at once. The event that follows sets it again and returns
            // the other buttons to normal.
            ChangeToPressed();
            controller.InformNewLanguage(myLanguage);
        }
    }
}
