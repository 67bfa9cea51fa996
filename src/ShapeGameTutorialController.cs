/*
 * Keeps the shape game manager disabled while the tutorial runs and enables it when the tutorial
 * ends. It replaces the base EndTutorial rather than calling it.
 */
using UnityEngine;

public class ShapeGameTutorialController : TutorialController
{
    public ShapeGameManager controller;

    private void Awake()
    {
        controller.GetComponent<ShapeGameManager>().enabled = false;
    }

    protected override void EndTutorial()
    {
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        // Stores the step count reached; Start treats any non-zero value as a tutorial already
        // seen.
        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();
        tap.gameObject.SetActive(false);
        controller.GetComponent<ShapeGameManager>().enabled = true;
        if (background != null)
        {
            background.SetActive(false);
        }
    }
}
