/*
 * Ends the tutorial by saving progress, then activating and starting the writing game through its
 * GameManager and hiding the tap target, without calling the base EndTutorial.
 */
using LansaTo.WritingGame;
using UnityEngine;

public class WritingGameTutorialController : TutorialController
{
    public GameManager controller;

    protected override void EndTutorial()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();

        controller.gameObject.SetActive(true);
        controller.GameStart();
        tap.gameObject.SetActive(false);
        if (background != null)
        {
            background.SetActive(false);
        }
    }
}
