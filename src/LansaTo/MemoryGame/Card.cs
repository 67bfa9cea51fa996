/*
 * A memory-game card that flips on tap and hands itself to the Playmat singleton for comparison.
 * The _faceUp flag gates taps: Start calls ShowCards, which holds _faceUp true for two seconds, so
 * early taps are ignored. A tap on a face-down card, while the board is not comparing, plays the
 * flip trigger and sound, sets _faceUp and passes the card to Playmat.SetCardsForMatch. Playmat
 * then calls back with match, mismatch or reset. Mismatch and unflip clear _faceUp so the card can
 * be tapped again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


namespace LansaTo.MemoryGame
{
    public class Card : Versioned
    {
        #region Atributes

        SpriteRenderer _frontSpriteRenderer;

        public string CardType;
        /// <summary>
        /// True while the card counts as face-up; taps are ignored while it is set.
        /// </summary>
        [SerializeField] bool _faceUp;

        private const string ANIMATION_TRIGGER_FLIP = "Flip";
        private const string ANIMATION_TRIGGER_UNFLIP = "Unflip";
        private const string ANIMATION_TRIGGER_MISMATCH = "Mismatch";

        [SerializeField] private AudioClip _flipClip;
        [SerializeField] private AudioClip _unflipClip;
        [SerializeField] private AudioClip _victoryClip;

        #endregion

        #region References

        private TouchScript.Gestures.TapGesture _tapGesture;
        private Animator _animator;
        private AudioSource _source;

        #endregion

        #region Built-in Methods

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _source = GetComponent<AudioSource>();
            _tapGesture = GetComponent<TouchScript.Gestures.TapGesture>();
            _tapGesture.Tapped += TapGestureHandler;
            _frontSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
        private void Start()
        {
            ShowCards();
        }
        #endregion

        #region Own Methods
        public void ShowCards()
        {
            Debug.Log("SHOW CARDS");
            _faceUp = true;
            StartCoroutine(ShowingCards());
        }

        private IEnumerator ShowingCards()
        {
            yield return new WaitForSeconds(2.0f);
            _faceUp = false;
            Debug.Log("BACK TO FALSE");
        }
        public void SetSprites(Sprite sprite)
        {
            // The sprite's name becomes the match key, so two cards match exactly when their
            // sprites share a name.
            CardType = sprite.name;
            _frontSpriteRenderer.sprite = sprite;
        }

        public void ResetCard()
        {
            Unflip();
            _faceUp = false;
        }

        public void CallMatch()
        {
            _source.PlayOneShot(_victoryClip, 0.5f);
        }
        public void CallMismatch()
        {
            _animator.SetTrigger(ANIMATION_TRIGGER_MISMATCH);
            _source.PlayOneShot(_unflipClip);
            _faceUp = false;
        }
        public void Unflip()
        {
            _animator.SetTrigger(ANIMATION_TRIGGER_UNFLIP);
            _source.PlayOneShot(_unflipClip);
            _faceUp = false;
        }

        #endregion

        #region Delegates

        void TapGestureHandler(object sender, EventArgs e)
        {         
            // Blocked while Playmat is comparing a pair, so a third card cannot be flipped until
            // Compare resets the state.
            if (_faceUp == false && Playmat.GetPlaymat().State != Playmat.BoardState.Comparing)
            {
                Debug.Log("oe");
                _animator.SetTrigger(ANIMATION_TRIGGER_FLIP);
                _source.PlayOneShot(_flipClip);
                _faceUp = true;
                Playmat.GetPlaymat().SetCardsForMatch(this);
            }
        }

        #endregion
    }
}
