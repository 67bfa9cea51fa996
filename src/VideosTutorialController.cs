/*
 * Plays a voice guide over the videos screen for a given Steps value. PlayTutorial moves the
 * caller's objects under objectContainer, shows the background and canvas, enables the tap target
 * and plays the step's clip. EndTutorial moves the objects back, restores camera and audio,
 * records progress in PlayerPrefs and runs the caller's action. Progress is kept as a step number
 * per scene plus a separate flag for locked videos, and SavePreferences only ever raises them.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VideosTutorialController : MonoBehaviour
{
    public enum Steps : byte
    {
        Season = 0, Video, Internet, Download, Play,
        /// <summary>
        /// The aliases share values with the first five names, so FIRST_SEASON equals Season (0)
        /// and so on up to MY_PROFILE equals Play (4).
        /// </summary>
        FIRST_SEASON = Season, SelectVideo = Video, WatchVideo = Internet, DOWNLOAD_END = Download, MY_PROFILE = Play
    };

    public static VideosTutorialController Instance;

    [SerializeField]
    private List<AudioClip> tutorialStepsClips = new List<AudioClip>();

    [SerializeField]
    private List<GameObject> tutorialStepsGuides = new List<GameObject>();

    private List<GameObject> tutorialStepsObjects = new List<GameObject>();

    private Steps currentStep;

    private string variableName;

    private string variableNamePaid;

    private int tutorialCounter;

    [SerializeField]
    private Transform oldParent;

    /// <summary>
    /// Callback passed to CallTutorial, run at the end of EndTutorial whether or not it ended with
    /// an error.
    /// </summary>
    private Action cachedAction;

    [SerializeField]
    private Canvas tutorialCanvas;

    [SerializeField]
    private Transform objectContainer;

    public GameObject background;

    private Collider2D col2D;

    private TapGesture gestureContainer;

    private AudioSource source;

    private void OnEnable()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        gestureContainer = GetComponentInChildren<TapGesture>();
        gestureContainer.Tapped += Tap_Tapped;
        col2D = gestureContainer.GetComponent<Collider2D>();
        variableName = Constants.PrefsConcatNameTutorial(SceneManager.GetActiveScene().name);
        variableNamePaid = Constants.PrefsConcatNameTutorial("PaidVideos");
        LazyStart();
        background.SetActive(false);
        objectContainer.gameObject.SetActive(false);
    }

    private void Start()
    {

    }

    private void LazyStart()
    {
    }

    public void CallTutorial(Steps currentStep, List<GameObject> tutorialObjects, Transform oldParent, Action action = null)
    {
        // A Video step is skipped when the first object is already ToPlay. A season thumbnail has
        // no ControlStateButtons.
        if (tutorialObjects.Count > 0 && !(tutorialObjects[0].GetComponentInChildren<ControlStateButtons>()?.CurrentState == ControlStateButtons.StateVideo.ToPlay && currentStep == Steps.Video))
        {
            if (tutorialObjects[0].GetComponentInChildren<ControlStateButtons>()?.CurrentState == ControlStateButtons.StateVideo.Locked)
            {
                // The locked-video guide plays until EndTutorial has saved the paid flag as 1.
                // Unlike the other steps, it does not check IsTutorialEnabled.
                if (PlayerPrefs.GetInt(variableNamePaid) < 1)
                {
                    PlayTutorial(currentStep, tutorialObjects, 5, action);
                }
            }
            else if (PlayerPrefs.GetInt(variableName, 0) < 4 && Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
            {
                PlayTutorial(currentStep, tutorialObjects, (byte)currentStep, action);
            }
        }
    }

    private void PlayTutorial(Steps currentStep, List<GameObject> tutorialObjects, int step, Action action = null)
    {
        Singleton<GameManagerSingleton>.Instance.ToggleSnapshot("Tutorial");
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        // The current parent becomes oldParent only when it is not already the container, so a
        // repeated call keeps the first parent.
        if (tutorialObjects[0].transform.parent != objectContainer)
        {
            oldParent = tutorialObjects[0].transform.parent;
        }
        foreach (GameObject g in tutorialObjects)
        {
            // false keeps local transforms, as EndTutorial does on the way back.
            g.transform.SetParent(objectContainer, false);
        }
        tutorialStepsObjects = tutorialObjects;
        background.SetActive(true);
        objectContainer.gameObject.SetActive(true);
        tutorialCanvas.gameObject.SetActive(true);
        col2D.enabled = true;
        gestureContainer.enabled = true;
        this.currentStep = currentStep;
        cachedAction = action;
        if (source != null)
        {
            // step picks the clip, while currentStep decides saving and tap handling; for a locked
            // video, step is 5 whatever currentStep is.
            source.clip = tutorialStepsClips[step];
            source.Play();
        }
    }

    public void EndTutorial(bool endWithError = false)
    {
        // Every object goes back under the single oldParent, so objects from different parents all
        // end up under the first one's.
        foreach (GameObject g in tutorialStepsObjects)
        {
            g.transform.SetParent(oldParent, false);
        }
        col2D.enabled = false;
        gestureContainer.enabled = false;
        tutorialCanvas.gameObject.SetActive(false);
        if (source.isPlaying)
        {
            source.Stop();
        }
        Singleton<GameManagerSingleton>.Instance.ToggleCamera();
        // Leaves the tutorial snapshot for the one the sound settings ask for.
        Singleton<GameManagerSingleton>.Instance.UpdateAudio();
        background.SetActive(false);
        objectContainer.gameObject.SetActive(false);
        if (tutorialStepsObjects.Count > 0)
        {
            if (tutorialStepsObjects[0].GetComponentInChildren<ControlStateButtons>()?.CurrentState == ControlStateButtons.StateVideo.Locked)
            {
                SavePreferences(variableNamePaid, 1);
            }
            else
            {
                if (endWithError)
                {
                    SavePreferences(variableName, 4);
                }
                else
                {
                    // Example: ending a Download step saves 3, but only if the stored value is
                    // below 3.
                    SavePreferences(variableName, (byte)currentStep);
                }
            }
        }
        if (cachedAction != null)
        {
            cachedAction();
        }
    }

    private void SavePreferences(string variable, int value)
    {
        if (PlayerPrefs.GetInt(variable) < value)
        {
            PlayerPrefs.SetInt(variable, value);
            PlayerPrefs.Save();
        }
    }

    private void Tap_Tapped(object sender, EventArgs e)
    {
        // Taps dismiss every step except Download and Internet, which a tap leaves open.
        if (currentStep != Steps.Download && currentStep != Steps.Internet)
        {
            EndTutorial();
        }
    }
}
