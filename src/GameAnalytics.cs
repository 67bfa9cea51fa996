/*
 * Measures how long the current scene is played and reports it, with the player's email or a
 * localized placeholder, through AnalyticsManager. Start begins timing, PauseTimer and ResumeTimer
 * stop and restart a per-frame coroutine that adds Time.deltaTime, and OnDisable ends timing and
 * sends the total. A second instance destroys its own game object so the static Instance keeps the
 * first one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameAnalytics : MonoBehaviour
{
	const string playLabel = "Play";

	public static GameAnalytics Instance;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}

	private bool increasingTime;
	private float totalTime;

	private void Start()
	{
		StartTimer();
	}

  private void OnDisable()
  {
      EndTimer();
  }

  public void StartTimer()
  {
		// Resets the accumulated seconds, unlike ResumeTimer, which keeps counting from the
		// current total.
		totalTime = 0;
		increasingTime = true;
		StartCoroutine(Timer());
  }

  public void ResumeTimer()
  {
      if (!increasingTime)
      {
          increasingTime = true;
          StartCoroutine(Timer());
      }
  }

  public void PauseTimer()
  {
      if (increasingTime)
      {
          increasingTime = false;
          // StopAllCoroutines halts every coroutine on this component, not only Timer.
          StopAllCoroutines();
          Debug.LogFormat("#MARCO# Pausing timer, current time viewed is {0}", totalTime);
      }
  }

  public void EndTimer()
  {
      StopAllCoroutines();
      increasingTime = false;
      Debug.LogFormat("#MARCO# Time viewed: {0}", totalTime);
      SendTime();
  }

  private IEnumerator Timer()
  {
      while (increasingTime)
      {
          totalTime += Time.deltaTime;
          // Yielding 0 waits one frame, so each pass adds that frame's duration.
          yield return 0;
      }
  }

    /*Funçoes para enviar dados pro  firebase/ android analytics */

    public void SendTime()
    {
        if (GameManagerSingleton.Instance != null)
        {
						string action = SceneManager.GetActiveScene().name;
						string userName;
						if (GameManagerSingleton.Instance.User == null)
						{
							// With no signed-in user, a localized placeholder is sent in place of
							// an email.
							userName = L10N.Get("unregisteredUser_message");
						}
						else
						{
							userName = GameManagerSingleton.Instance.User.Email;
						}
            
            // The seconds are truncated to whole seconds: 12.8 s is sent as 12. Nothing is sent
            // when GameManagerSingleton has no instance.
            AnalyticsManager.Instance.LogEvent("Game_Played", action, playLabel, userName, (long) totalTime);
            Debug.Log("#GameAnalytics# - action:" + action + ",label:Play");
        }
    }

		public void SendTheme(string theme)
		{
				if (GameManagerSingleton.Instance != null)
				{
						string action = SceneManager.GetActiveScene().name;
						string userName;
						if (GameManagerSingleton.Instance.User == null)
						{
							userName = L10N.Get("unregisteredUser_message");
						}
						else
						{
							userName = GameManagerSingleton.Instance.User.Email;
						}
						// The theme is sent as the label with a value of 1, counting one
						// selection.
						AnalyticsManager.Instance.LogEvent("Game_Theme", action, theme, userName, 1);
				}
		}
}
