/*
 * Binds a ScrollbarController toggle to one GameManagerSingleton setting chosen by myType: baby
 * mode, mobile data, tutorial or sleep timer. Start shows the stored value and then subscribes,
 * and each later toggle change is written back through OnValueChanged. ManualChange hands a given
 * value to the toggle.
 */
using UnityEngine;

public class SettingsToggleController : MonoBehaviour
{
    #region Settings variables
    public enum Type : byte
    {
        None,
        BabyMode,
        MobileData,
        Tutorial,
        SleepTimer
    }
    /// <summary>
    /// None leaves the toggle showing false and ignores its changes.
    /// </summary>
    public Type myType = Type.None;

    private ScrollbarController toggle;

    #endregion

    #region Unity Callbacks

    private void Start()
    {
        toggle = GetComponent<ScrollbarController>();

        GameManagerSingleton instance = Singleton<GameManagerSingleton>.Instance;

        bool isOn = false;

        switch (myType)
        {
            case Type.BabyMode:
				isOn = instance.IsEnabledBabyMode;
                break;

            case Type.MobileData:
                isOn = instance.IsEnabledMobileData;
                break;

            case Type.Tutorial:
				isOn = instance.IsTutorialEnabled;
                break;

            case Type.SleepTimer:
                isOn = instance.IsSleepTimerEnabled;
                break;

            default:
                break;
        }


        // ToggleChanged is subscribed only after this call, so the starting value does not pass
        // through OnValueChanged.
        toggle.ValueChanged(isOn);

        toggle.ToggleChanged += OnValueChanged;
    }

    private void OnValueChanged(bool newValue)
    {
        GameManagerSingleton instance = Singleton<GameManagerSingleton>.Instance;
        switch (myType)
        {
            case Type.BabyMode:
                instance.IsEnabledBabyMode = newValue;
                break;

            case Type.MobileData:
                instance.IsEnabledMobileData = newValue;
                break;

            case Type.Tutorial:
                instance.IsTutorialEnabled = newValue;
                break;

            case Type.SleepTimer:
                // Choosing the current state again neither rewrites it nor reopens the time
                // canvas. Turning the timer on shows SleepTimerTimeCanvas, and turning it off only
                // clears the flag.
                if (instance.IsSleepTimerEnabled != newValue)
                {
                    instance.IsSleepTimerEnabled = newValue;
                    if (newValue)
                        SleepTimerTimeCanvas.Instance.Show();
                }
                break;

            default:
                break;
        }
    }
    #endregion

    public void ManualChange(bool toOverride) //makes UI change, without triggering logic functions
    {
        GameManagerSingleton instance = Singleton<GameManagerSingleton>.Instance;

        bool isOn = false;

        // Any type except None passes toOverride straight through, and None sends false.
        switch (myType)
        {
            case Type.BabyMode:
                
                isOn = toOverride;
                break;

            case Type.MobileData:

                isOn = toOverride;
                break;

            case Type.Tutorial:

                isOn = toOverride;
                break;

            case Type.SleepTimer:
                isOn = toOverride;
                break;

            default:
                break;
        }


        // Uses the toggle looked up in Start, so Start must have run first.
        toggle.ValueChanged(isOn);
    }
}
