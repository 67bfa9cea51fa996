/*
 * Turns a loaded texture into a sprite covering the whole texture.
 */
using UnityEngine;

public static class TextureExtensions
{
    /// <summary>Pivot at the middle of the sprite (normalized).</summary>
    public static readonly Vector2 HALF_CENTER_VECTOR = new Vector2(0.5f, 0.5f);

    public static Sprite ToSprite(this Texture2D texture, Vector2 pivot, float pixelsPerUnit)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), pivot, pixelsPerUnit);
    }
}
