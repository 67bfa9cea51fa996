/*
 * Raises the camera over a 60-second run. While TranslateIndependently is set, Update counts
 * _timeLeft down and moves the camera up in proportion to the elapsed time: 30 units over the
 * whole run, or 28 when _game is set. StartGame records the start position and turns off the
 * Animator so it no longer drives the transform; StartPosition puts the camera back at that
 * position.
 */
using DG.Tweening;
using UnityEngine;

namespace LansaTo.BalloonGame
{
    public class BalloonGameCameraController : MonoBehaviour
    {
        [SerializeField] private GameObject balloonContainers;
        [SerializeField] private GameObject hudCanvas;

        [SerializeField] private bool _game;

        [SerializeField] private Vector3 _initialPosition;

        private float _timeLeft = 60;
        private float _heightUpdate = 30f;

        [HideInInspector] public bool TranslateIndependently;

        private void Start()
        {
            if (_game)
                _heightUpdate = 28f;
        }

        private void Update()
        {
            // _timeLeft is never reset here, so the rise runs once for the life of this component.
            if (TranslateIndependently && _timeLeft > 0)
            {
                _timeLeft -= Time.deltaTime;

                float value = 60 - _timeLeft;

                UpdatePosition(value);
            }
        }

        public void StartGame()
        {
            _initialPosition = transform.position;
            balloonContainers?.SetActive(true);
            hudCanvas?.SetActive(true);

            Animator anim = GetComponent<Animator>();
            if (anim != null)
                anim.enabled = false;
        }

        public void UpdatePosition(float value)
        {
            float newYPos = _initialPosition.y;
            // At 15 seconds with a height of 30, the camera is 7.5 above the start. On the last
            // frame _timeLeft can dip below zero, so the rise can slightly pass the full height.
            newYPos += _heightUpdate * (value / 60.0f);
            transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
        }

        public void StartPosition()
        {
            transform.position = _initialPosition;
        }
    }
}
