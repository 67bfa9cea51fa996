/*
 * Ends the memory-game tutorial: it stops the voice clip, calls ToggleCamera, saves
 * tutorialCounter under variableName in PlayerPrefs, and hides the background and the tap prompt.
 */
using LansaTo.MemoryGame;
using UnityEngine;

public class MemoryGameTutorialController : TutorialController
{
    public Playmat controller;

    protected override void EndTutorial()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();

        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();

        background.SetActive(false);

        tap.gameObject.SetActive(false);
    }

}
