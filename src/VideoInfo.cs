using EvvaRo;
using UnityEngine;

/// <summary>
/// What a finished download hands on: the video, its image path and texture.
/// </summary>
public class VideoInfo
{
    public Video video;
    public string pathImage;
    public bool isPlaying;
    public Texture2D texture;

}
