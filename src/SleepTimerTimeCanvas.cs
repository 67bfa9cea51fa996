using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks how long the sleep timer runs: the slider holds minutes and starts at the last time chosen; Confirm starts
/// the countdown.
/// </summary>
public class SleepTimerTimeCanvas : MonoBehaviour
{
    public static SleepTimerTimeCanvas Instance { get; private set; }

    [SerializeField] private Canvas canvas;
    [SerializeField] private Slider minutes;

    private void Awake()
    {
        Instance = this;
    }

    public void Show()
    {
        canvas.gameObject.SetActive(true);
        // SleepTimerTime is kept in seconds.
        minutes.value = Singleton<GameManagerSingleton>.Instance.SleepTimerTime / 60f;
    }

    public void Confirm()
    {
        canvas.gameObject.SetActive(false);
        Singleton<GameManagerSingleton>.Instance.StartSleepTimer(minutes.value);
    }
}
