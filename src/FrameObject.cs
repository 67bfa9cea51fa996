/*
 * Asset for one carousel entry: its sprite, the scene name used for navigation, and links to
 * neighbouring entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewFrame", menuName = "CarouselFrameObject")]
public class FrameObject : ScriptableObject {
    public Sprite image;
    public string frameName = "Name";

    public FrameObject nextFrame;
    public FrameObject previousFrame;
}
