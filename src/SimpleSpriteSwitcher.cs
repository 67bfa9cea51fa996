/*
 * Toggles an Image between its starting sprite and targetSprite each time SpriteSwitch is called.
 * A button flagged as looping starts in the switched state when the game manager reports Looping.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleSpriteSwitcher : MonoBehaviour
{

    private Image img;
    private Sprite baseSprite;
    public Sprite targetSprite;
    private bool switched = false;
    [SerializeField]
    private bool isALoopingButton;

    private void Start()
    {
        img = GetComponent<Image>();
        baseSprite = img.sprite;

        if(Singleton<GameManagerSingleton>.Instance.Looping && isALoopingButton)
        {
            SpriteSwitch();
        }
    }

    public void SpriteSwitch()
    {
        switched = !switched;
        img.sprite = switched ? targetSprite : baseSprite;
    }

}
