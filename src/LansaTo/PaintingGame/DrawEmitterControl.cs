/*
 * Starts the child ParticleLauncher's particles when something enters this trigger while the left
 * mouse button is held, unless the tutorial gate is closed. Start stores a PlayerPrefs key built
 * from the active scene's name, and Update recomputes the gate from it every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LansaTo.PaintingGame
{
    public class DrawEmitterControl : MonoBehaviour
    {
        [SerializeField] private ParticleLauncher pLauncher;
        public bool isAble;

        [SerializeField] private string activeScene;
        [SerializeField] private int sceneStatus;
        [SerializeField] private bool waitForTutorial;

        void Start()
        {
            pLauncher = GetComponentInChildren<ParticleLauncher>();

            activeScene = Constants.PrefsConcatNameTutorial(SceneManager.GetActiveScene().name);
            Debug.Log($"#SAM# Scene Status {sceneStatus}");
        }

        void Update() {

            // With the tutorial on, a stored 0 (or no stored value) closes the gate. Any other
            // value, or the tutorial off, opens it.
            if(Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
            {
                if (PlayerPrefs.GetInt(activeScene, 0) == 0)
                {
                    waitForTutorial = false;
                }
                else
                {
                    waitForTutorial = true;
                }
            }
            else
            {
                waitForTutorial = true;
            }
        }

        private void OnTriggerEnter(Collider collision)
        {
            isAble = true;
            // isAble is set on every entry, but playing also needs the button held at that moment.
            // Pressing it later, while already inside the trigger, starts nothing.
            if (Input.GetMouseButton(0) && waitForTutorial)
            {
                pLauncher.pSystem.Play();
            }
        }

        private void OnTriggerExit(Collider collision)
        {
            isAble = false;
        }
    }
}
