/*
 * Binds a ScrollbarController toggle to either the background-music or the sound-effects setting,
 * inheriting SetBGM and SetSFX from AudioController. Start reads the current flag from
 * GameManagerSingleton, shows it on the toggle and subscribes to the toggle's changes. LazyLoad
 * reads the flag again one frame later and shows it again, in case it changed during that frame.
 * Each later toggle change goes through OnValueChanged to SetBGM or SetSFX.
 */
using UnityEngine;
using System.Collections;

public class AudioControllerToggle : AudioController
{
    private enum Type : byte
    {
        None,
        BGM,
        SFX,
    }

    #region Private Variables
    private ScrollbarController toggle;
    #endregion

    #region Exposed Variables
    /// <summary>
    /// With None, every switch in this class falls through: the toggle shows false and changes
    /// reach neither SetBGM nor SetSFX.
    /// </summary>
    [SerializeField] private Type myType = Type.None;
    #endregion

    #region Unity Callbacks
    private bool status;
    private GameManagerSingleton instance;
    private void Start()
    {
        toggle = GetComponent<ScrollbarController>();
        instance = Singleton<GameManagerSingleton>.Instance;
        status = false;

        instance = Singleton<GameManagerSingleton>.Instance;
        switch (myType)
        {
            case Type.BGM:
                status = instance.IsEnabledBGM;
                break;
            case Type.SFX:
                status = instance.IsEnabledSFX;
                break;
        }

        // The first display happens before ToggleChanged is subscribed. Only LazyLoad's second
        // call runs with OnValueChanged already attached.
        toggle.ValueChanged(status);

        toggle.ToggleChanged += OnValueChanged;

        StartCoroutine(LazyLoad());
    }

    private IEnumerator LazyLoad()
    {
        // Waits exactly one frame before reading the flag again.
        yield return null;
        instance = Singleton<GameManagerSingleton>.Instance;
        switch (myType)
        {
            case Type.BGM:
                status = instance.IsEnabledBGM;
                break;
            case Type.SFX:
                status = instance.IsEnabledSFX;
                break;
        }

        toggle.ValueChanged(status);

    }
    #endregion

    public void OnValueChanged(bool newValue)
    {
        Debug.Log("SET " + myType.ToString() + " to: " + newValue.ToString());
        switch(myType)
        {
            case Type.BGM:
                SetBGM(newValue);
                break;
            case Type.SFX:
                SetSFX(newValue);
                break;
        }
    }
}
