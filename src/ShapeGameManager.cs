/*
 * Controls the shape game's rounds. Start keeps one instance in the static field and starts a
 * round one frame later through UniRx's end-of-frame micro-coroutine. InitGame starts the shape
 * scroll, opens the deposits for the current level and closes the victory canvas.
 * Setting end makes the next Update call EndGame, which clears it, stops both containers, shows
 * the victory canvas and raises the level for the next InitGame.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShapeGameManager : MonoBehaviour
{

    public static ShapeGameManager manager;
    [SerializeField]
    private ShapeContainer shapeContainer;
    [SerializeField]
    private ShapeDepositContainer depositContainer;
    [SerializeField]
    VictoryCanvasController _victoryCanvas;
    [SerializeField]
    private GameObject buttonBack;

    
    bool initialized;
    int level;
    public bool end = false;

    public void Start()
	{
        if (manager == null)
			manager = this;
		else
			Destroy(this);

        StartAfterTutorial();
    }

    public void StartAfterTutorial()
    {
        MainThreadDispatcher.StartEndOfFrameMicroCoroutine(LazyStart());
    }

    private void Update()
    {
        if (end)
            EndGame();
    }

    System.Collections.IEnumerator LazyStart()
    {
        // The one-frame delay lets the containers' Start run first, which fills their controller
        // lists and the deposit container's audio source.
        yield return null;

        InitGame();
    }

    public void InitGame()
    {
        initialized = true;


        shapeContainer.StarScroll();

        depositContainer.InitLevel(level);

        buttonBack.SetActive(true);

        _victoryCanvas.Close();
    }

    public void EndGame()
    {
        shapeContainer.EndGame();
        depositContainer.EndGame();

        buttonBack.SetActive(false);
 
        _victoryCanvas.Show(true, 3);

        level++;
        initialized = false;
        end = false;


    }
}
