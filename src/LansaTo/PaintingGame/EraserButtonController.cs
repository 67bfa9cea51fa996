/*
 * A toggle button for erasing. The first tap saves the MousePainter brush colour, swaps in white
 * and shows the pressed sprite. The next tap puts the saved colour back and shows the normal
 * sprite. Each tap plays the eraser sound and mirrors the toggle into MousePainter.erase. Settings
 * must supply the AudioManager before the first tap, which PaintMechanics.GameStart does.
 */
using UnityEngine;
using TouchScript.Gestures;
using Es.InkPainter.Sample;

namespace LansaTo.PaintingGame
{
    public class EraserButtonController : MonoBehaviour
    {
        private PencilController pencil;
        private bool isPressed;
        public Sprite normal;
        public Sprite pressed;

        private Color eraseColor = Color.white;
        private Color lastColor;

        private AudioManager audioManager;

        private SpriteRenderer spriteRenderer;
        private TapGesture tapGesture;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            tapGesture = GetComponent<TapGesture>();

            tapGesture.Tapped += TapHandler;
        }

        void Start()
        {
        }

        public void Settings(AudioManager _audioManager)
        {
            audioManager = _audioManager;
        }

        /// <summary>
        /// Only resets the sprite and the flag; the brush colour and MousePainter.erase are left
        /// alone. PaintMechanics.OnColorChanged clears erase itself after calling this.
        /// </summary>
        public void ChangeToNormal(bool changeColorBack = true)
        {
            spriteRenderer.sprite = normal;
            isPressed = false;
        }

        private void ChangeToPressed()
        {
            spriteRenderer.sprite = pressed;

            lastColor = Singleton<MousePainter>.Instance.brush.Color;
            print(lastColor);
            Singleton<MousePainter>.Instance.brush.Color = eraseColor;            

            isPressed = true;
        }

        private void TapHandler(object sender, System.EventArgs e)
        {
            if (isPressed)
            {
                Singleton<MousePainter>.Instance.brush.Color = lastColor;
                ChangeToNormal(true);
            }
            else
            {
                ChangeToPressed();
            }

            audioManager.PlayEraserSound();
            Singleton<MousePainter>.Instance.erase = isPressed;
        }
    }
}
