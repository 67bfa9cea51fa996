/*
 * One sweet on the plate. While an ant carries it, the sweet follows the ant every physics step.
 * One tap rescues it, pays the ant's manager two points, sends the ant off at turbo speed and
 * marks the ant killed. Once free, it eases back to where it stood when last enabled. Stolen hides
 * it when a carrying ant is retired off screen.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;
using DG.Tweening;

namespace LansaTo.SaveTheCookieGame
{
    public class SweetController : MonoBehaviour
    {
        private const float Y_LIMIT = 6.0f;
        private const float X_LIMIT = 9.0f;

        private AntController _ant;
        private int _tapCounter;

        [HideInInspector] public Vector3 InitialPosition;
        [HideInInspector] public bool BeingCarriedAway;        

        private SpriteRenderer _spriteRenderer;
        [SerializeField] private AudioSource _source;
        private TapGesture _gestureContainer;

        [SerializeField] private CookieParticle CookieParticle;

        private void Awake()
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            _gestureContainer = GetComponent<TapGesture>();
            _source = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            // Recorded on every enable. ResetAllCookies moves the sweet home before reactivating
            // it, so the value recorded then is the same home spot.
            InitialPosition = transform.position;
            _gestureContainer.Tapped += TapHandler;
        }
      
        private void OnDisable()
        {
            _gestureContainer.Tapped -= TapHandler;
        }

        private void Start()
        {
        }
      
        private void FixedUpdate()
        {
            if(BeingCarriedAway)
            {
                transform.position = _ant.transform.position;
            }
            else {

                if (transform.position != InitialPosition)
                {                    
                    // Moves a share of the remaining gap each step: with a 0.02 s fixed step the
                    // factor is 0.1, so a sweet 2 units away moves 0.2. Unity's approximate vector
                    // equality ends the easing once it is close enough.
                    transform.position = Vector3.Lerp(transform.position, InitialPosition, 5f * Time.deltaTime);
                }
            }
        }

        public void Grab(AntController ant)
        {
            _ant = ant;
            _tapCounter = 0;
            BeingCarriedAway = true;
        }

        public void Stolen()
        {
            gameObject.SetActive(false);
        }

        private void TapHandler(object sender, EventArgs e)
        {
            if (BeingCarriedAway)
            {
                if (_source == null)
                {
                    _source = GetComponent<AudioSource>();
                    Debug.Log("#ALEX# Setting AudioSource");
                }
                _source.Play();
                _tapCounter++;

                if (_spriteRenderer == null)
                {
                    _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
                    Debug.Log("#ALEX# Setting SpriteRenderer");
                }
                
                _spriteRenderer.transform.DOShakePosition(0.25f, 0.5f, 0, 90f, false, false);

                // Grab reset the counter to 0, so after this tap it is 1 and the sweet is released
                // on the first tap.
                BeingCarriedAway &= _tapCounter < 1;

                _ant.CookiePoint(2);
                _ant.GoBack(true);
                // Marking the ant killed makes taps on it do nothing and lets its Update retire it
                // once it is off screen.
                _ant.WasKilled = true;
                CookieParticle.Explode(this.transform.position);
            }
        }
    }
}
