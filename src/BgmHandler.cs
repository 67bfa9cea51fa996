/*
 * Keeps one looping background-music source routed to the mixer's BGM group and swaps its clip
 * when a new one is assigned through SetAudioClip, for example by BgmController. HandleSource
 * chooses between UnPause and Pause by scene name, and isPaused records whether Pause has been
 * applied.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BgmHandler : Singleton<BgmHandler>
{
    private bool isPaused;
    private AudioSource source;

    protected override void Awake()
    {
        base.Awake();

        gameObject.AddComponent<AudioSource>();
        source = GetComponent<AudioSource>();

        // Takes the first group matching BGM; the mixer must have at least one, or the index
        // throws.
        source.outputAudioMixerGroup = GameManagerSingleton.Instance.MasterMixer.FindMatchingGroups("BGM")[0];
        source.loop = true;
    }

    protected override void ConfigureClass()
    {
    }

    public AudioClip SetAudioClip
    {
        set
        {
            // No current clip starts the new one; a clip with a different name stops and restarts
            // with it; null stops and clears. A clip with the same name changes nothing, so the
            // music keeps playing across scenes.
            if (source.clip == null)
            {
                Debug.LogFormat("#AUDIO# Setting BGM AudioSource to {0}", value);
                source.clip = value;
                source.Play();
            }
            else if (source.clip != null && value != null && source.clip.name != value.name)
            {
                Debug.LogFormat("#AUDIO# Setting BGM AudioSource to {0}", value);
                source.Stop();
                source.clip = value;
                source.Play();
            }
            else if (value == null)
            {
                Debug.LogFormat("#AUDIO# Removing sound from Source and stopping");
                source.Stop();
                source.clip = null;
            }
        }
    }

    public void HandleSource(string scene)
    {
        // Main and Games resume and also call UpdateAudio, Videos and VideosLibrary only resume,
        // and any other scene name pauses.
        if (scene == "Main" || scene == "Games")
        {
            UnPause();
            GameManagerSingleton.Instance.UpdateAudio();
        }
        else if (scene == "Videos" || scene == "VideosLibrary" )
        {
            UnPause();
        }
        else
        {
            Pause();
        }
    }

    public void UnPause()
    {
        var gmanager = GameManagerSingleton.Instance;

        if (isPaused)
        {
            Debug.Log("#AUDIO# UnPaused BGM AudioSource");
            source.UnPause();
            isPaused = false;

            // Play starts the clip when the source was stopped instead of paused, so resuming
            // always leaves music playing.
            if (!source.isPlaying) source.Play();
        }
        else
        {
            if (!source.isPlaying) source.Play();
        }
    }

    public void Pause()
    {
        // The flag keeps repeated Pause calls from pausing and logging again.
        if (!isPaused)
        {
            Debug.Log("#AUDIO# Paused BGM AudioSource");
            source.Pause();
            isPaused = true;
        }
    }
}
