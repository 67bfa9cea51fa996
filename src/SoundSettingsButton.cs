/*
 * A single button toggles music and sound effects together. It starts on only when both are
 * enabled. Each click flips both settings, swaps the normal and pressed sprites, saves the
 * settings and refreshes audio.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundSettingsButton : MonoBehaviour
{

    private SpriteState onState;
    private SpriteState offState;

    private bool status;
    private Button button;
    private Image image;

    [SerializeField] private Sprite onSound;
    [SerializeField] private Sprite onSoundPressed;

    [SerializeField] private Sprite offSound;
    [SerializeField] private Sprite offSoundPressed;

    private GameManagerSingleton instance;

    // Use this for initialization
    void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        instance = GameManagerSingleton.Instance;

        // The two states differ only in the pressed sprite; the normal sprite is set directly on
        // the Image.
        onState = new SpriteState();
        onState.pressedSprite = onSoundPressed;

        offState = new SpriteState();
        offState.pressedSprite = offSoundPressed;

        // Example: with music on and effects off, the button starts off, and the first click turns
        // both on.
        status = instance.IsEnabledBGM && instance.IsEnabledSFX;

        if (status)
        {
            image.sprite = onSound;
            button.spriteState = onState;
        }
        else
        {
            image.sprite = offSound;
            button.spriteState = offState;
        }
        button.onClick.AddListener(OnClick);
    }

    void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so the singleton and status are set here
        // as well, and they are re-read each time the object is re-enabled.
        instance = GameManagerSingleton.Instance;
        status = instance.IsEnabledBGM && instance.IsEnabledSFX;
    }

    private void OnClick()
    {
        if (status)
        {
            image.sprite = offSound;
            button.spriteState = offState;
            status = false;
        }
        else
        {
            image.sprite = onSound;
            button.spriteState = onState;
            status = true;
        }
        Debug.LogFormat("#NORA# Status Click Button {0}", status);
        instance.IsEnabledBGM = status;
        instance.IsEnabledSFX = status;
        instance.SavePlayerPrefsUserSettings();

        instance.UpdateAudio();
    }
}
