/*
 * Runs a 60-second balloon round. Start collects the child balloon controllers, shuffles them and
 * calls InitGame, which resets the score, flags, windows, timer and camera. Each frame Update
 * shows the points. Once FirstPop is true, it counts the timer down and drives the clock fill,
 * pointer and camera from elapsed time. At zero it shows the victory window and marks the game
 * ended. The countdown does not begin until FirstPop becomes true.
 */
using System.Collections.Generic;
using System.Linq;
using welvivel.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class BalloonContainerManager : MonoBehaviour {

    List<LoadingBalloonController> balloonList = new List<LoadingBalloonController>();

    [HideInInspector]
    public int points = 0;
    public int pointsAdded = 0;

    public Text pointsBoard;
    public Text pointsBoardAdded;

    [HideInInspector]
    public float timeLeft;
    [SerializeField] private Image timerImage;
    [SerializeField] private RectTransform timerPointer;

    [HideInInspector]
    public int missed;

    [SerializeField]
	private GameObject victoryWindow;

    [HideInInspector]
    public bool gameEnded = false;
    [HideInInspector]
    public bool FirstPop = false;

    public GameObject mainBackBtn;

    [SerializeField]
    private LansaTo.BalloonGame.BalloonGameCameraController cameraController;
    [SerializeField] private GameObject _clock;

    void Start () {
	    balloonList = GetComponentsInChildren<LoadingBalloonController>().ToList();
	    ShuffleBalloons();

		InitGame();
	}

    void Update ()
    {
        pointsBoard.text = points.ToString();

        if (FirstPop)
        {
            pointsBoardAdded.text = pointsAdded.ToString() ?? "";
        }

        if ( FirstPop )
        {
            if ( timeLeft > 0 )
            {
                timeLeft = timeLeft - Time.deltaTime;
                
                // Elapsed seconds: with timeLeft 45 this gives 15, so the fill is 0.25 and the
                // pointer turns to -90 degrees (6 degrees per second, one full turn in 60 s).
                float time = 60 - timeLeft;
                timerImage.fillAmount = time/60f;
                timerPointer.eulerAngles = new Vector3(0, 0, -time*6);
                cameraController.UpdatePosition(time);
            }
            else
            {
                // This branch runs again every frame after time runs out, because FirstPop stays
                // true until InitGame clears it.
                victoryWindow.SetActive(true);
                mainBackBtn.SetActive(false);

                gameEnded = true;
                _clock.SetActive(false);
            }
        }
	}

	public void InitGame()
	{
		_clock.SetActive(true);
		points = 0;
		pointsBoard.text = points.ToString();
		
		victoryWindow.SetActive(false);
		mainBackBtn.SetActive(true);

		gameEnded = false;
		FirstPop = false;

		missed = 0;
		// Matches the 60 hard-coded in Update's elapsed-time and fill maths, so changing one
		// without the other skews the clock.
		timeLeft = 60;
		
		cameraController.StartPosition();
	}

    void ShuffleBalloons()
    {
        balloonList.Shuffle();
    }


}
