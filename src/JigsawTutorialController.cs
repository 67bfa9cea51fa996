using UnityEngine;

/// <summary>
/// Blocks the theme selection while the tutorial runs; ending it unblocks the selection. The
/// stored counter marks it as done.
/// </summary>
public class JigsawTutorialController : TutorialController
{
    public GameObject blockThemeSelection;

    protected override void EndTutorial()
    {
        if(source.isPlaying) source.Stop();

        Singleton<GameManagerSingleton>.Instance.ToggleCamera();

        // Stores the step reached under variableName, so the tutorial is not shown again.
        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();

		blockThemeSelection.SetActive(false);
        background.SetActive(false);
        tap.gameObject.SetActive(false);
    }
}
