/*
 * Base class for tap-through game tutorials, with one audio track, one character pose and one
 * highlighted object per step. Start plays the tutorial only when the scene's PlayerPrefs value is
 * 0 and tutorials are enabled; otherwise it loads the stored counter and goes straight to
 * EndTutorial. While the tutorial plays, each tap restores the current item's layers and advances
 * tutorialCounter. EndTutorial runs once the counter reaches the number of highlighted items.
 * Subclasses hook in through LazyStart and by overriding EndTutorial.
 */
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialController : MonoBehaviour
{
    public GameObject background;

    public List<AudioClip> tutorialTracks = new List<AudioClip>();

    public List<GameObject> pimpaoPoses = new List<GameObject>();

    public List<GameObject> highlightedItems = new List<GameObject>();

    /// <summary>
    /// Earlier layer of each highlighted item's root, recorded in Start so TapToPass can put every
    /// child back on it.
    /// </summary>
    protected Dictionary<GameObject, LayerMask> defaultHighlightedSettings = new Dictionary<GameObject, LayerMask>();

    private bool managedAudio;

    protected LayerMask activeTutorialLayer;

    protected AudioSource source;

    protected TapGesture tap;

    protected int tutorialCounter;

    protected string variableName;

    protected virtual void Start()
    {
        source = GetComponent<AudioSource>();
        tap = GetComponentInChildren<TapGesture>();
        variableName = Constants.PrefsConcatNameTutorial(SceneManager.GetActiveScene().name);
        // Start and EndTutorial each call ToggleCamera, so the camera is toggled on entry and
        // again on exit, whichever branch runs.
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        if (PlayerPrefs.GetInt(variableName, 0) == 0 && Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
        {
            Singleton<GameManagerSingleton>.Instance.ToggleSnapshot("Tutorial");
            managedAudio = true;
            tap.Tapped += Tap_Tapped;
            activeTutorialLayer = LayerMask.NameToLayer("Tutorial");
            if (highlightedItems.Count != 0)
            {
                foreach (GameObject g in highlightedItems)
                {
                    // Each item may appear only once in highlightedItems, because Dictionary.Add
                    // throws on a duplicate key.
                    defaultHighlightedSettings.Add(g, g.layer);
                }
            }
            LazyStart();
            background.SetActive(true);
            SetNextStep();
        }
        else
        {
            tutorialCounter = PlayerPrefs.GetInt(variableName);
            EndTutorial();
        }
    }

    protected virtual void LazyStart()
    {
    }

    protected virtual void Tap_Tapped(object sender, System.EventArgs e)
    {
        TapToPass();
    }

    public virtual void TapToPass()
    {
        if (tutorialCounter < highlightedItems.Count)
        {
            foreach (Transform t in highlightedItems[tutorialCounter].GetComponentsInChildren<Transform>().ToList())
            {
                // Every child goes back to the root's recorded layer, not to its own earlier
                // layer.
                t.gameObject.layer = (int)defaultHighlightedSettings[highlightedItems[tutorialCounter]];
            }
        }
        tutorialCounter++;
        // With no highlighted items, the first tap takes the counter to 1 and ends the tutorial.
        if (tutorialCounter >= highlightedItems.Count)
        {
            EndTutorial();
        }
        else
        {
            SetNextStep();
        }
    }

    protected virtual void SetNextStep()
    {
        source.clip = tutorialTracks[tutorialCounter];
        source.Play();
        pimpaoPoses[tutorialCounter].SetActive(true);
        if (highlightedItems.Count > 0)
        {
            foreach (Transform t in highlightedItems[tutorialCounter].GetComponentsInChildren<Transform>().ToList())
            {
                t.gameObject.layer = (int)activeTutorialLayer;
            }
        }
    }

    protected virtual void EndTutorial()
    {
        if (managedAudio)
        {
            Singleton<GameManagerSingleton>.Instance.IsEnabledBGM = true;
            Singleton<GameManagerSingleton>.Instance.IsEnabledSFX = true;
        }

        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        background.SetActive(false);
        // The saved value is the step count reached. For example, a finished tutorial with three
        // items stores 3, and Start then treats it as done.
        PlayerPrefs.SetInt(variableName, tutorialCounter);
        PlayerPrefs.Save();
        tap.gameObject.SetActive(false);
    }
}
