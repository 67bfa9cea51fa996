using UnityEngine;
using System;

using TouchScript.Gestures;
using UnityEngine.UI;

/// <summary>
/// Plays a sound effect for a button press or a TouchScript tap. When an ExtensionsToggle sits on
/// the same object, the sound plays only while that toggle is on.
/// </summary>
public class PlaySoundWithButton : MonoBehaviour
{
    [SerializeField]
    private AudioClip _audioClip;

    private TapGesture _tap;
    private ExtensionsToggle _toggle;

    [SerializeField]
    private bool _gestureInsteadButton;
    private bool isTapSubscribed;
    private void Awake()
    {
        // The subscription made here is marked with isTapSubscribed so that the OnEnable that
        // follows Awake does not add the handler a second time.
        if (_gestureInsteadButton)
        {
            _tap = GetComponent<TapGesture>();
            _tap.Tapped += TapReceived;
            isTapSubscribed = true;
        }

        _toggle = GetComponent<ExtensionsToggle>();
    }
    private void OnEnable()
    {
        if (_gestureInsteadButton)
        {
            if (!isTapSubscribed)
            {
                _tap.Tapped += TapReceived;
                isTapSubscribed = true;
            }
        }        
    }

    private void OnDisable()
    {
        if (_gestureInsteadButton)
        {
            // Unsubscribing clears the flag, so the next enable subscribes again.
            _tap.Tapped -= TapReceived;
            isTapSubscribed = false;
        }
    }

    /// <summary>
    /// Public, so it can also be called directly rather than only through a tap.
    /// </summary>
    public void PlaySound()
    {
        if (_toggle != null)
        {
            if (_toggle.IsOn)
            {
                SFXController.Instance.PlaySfx(_audioClip, 1);
            }
        }
        else
            SFXController.Instance.PlaySfx(_audioClip, 1);
    }
    private void TapReceived(object sender, EventArgs e)
    {
        // Taps make no sound while the tutorial is playing.
        if (!GameManagerSingleton.isPlayingTutorial)
            PlaySound();
    }
}
