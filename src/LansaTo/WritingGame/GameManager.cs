/*
 * Runs the letter tracing game over an ordered list of Letter objects. GameStart sets the previous
 * and next buttons for the current index. It then calls SpawnLetter, which activates the letter at
 * that index in a random palette color, and SetPencil, which resets the brush in a different
 * random color. When a letter reports completion, OnFinishLetter plays the success particles, and
 * LetterDelay moves to the next letter after one second. The buttons and RestartLetter move
 * through or repeat the letters by the same GameStart path, with the index wrapping at both ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaTo.WritingGame
{

    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Index into lettersList of the letter on screen; it starts at 0 and wraps around.
        /// </summary>
        int indexLetter;

        public Letter letter;

        [SerializeField]
        private List<Letter> lettersList = new List<Letter>();
        [SerializeField]
        private GameObject lettersContainer;
        /// <summary>
        /// RestartLetter clears this flag to skip the letter's clip once, and SpawnLetter sets it
        /// back.
        /// </summary>
        private bool playLetterSound = true;

        [SerializeField]
        private List<Color> palette = new List<Color>();
        public Color randomDrawColor;
        public Color randomLetterColor;

        [SerializeField]
        private BrushController pencil;
        [SerializeField]
        private TracerFlare tracer;
        [SerializeField]
        private ParticleSystem correct;
        [SerializeField]
        private AudioManager audioManager;

        [SerializeField]
        private GameObject callNextLetterButton;
        [SerializeField]
        private GameObject callPreviousLetterButton;
        [SerializeField]
        private ParticleLauncher pLauncher;

        private void Awake()
        {
            // Only letters set in the inspector are deactivated here, and letters found later by
            // GetLetters are not.
            if (lettersList != null && lettersList.Count > 0)
            {
                foreach (Letter letter in lettersList)
                {
                    letter.Deactivate();
                }
            }

            callPreviousLetterButton.SetActive(false);
            GetLetters();
            GameStart();
        }

        private void GetLetters()
        {
            // Should only fetch from game objects, should not overwrite configured letters in the inspector
            if (lettersList == null || lettersList.Count == 0)
            {
                // Collects only active children, because GetComponentsInChildren is called here
                // without includeInactive.
                lettersList = lettersContainer.GetComponentsInChildren<Letter>().ToList();
            }
        }

        private void SpawnLetter()
        {
            // An index past the end of the list logs a message and leaves the old letter active.
            if (indexLetter < lettersList.Count)
            {
                if (playLetterSound) audioManager.PlayerLetterClip(indexLetter);
                playLetterSound = true;
                if (letter != null)
                {
                    Debug.LogFormat("#WRITING-GAME# Deactivating old letter: {0}", letter.transform.name);
                    letter.Deactivate();
                    letter = null;
                }

                letter = lettersList[indexLetter];
                Debug.LogFormat("#WRITING-GAME# Activating new letter: {0}", letter.transform.name);
                // Random.Range with int arguments excludes the upper bound, so every palette entry
                // can be drawn, and an empty palette throws here.
                randomLetterColor = palette[UnityEngine.Random.Range(0, palette.Count)];

                // With two or more colors, the draw repeats until the letter color differs from
                // the current brush color, and a single color is used for both.
                if (palette.Count > 1)
                {
                    while (randomLetterColor == randomDrawColor)
                    {
                        randomLetterColor = palette[UnityEngine.Random.Range(0, palette.Count)];
                    }
                }

                letter.Activate(randomLetterColor, tracer, OnFinishLetter);
            }
            else
            {
                Debug.Log("#WRITING-GAME# There are no more letters");
            }

        }

        private void SetPencil()
        {
            Debug.Log("#WRITING-GAME# Reseting Pencil");
            // This is drawn after SpawnLetter, so it is kept apart from the letter color that was
            // just chosen.
            randomDrawColor = palette[UnityEngine.Random.Range(0, palette.Count)];

            if (palette.Count > 1)
            {
                while (randomDrawColor == randomLetterColor)
                {
                    randomDrawColor = palette[UnityEngine.Random.Range(0, palette.Count)];
                }
            }

            pencil.ResetPencil(randomDrawColor, letter);
        }

        public void GameStart()
        {
            // Example with 5 letters: index 0 shows only next, index 4 only previous, and 1 to 3
            // show both. With one letter the first case wins and only next shows.
            if (indexLetter == 0)
            {
                callPreviousLetterButton.SetActive(false);
                callNextLetterButton.SetActive(true);
            }
            else if (indexLetter == lettersList.Count - 1)
            {
                callPreviousLetterButton.SetActive(true);
                callNextLetterButton.SetActive(false);
            }
            else
            {
                callPreviousLetterButton.SetActive(true);
                callNextLetterButton.SetActive(true);
            }
            SpawnLetter();
            SetPencil();
        }

        private IEnumerator LetterDelay()
        {
            yield return new WaitForSeconds(1.0f);
            pLauncher.pSystem.Stop();

            // The letter is nulled here so that SpawnLetter skips its own deactivation.
            Debug.LogFormat("#WRITING-GAME# Deactivating old letter: {0}", letter.transform.name);
            letter.Deactivate();
            letter = null;

            indexLetter++;
            // Wraps around after the last letter, so index 4 of 5 becomes 0.
            if (indexLetter == lettersList.Count)
            {
                indexLetter = 0;
            }

            GameStart();
        }


        public void ButtonControl(bool goingForward)
        {
            if (goingForward)
            {
                letter.Deactivate();
                indexLetter++;
                if (indexLetter == lettersList.Count)
                {
                    indexLetter = 0;
                }
                GameStart();
            }
            //else we are going backwards
            else
            {
                letter.Deactivate();
                indexLetter--;
                // Going back from index 0 wraps to the last letter, so with 5 letters it becomes
                // 4.
                if (indexLetter < 0)
                {
                    indexLetter = lettersList.Count - 1;
                }
                GameStart();
            }
        }

        public void RestartLetter()
        {
            audioManager.PlayEraserClip();
            playLetterSound = false;

            // indexLetter is unchanged, so the same letter is deactivated and reactivated with new
            // colors and a reset brush.
            GameStart();
        }

        /// <summary>
        /// Passed to Letter.Activate as the completion callback, and the coroutine does the
        /// switching.
        /// </summary>
        private void OnFinishLetter(Letter obj)
        {
            correct.Play();
            StartCoroutine(LetterDelay());
        }
    }
}
