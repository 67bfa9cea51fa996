/*
 * Ends the painting-game tutorial: it stops the clip, calls ToggleCamera, saves progress under
 * variableName, hides the tap prompt, then enables PaintMechanics on the controller and calls
 * GameStart.
 */
using LansaTo.PaintingGame;
using UnityEngine;

public class PaintingGameTutorialController : TutorialController
{
    public PaintMechanics controller;

    protected override void EndTutorial()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();

        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();

        tap.gameObject.SetActive(false);

        controller.GetComponent<PaintMechanics>().enabled = true;
        controller.GameStart();

        // background is optional in this subclass and is hidden only when assigned.
        if (background != null)
        {
            background.SetActive(false);
        }
    }

}
