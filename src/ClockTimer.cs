/*
 * Runs a single countdown clock that fills an image and rotates a pointer as time passes, then
 * invokes a stored callback once it reaches zero. StartClock sets the total and the remaining
 * time, PauseClock toggles ticking, and DoWhenTimerIsOver sets the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ClockTimer : MonoBehaviour {
	[HideInInspector]
	public static ClockTimer clock;

	[SerializeField]
	private GameObject _clock;

	[SerializeField]
	private Image timerImage;
	[SerializeField]
	private RectTransform timerPointer;

	[HideInInspector]
	public float TimeLeft { get; set; }
	[HideInInspector]
	public float TimerTotal { get; set; }

	bool startClock;

	private Action doWhenTimerOver;

	void Awake()
	{
		if (clock == null)
		{
			clock = this;
		}
		else
		{
			// Only this component is removed from a duplicate; its GameObject stays.
			Destroy(this);
		}
		_clock.SetActive(true);
		startClock = false;
	}


	void Update()
	{
		if (startClock == true)
		{
			// Elapsed time drives both visuals. Example: total 60 with 30 elapsed gives fill 0.5
			// and a z angle of -30*360/60 = -180; at 60 elapsed that becomes -360, one full turn.
			if (TimeLeft > 0)
			{
				TimeLeft -= Time.deltaTime;
				float elapsed = TimerTotal - TimeLeft;
				timerImage.fillAmount = elapsed / TimerTotal;
				Vector3 updatedRotation = new Vector3(0, 0, -(elapsed) * 360 / TimerTotal);
				timerPointer.eulerAngles = updatedRotation;
			}
			else
			{
				// Ticking stops before the callback runs, so the callback fires once per
				// countdown.
				startClock = false;
				if (doWhenTimerOver != null)
				{
					doWhenTimerOver.Invoke();
				}
				else
				{
					Debug.Log("NO METHOD DEFINED FOR TIMER OVER");
				}
			}
		}
	}

	public void ActivateClock(bool active = true)
	{
		if (active)
		{
			_clock.SetActive(true);
		}
		else
		{
			_clock.SetActive(false);
		}
	}

	public void StartClock(bool start = true, float time = 60f, bool inTheBegging = true, float timeLeft = 60f)
	{
		if(start == true)
		{
			startClock = true;
            TimerTotal = time;
			_clock.SetActive(true);

            // When inTheBegging is false, the clock resumes partway through: it keeps the given
            // total and starts from timeLeft.
            if (inTheBegging == true)
            {
                TimeLeft = time;
            }
            else
            {
                TimeLeft = timeLeft;
            }
		}
		else
		{
			startClock = false;
			timeLeft = 0;
		}
	}

	public void PauseClock(bool pause = true)
	{
		if(pause == true)
		{
			startClock = false;
		}
		else
		{
			startClock = true;
		}
	}

	public void DoWhenTimerIsOver(Action action)
	{
		doWhenTimerOver = action;
	}
}
