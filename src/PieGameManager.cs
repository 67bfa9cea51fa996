/*
 * Runs one timed round. Start registers the static pieManager, closes the victory window and calls
 * StartGame. StartGame resets the score, starts a 60-second clock that calls EndGame and
 * repositions the character. EndGame sets GameOver and shows the result.
 */
using System;
using UnityEngine;

public class PieGameManager : MonoBehaviour
{
	public static PieGameManager pieManager;

	[SerializeField]
	private VictoryCanvasController _victoryWindow;

	[SerializeField]
	private GameObject _buttonBack;

	[SerializeField]
	private CanvasScore canvasScore;

	[SerializeField]
	private GameObject canvasVictory;

	[SerializeField]
	private PieFaceCharMovement character;

	public bool GameOver
	{
		get;
		set;
	}

	private void Start()
	{
		if (pieManager == null)
		{
			pieManager = this;
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
		_victoryWindow.Close();
		StartGame();
	}

	public void StartGame()
	{
		GameOver = false;
		canvasScore.score = 0;
		ClockTimer.clock.StartClock(true, 60f, true, 60f);
		ClockTimer.clock.DoWhenTimerIsOver(new Action(EndGame));
		character.ResetPosition();
		character.ChoseNewPosition();
	}

	public void EndGame()
	{
		float score = (float)canvasScore.score;
		GameOver = true;
		if (score > 0f)
		{
			// Medals: 30 or more earns 3, 20 to 29 earns 2, 1 to 19 earns 1; a score of 25 gives
			// 2, and 0 shows a loss.
			int medal = 3;
			if (score < 30f && score >= 20f)
			{
				medal = 2;
			}
			else if (score < 20f)
			{
				medal = 1;
			}
			_victoryWindow.Show(true, medal);
		}
		else
		{
			_victoryWindow.Show(false, 0);
		}
		_buttonBack.SetActive(false);
	}
}
