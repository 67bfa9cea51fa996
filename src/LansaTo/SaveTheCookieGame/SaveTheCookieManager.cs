/*
 * Drives the cookie game's waves as a scene singleton: InitGame opens a wave and EndGame scores it
 * from the sweets left on the plate. Initialized is true while a wave runs, and StartedGame once
 * any wave has begun; AntController reads both. CanContinue records whether the last wave was won
 * and gates NextWave.
 */
using System.Collections;
using UnityEngine;

namespace LansaTo.SaveTheCookieGame
{
    public class SaveTheCookieManager : MonoBehaviour
    {
        public static SaveTheCookieManager Instance;
        public bool Initialized { get; private set; }
        public bool StartedGame { get; private set; }
        public bool CanContinue { get; private set; }
        public int WaveCounter = 0;

        [SerializeField] private VictoryCanvasController _victoryWindow;
        [SerializeField] private GameObject _buttonBack;

        [HideInInspector] public AntManager AntManager;

        public CookieController CookieController;

        private SpriteRenderer _spriteRenderer;

        private void Awake()
        {
            // The first InitGame waits one frame, so it runs after objects in the loaded scene
            // have had Awake and Start.
            StartCoroutine(StartGameWithDelay());

            // The first instance is kept; any later one destroys its own GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        private void OnEnable()
        {
            _victoryWindow.Close();
        }

        IEnumerator StartGameWithDelay()
        {
            yield return null;
            InitGame();
        }

        public void InitGame()
        {
            Debug.Log("OI!");
            var waveRunning = Initialized;
            Initialized = true;
            _victoryWindow.Close();
            _buttonBack.SetActive(true);
            
            // The first call, or one while a wave runs, sets up the ant manager anew; a call after a
            // wave only moves to the next wave, and only if the last was won.
            if (StartedGame && !waveRunning) {

                NextWave();
                Debug.Log("#COOKIEGAME# Next");
            }   
            else {

                AntManager.InitGame();
                Debug.Log("#COOKIEGAME# Init");
            }   
            
            StartedGame = true;
            // Every call refills the plate, whether the last wave was won or lost.
            CookieController.ResetAllCookies();
        }

        public void EndGame()
        {
            var cookiesRemaining = CookieController.GetCookiesCount();

            if (cookiesRemaining > 0) {

                // Scoring divides by 5. All 5 left gives 1.0 and three stars; 3 or 4 left gives
                // 0.6 or 0.8 and two stars; 1 or 2 left gives one star.
                var percentage = (float) cookiesRemaining / 5;
                var stars = 3;

                if (percentage < 1f && percentage >= 0.6f) {

                    stars = 2;
                }
                else if (percentage < 0.6f) {

                    stars = 1;
                }

                CanContinue = true;
                
                CookieController.WaveVictory();
                _victoryWindow.Show(true, stars);
            }
            else {
                
                // A loss ends the game. With StartedGame false, the next InitGame sets up the ant
                // manager anew.
                AntManager.ResetWave();
                StartedGame = false;
                CanContinue = false;
                
                _victoryWindow.Show(false, 0);
            }
            
            _buttonBack.SetActive(false);
            // Clearing Initialized marks that no wave is running, which InitGame reads to choose
            // the next wave over a fresh start.
            Initialized = false;        
        }

        public void NextWave()
        {
            if (CanContinue)
            {
                AntManager.StartCoroutine(AntManager.NextWave());
            }
        }
    }
}
