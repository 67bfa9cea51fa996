/*
 * Keeps a single sleep-mode overlay alive across scenes and responds when GameManagerSingleton
 * raises OnSleepTimerEnd. On that event it shows the background, disables camera touch and replays
 * the attached AudioSource every ten seconds of real time. A button opens the security panel, and
 * its confirmation shows the add-timer canvas. ExtendTimer restarts the timer with the entered
 * minutes, and CancelTimer turns the timer off. Both hide the overlay, restore touch and raise
 * OnClose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class SleepMode : MonoBehaviour
{
    #region Singleton
    public static SleepMode Instance { get; private set; }
    #endregion

    public event Action OnClose;

    #region Unity Callbacks
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            // A duplicate destroys its own object and returns before hiding canvases or calling
            // DontDestroyOnLoad.
            Destroy(this.gameObject);
            return;
        }

        background.gameObject.SetActive(false); //hide anything related to sleep timer END behavior
        addTimerCanvas.gameObject.SetActive(false);

        DontDestroyOnLoad(this.gameObject);

        source = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        Singleton<GameManagerSingleton>.Instance.OnSleepTimerEnd += SleepTimerEnded;
    }

    private void OnDisable()
    {
        Singleton<GameManagerSingleton>.Instance.OnSleepTimerEnd -= SleepTimerEnded;
    }
    private void Start()
    {

    }
    #endregion

    private void SleepTimerEnded()
    {
        background.gameObject.SetActive(true); //show sleep timer contents
        StartCoroutine(PlaySound());

        Singleton<GameManagerSingleton>.Instance.DisableCameraTouch();
    }

    private IEnumerator PlaySound()
    {
        // Starting at -1 makes the first pass play at once. After that the clip restarts each time
        // 10 seconds of unscaled time run out. The loop has no exit of its own; in this class
        // StopAllCoroutines in DisplaySecurityPanel ends it.
        float secondsLeft = -1f;

        while (true)
        {

            if (secondsLeft<0)
            {
                source.Play();
                secondsLeft = 10f;
            }

            secondsLeft -= Time.unscaledDeltaTime;
            yield return 0;
        }
    }

    #region Component Methods

    [SerializeField] private Canvas addTimerCanvas;
    [SerializeField] private InputField inputfield;
    [SerializeField] private Canvas background;

    AudioSource source;

    public void DisplaySecurityPanel() //called by button only
    {
        // Stops the repeating sound. The add-timer canvas appears only through the panel's confirm
        // callback.
        StopAllCoroutines();

        Singleton<GameManagerSingleton>.Instance.DisableCameraTouch();

        Singleton<NotificationPanelController>.Instance.DisplaySecurityPanel(
            () => {
                //confirm
                addTimerCanvas.gameObject.SetActive(true); //show timer addition canvas
            }, null
        );
    }

    public void ExtendTimer()
    {
        // Empty or non-numeric minutes leave the panel open; a decimal comma or point both read.
        float minutes;
        if (!float.TryParse(inputfield.text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
            return;

        background.gameObject.SetActive(false);
        addTimerCanvas.gameObject.SetActive(false); //Hide canvas and background

        // Example: the input 1,5 reads as 1.5 minutes. Zero or negative values also parse and are
        // passed on unchanged.
        Singleton<GameManagerSingleton>.Instance.StartSleepTimer(minutes);

        Singleton<GameManagerSingleton>.Instance.EnableCameraTouch();

        // Listeners run after the overlay is hidden and touch is restored.
        if (OnClose != null)
        {
            OnClose();
        }
    }

    public void CancelTimer()
    {
        // Clears the timer flag instead of starting a timer, then closes the overlay the same way
        // ExtendTimer does.
        Singleton<GameManagerSingleton>.Instance.IsSleepTimerEnabled = false;
        background.gameObject.SetActive(false);
        addTimerCanvas.gameObject.SetActive(false); //Hide canvas and background

        Singleton<GameManagerSingleton>.Instance.EnableCameraTouch();

        if (OnClose != null)
        {
            OnClose();
        }
    }

    #endregion
}
