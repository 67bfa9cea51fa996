/*
 * Inflates a sprite balloon by a fixed step on each pump and shrinks it every frame while active.
 * Once it is large it shows a distorted sprite, and past a limit it bursts. SetBalloon sets the
 * sprites and starts the per-frame loop. Explode hides the balloon, stops the loop and raises
 * OnExploded, so SetBalloon must be called again.
 */
using UnityEngine;

namespace LansaTo.ClickerGame
{
    public class BalloonController : MonoBehaviour
    {
        /// <summary>
        /// Call when exploded
        /// </summary>
        public OnBalloonExploded OnExploded;

        const float COUNTER_TAP_FORCE = .35f;
        const float TAP_FORCE = .35f;

        /// <summary>
        /// Gates Update; true only between SetBalloon and Explode.
        /// </summary>
        bool isTapping = false;

        Sprite normalBalloon;
        Sprite distortedBalloon;
        SpriteRenderer spriteRenderer;


        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        private void Start()
        {

        }


        private void Update()
        {
            if (isTapping)
            {
                AddCounterTapForce();
                SizeControl();
            }
        }

        public void SetBalloon(Sprite _normalBalloon, Sprite _distortedBalloon)
        {
            spriteRenderer.color = Color.white;
            normalBalloon = _normalBalloon;
            distortedBalloon = _distortedBalloon;
            spriteRenderer.sprite = normalBalloon;
            transform.localScale = new Vector3(.7f, .7f, .7f);
            isTapping = true;
        }

        void AddCounterTapForce()
        {
            if (transform.localScale.x > .5f && transform.localScale.y > .5f)
            {
                // Scaling by deltaTime shrinks about 0.35 per second, and this stops near 0.5.
                transform.localScale -= new Vector3(COUNTER_TAP_FORCE, COUNTER_TAP_FORCE, 0) * Time.deltaTime;
            }
        }

        public void PumpAir(System.Action onFinish)
        {
            // Pumping works even when inactive. From 0.7, seven pumps reach 3.15, which bursts on
            // the next frame.
            transform.localScale += new Vector3(TAP_FORCE, TAP_FORCE, 0);
            onFinish?.Invoke();
          
        }
        void SizeControl()
        {
            // Each check needs both axes, which always change together.
            if (transform.localScale.x > 1.5f && transform.localScale.y > 1.5f)
            {
                spriteRenderer.sprite = distortedBalloon;
            }
            else
            {
                spriteRenderer.sprite = normalBalloon;
            }

            if (transform.localScale.x > 3f && transform.localScale.y > 3f)
            {
                Explode();
            }
        } 
        void Explode()
        {
            // Alpha zero hides the balloon without disabling it, and SetBalloon restores white.
            spriteRenderer.color = new Color(1, 1, 1, 0);
            transform.localScale = new Vector3(.7f, .7f, .7f);
            isTapping = false;
            OnExploded?.Invoke();
        }

        public delegate void OnBalloonExploded();
    }
}
