/*
 * Drives the splash screen while the ContentPatcher downloads content, then loads that content
 * from disk and reveals the button to the main menu. Awake makes this the single instance, shows
 * the loading canvas and hides the main button. OnEnable subscribes to the patcher's step and
 * finish events. Step events rewrite the progress text. A finish, or a patcher that is already
 * ready at Start, runs StartLoadingFromDisk. That call either loads the content or shows an
 * internet error whose retry calls Connect, which clears the disk-loading guard so a later finish
 * can load again.
 */
using System;
using System.Collections;
using LansaTo.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UniRx;

public class SplashLoadingManager : MonoBehaviour
{
    public static SplashLoadingManager Instance;
    /// <summary>
    /// Persisted first-run flag: a missing key reads as -1, which counts as first time, and setting
    /// it to false stores 1 so later launches skip the rotating sentences.
    /// </summary>
    private bool FirstTime{
        get => PlayerPrefs.GetInt("FIRST_TIME", -1) < 0;
        set => PlayerPrefs.SetInt("FIRST_TIME", ((value) ? -1 : 1));
    }
    
    //inspector variables
    [SerializeField]
    private GameObject _buttonToMain;
    [SerializeField]
    private Canvas _loadingCanvas;
    [SerializeField]
    private Text _loadingText;

    //Private variables
    private string[] _sentences = new string[]
    {
        "Baixando diversão de montão", "Instalando o carrossel",
        "Preparando a roda-gigante", "Ligando a montanha-russa",
        "Preparando os vídeos mais legais","Chamando todos os personagens",
        "Últimos preparativos, tudo quase pronto"
    };
    private string _displayText = "Atualizando";
    private string GetSentence()
        => _sentences[Random.Range(0, _sentences.Length)];

    private const string LoadingTextFormat = "{0}... {1}/{2} ({3}%)";
   
    private bool _isLoadingFromDisk;

    //Unity Methods
    private void Awake()
    {
        // A duplicate instance destroys its whole GameObject and returns early, so it never
        // touches the canvas or button.
        if (!Instance)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        if (_loadingCanvas != null)
            _loadingCanvas.gameObject.SetActive(true);
        
        // Without an inspector reference, the parent of the scene's LoadingBalloonButton is used
        // as the button object to show later.
        if (_buttonToMain == null)
        {
            LoadingBalloonButton loadingButton = FindObjectOfType<LoadingBalloonButton>();
            _buttonToMain = loadingButton.transform.parent.gameObject;
        }
        _buttonToMain?.SetActive(false);
    }

    private void OnEnable()
    {
        Singleton<ContentPatcher>.Instance.StepSuccessful += OnContentPatcherStepSuccessful;
        Singleton<ContentPatcher>.Instance.Finished += OnContentPatcherFinished;
    }

    private void OnDisable()
    {
        Singleton<ContentPatcher>.Instance.StepSuccessful -= OnContentPatcherStepSuccessful;
        Singleton<ContentPatcher>.Instance.Finished -= OnContentPatcherFinished;
    }

    private void Start()
    {
        // Only the first run shows the random fun sentences; later runs keep the plain default
        // label.
        if (FirstTime)
        {
            _displayText = GetSentence();
            StartCoroutine(ChangeDisplayText());
        }

        _loadingText.text = _displayText + "...";

        Initialize();
    }
    /// <summary>
    /// Picks a new sentence every 3 unscaled seconds for as long as the object lives. The label
    /// itself only changes on the next patcher step event, which reads _displayText.
    /// </summary>
    private IEnumerator ChangeDisplayText()
    {
        float secondsLeft = 3f;
        while (true)
        {
            secondsLeft -= Time.unscaledDeltaTime;
            if (secondsLeft < 0f)
            {
                _displayText = GetSentence();
                secondsLeft = 3f;
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Covers a patcher that finished before this component subscribed, since its Finished event
    /// would otherwise never reach us.
    /// </summary>
    private void Initialize()
    {
        if (Singleton<ContentPatcher>.Instance.IsReady)
        {
            OnContentPatcherFinished();
        }
    }

    //Public Methods
    public void Connect()
    {
        // Clearing the guard lets the next patcher finish start a fresh disk load.
        _isLoadingFromDisk = false;
        Singleton<ContentPatcher>.Instance.Connect();
    }

    private void ShowPopErrorReconnect()
    {
        Singleton<NotificationPanelController>
            .Instance.DisplayError(Connect,
            () => { },
            true,
            null,
            ErrorPanel.Type.NoInternet);
    }
    
    /// <summary>
    /// The lookup runs through UniRx's MainThreadDispatcher.Send, and the callback receives true
    /// when saved game data loads as non-null.
    /// </summary>
    public void ExistOfflineData(Action<bool> action)
    {
        bool hasOffline = false;

        MainThreadDispatcher.Send(() =>
        {
            hasOffline = DataJsonUtil.LoadGameData() != null;
            action?.Invoke(hasOffline);
        });
        
    }

    private void StartLoadingFromDisk()
    {
        // Stops repeated finish events from starting a second load.
        if(_isLoadingFromDisk) return;
        
        // if app exists
        if(Singleton<App>.Instance.Content != null)
        {
            ContentLoader.LoadContent(() =>
            {
                // Only a successful load clears the first-run flag, shows the main button and
                // hides the loading canvas; a failure opens the reconnect popup instead.
                FirstTime = false;
                Debug.Log($"#CONTENT-PATCHER# SHOW MAIN BUTTON");
                _buttonToMain?.SetActive(true);
                if (_loadingCanvas != null)
                    _loadingCanvas.gameObject.SetActive(false);
            }, ShowPopErrorReconnect);
            
            _isLoadingFromDisk = true;
        }
        else
        {
            // There is no content to load, so the user must go online; the error's action retries
            // through Connect.
            Singleton<NotificationPanelController>
                .Instance.DisplayError(() =>
                {
                    Connect();
                },
                null,
                true,
                null,
                ErrorPanel.Type.NeedInternet);
        }
    }

    public void TryAgain() => Connect();
        
   

    //ContentPatcher events
    private void OnContentPatcherStepSuccessful(int current, int total, float percentage)
    {
        if (_loadingText != null)
        {
            // Example: sentence "Ligando a montanha-russa", step 3 of 10 and percentage 42.7
            // display "Ligando a montanha-russa... 3/10 (42%)", because the percentage is floored.
            _loadingText.text = string.Format(LoadingTextFormat,
                _displayText,
                current,
                total,
                Mathf.FloorToInt(percentage));
        }
    }

    private void OnContentPatcherFinished()
    {
        StartLoadingFromDisk();
    }
}
