/*
 * While enabled, plays a sound and runs an inspector event each time BackButtonInput reports a
 * back press.
 */
using UnityEngine.Events;
using UnityEngine;


public class BackButtonEvent : MonoBehaviour
{
    [SerializeField]
    protected UnityEvent _OnBackButtonPress;

    [SerializeField]
    private AudioClip _audioClip;

    /// <summary>
    /// The event is static, so every enabled instance responds to the same press.
    /// </summary>
    void OnEnable() => BackButtonInput.OnBackButtonDown += OnClick;
    void OnDisable() => BackButtonInput.OnBackButtonDown -= OnClick;

    private void OnClick()
    {
        SFXController.Instance.PlaySfx(_audioClip, 1);
        _OnBackButtonPress?.Invoke();
    }
}
