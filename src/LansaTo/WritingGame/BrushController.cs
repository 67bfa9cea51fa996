/*
 * Moves a particle brush with the pointer and marks a letter's dots as traced. Each FixedUpdate
 * places the brush at the mouse position in world space. While the main particle system is
 * playing, it sets the current dot's IsPassed once the brush comes within 0.75 units of that dot.
 * GameManager calls ResetPencil for every new letter with a color and the letter.
 */
using UnityEngine;

namespace LansaTo.WritingGame
{
    public class BrushController : MonoBehaviour
    {

        private Letter currentLetter;
        private Color currentColor;
        private ParticleSystem pSystem;
        private ParticleSystem.MainModule pSystemMainModule;


        private void Awake()
        {
            pSystem = GetComponentInChildren<ParticleSystem>();
            pSystemMainModule = pSystem.main;
        }

        void Start()
        {

        }

        void FixedUpdate()
        {
            MovelPencil();
            CheckIfReachedNextStep();
        }

        void MovelPencil()
        {
            Vector3 mousePointerToWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10)); //z equals to camera distance off the canvas

            // A jump of more than 5 world units in one step stops emission from every child
            // particle system.
            if (Vector3.Distance(mousePointerToWorld, transform.position) > 5)
            {
                foreach (ParticleSystem childSystem in (GetComponentsInChildren<ParticleSystem>()))
                {
                    childSystem.Stop();
                }
            }
            transform.position = mousePointerToWorld;

        }

        void CheckIfReachedNextStep()
        {
            if (currentLetter != null)
            {
                // Dots count only while the particles are playing, so a brush stopped by a large
                // jump cannot pass dots.
                if (pSystem.isPlaying && currentLetter.CurrentDot != null && Vector3.Distance(currentLetter.CurrentDot.transform.position, transform.position) < 0.75f)
                {
                    currentLetter.CurrentDot.IsPassed = true;
                }

            }

        }

        public void ResetPencil(Color color, Letter letter)
        {
            if (pSystem != null)
            {
                // Clear removes the particles already drawn, and the color change goes through the
                // cached MainModule, which writes back to the system.
                pSystem.Clear();
                        currentColor = color;
                pSystemMainModule.startColor = color;
            }
                // Recentres the brush at the world origin and points the dot checks at the new
                // letter.
                transform.position = Vector2.zero;
                    currentLetter = letter;
            
        }
    }
}
