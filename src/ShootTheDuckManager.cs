/*
 * Runs a timed duck-shooting round across several duck containers. Start stores the instance in
 * the static manager field if none is set, has the clock call EndGame when time is up, and starts
 * a round with a 60-second clock and every container set to the current level. GainHitPoint counts
 * hits, ends the round once every duck is hit, and updates the score text. EndGame stops the
 * containers, awards 0 to 3 stars, and then raises the level by one (up to 5) or resets it to 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShootTheDuckManager : MonoBehaviour
{
    bool initialized = false;
    bool gameOver;

    /// <summary>
    /// Static handle other scripts can use to reach the active manager.
    /// </summary>
    public static ShootTheDuckManager manager;
    /// <summary>
    /// Persists between rounds on this instance and starts at 0; CheckLevelUpgrade changes it after
    /// each round.
    /// </summary>
    int level;

    [SerializeField] List<DuckContainer> duckContainers;
    [SerializeField] List<WaterBalloonController> waterBalloons;
    [SerializeField] VictoryCanvasController _victoryCanvas;
    [SerializeField] private GameObject backButton;

    int ducksHit;
    int stars;
    // The ducks in the first container's queue; its flowers can't be hit, so they don't count.
    int DuckCount => duckContainers[0].controllers.Count(duck => duck.myType == DuckController.Type.Duck);
    #region Init
    void Start()
    {
        if (manager == null)
        {
            manager = this;
        }
        else
        {
            Destroy(this);
        }

        ClockTimer.clock.DoWhenTimerIsOver(EndGame);
        InitGame();
    }

    public void CheckGameOver()
    {
        // Every container is graded against the first one's ducks, so all containers are
        // expected to hold the same count.
        if (ducksHit == DuckCount)
        {
            gameOver = true;
            EndGame();
        }
    }

    public void InitGame()
    {
        gameOver = false;
        ducksHit = 0;
        initialized = true;
        
        ClockTimer.clock.StartClock(true, 60f, true, 60f);
        CanvasScore.canvas.Show(true);
        foreach (var container in duckContainers)
        {
            if (container != null)
            {
                container.InitGame(level);
            }
            else
            {
                Debug.LogError("#ROBIN# Duck Container was not set");
            }
        }
        
        // Shows the starting score as "0/N", where N is the duck count.
        CanvasScore.canvas.WriteScore("0/" + DuckCount);
        backButton.SetActive(true);
        _victoryCanvas.Close();
    }

    #endregion
    #region UpdateLoop

    public void EndGame()
    {
        foreach (var container in duckContainers)
        {
            if (container != null)
            {
                container.EndGame();
            }
            else
            {
                Debug.LogError("#ROBIN# Duck Container was not set");
            }
        }

        backButton.SetActive(false);
        ShowStars();

        // Must come after ShowStars, which sets the stars this reads.
        CheckLevelUpgrade();
        initialized = false;
    }

    void CheckLevelUpgrade()
    {
        if (stars > 0)
        {
            // The level stops rising at 5, so it ranges from 0 to 5.
            if (level < 5)
            {
                level += 1;
            }
        }
        else
        {
            level = 0;
        }
    }

    void ShowStars()
    {
        // Example with 10 ducks: 10 hits give 3 stars, 5-9 give 2, 1-4 give 1.
        if (ducksHit > 0)
        {
            stars = 3;

            if (ducksHit < DuckCount && ducksHit >= DuckCount * 0.5f)
            {
                stars = 2;
            }
            else if (ducksHit < DuckCount * 0.5f)
            {
                stars = 1;
            }

            // The clock is paused only when at least one duck was hit.
            ClockTimer.clock.PauseClock(true);
            _victoryCanvas.Show(true, stars);
        }
        else
        {
            stars = 0;
            _victoryCanvas.Show(false, stars);
        }
    }
    #endregion

    public void GainHitPoint()
    {
        ducksHit = ducksHit + 1;
        // Runs before the score text update, so on the final hit EndGame runs before the last
        // "N/N" is written.
        CheckGameOver();
        CanvasScore.canvas.WriteScore(ducksHit + "/" + DuckCount);
    }
}
