/*
 * After the base tutorial ends, waits one frame and then starts the cookie game through its
 * manager.
 */
using LansaTo.SaveTheCookieGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SaveTheCookieTutorialController : TutorialController
{
    [SerializeField]
    SaveTheCookieManager manager;

    protected override void EndTutorial()
    {
        base.EndTutorial();
        StartCoroutine(StartGameWithDelay());
    }

    IEnumerator StartGameWithDelay()
    {
        // Yields a single frame before InitGame runs.
        yield return null;
        manager.InitGame();
    }
}
