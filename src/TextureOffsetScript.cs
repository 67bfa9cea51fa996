/*
 * Scrolls an Image's material texture diagonally at a rate set by ScrollSpeed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextureOffsetScript : MonoBehaviour
{
    public float ScrollSpeed;
    private Image img;

    void Start()
    {
        img = GetComponent<Image>();
    }

    void FixedUpdate()
    {
        // The offset comes from total game time, not accumulated steps. Example: ScrollSpeed 0.1
        // at 5 seconds gives an offset of (-0.5, 0.5).
        float tempX = Time.time * ScrollSpeed;
        img.material.mainTextureOffset = new Vector2(-tempX, tempX);
    }
}
