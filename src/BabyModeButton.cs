/*
 * Switches baby mode on or off with a long press instead of a tap, and shows the state in the
 * button sprite and an info text. Start reads the initial state from the global flag. Each long
 * press flips the toggle, refreshes both graphics and writes the new state back to the flag.
 */
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BabyModeButton : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _infoModeBaby;
    [SerializeField] private Sprite _onImage;
    private Image _buttonImage;
    private ExtensionsToggle _extToggle;
    private LongPressGesture _gesture;

    public bool GestureEnabled
    {
        // False when no LongPressGesture was found, and in that case the setter does nothing.
        get => _gesture != null && _gesture.enabled;
        set
        {
            if (_gesture != null) _gesture.enabled = value;
        }
    }

    public void SetOn(bool isOn)
    {
        _extToggle.IsOn = isOn;
        UpdateGraphics();
    }

    #region Monos

    private void Awake()
    {
        _buttonImage = GetComponent<Image>();
        _extToggle = GetComponent<ExtensionsToggle>();
        _gesture = GetComponent<LongPressGesture>();
        _gesture.LongPressed += (sender, e) =>
        {
            SetOn(!_extToggle.IsOn);

            GameManagerSingleton.Instance.IsEnabledBabyMode = _extToggle.IsOn;
        };
    }

    private void Start()
    {
        SetOn(GameManagerSingleton.Instance.IsEnabledBabyMode);
    }

    #endregion

    private void UpdateGraphics()
    {
        InfoTextModeBaby();
        // A null override falls back to the Image's own sprite, so the off state needs no second
        // sprite.
        _buttonImage.overrideSprite = _extToggle.IsOn ? _onImage : null;
    }

    private void InfoTextModeBaby()
    {
        if(!_extToggle.IsOn)
        {
            _infoModeBaby.text = L10N.Get("activateBabyMode_message");
            return;
        }
        _infoModeBaby.text = L10N.Get("deactivateBabyMode_message");
    }
}
