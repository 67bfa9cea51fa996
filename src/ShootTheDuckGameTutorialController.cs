/*
 * Overrides the tutorial's end to save progress, start the duck game through its manager's
 * InitGame, and hide the tap target and background, without calling the base version.
 */
using UnityEngine;

public class ShootTheDuckGameTutorialController : TutorialController
{
    public ShootTheDuckManager controller;

    protected override void EndTutorial()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();
        controller.InitGame();
        tap.gameObject.SetActive(false);
        if (background != null)
        {
            background.SetActive(false);
        }
    }
}
