/*
 * Wraps a VideoPlayer for URL playback. Awake hooks the player's events, and SetUrl sets up a URL
 * source, render-texture output and direct audio. Prepare starts loading, and the
 * prepare-completed handler then plays the video. Start swaps the material's shader for one looked
 * up by name.
 */
using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
public class VideoPlayerControl : MonoBehaviour
{

    [SerializeField]
    private Material render;

    private Shader shader;

    [SerializeField]
    private VideoPlayer vp;

    private void Awake()
    {
        Debug.Log("Awake");
        
        Init();
    }
    public void Init()
    {
        Debug.Log("Init");
        // Shader.Find returns null when the shader is not included in the build, and Start would
        // then assign that null.
        shader = Shader.Find("Sprites/Tile");
        vp.loopPointReached += EndReached;
        vp.errorReceived += Vp_errorReceived;
        vp.prepareCompleted += Vp_prepareCompleted;
    }

    private void Start()
    {
        Debug.Log("Start");
        // Start runs after Awake, so the shader lookup in Init has already happened.
        render.shader = shader;
        
    }

    private void Vp_prepareCompleted(VideoPlayer source)
    {
        Debug.LogFormat("Vp_prepareCompleted:{0}",source.url);
        // Play is called only here, so Prepare must follow SetUrl for a video to start.
        source.Play();

    }

    private void Vp_errorReceived(VideoPlayer source, string message)
    {
        Debug.LogFormat("Error Received:{0}", message);
    }

    void EndReached(VideoPlayer vPlayer)
    {
        Debug.Log("End reached!");
    }

    public void SetUrl(string path)
    {
        
        
        if (vp == null)
        {
            Debug.LogError("VideoClip is Null");
        }
        vp.source = VideoSource.Url;
        vp.url = path;
        vp.renderMode = VideoRenderMode.RenderTexture;
        vp.audioOutputMode = VideoAudioOutputMode.Direct;
        vp.EnableAudioTrack(0, true);
    }

    public void Prepare()
    {
        if (vp == null)
        {
            Debug.LogError("VideoClip is Null");
        }
        vp.Prepare();
    }

    private void Update()
    {
        
    }
}
