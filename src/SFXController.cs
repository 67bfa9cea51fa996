/*
 * Plays sound effects through one AudioSource routed to the Main Effects group of a mixer loaded
 * from Resources. PlaySfx uses PlayOneShot, so effects can overlap.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SFXController : Singleton<SFXController>
{
    private AudioSource _audioSource;
    private AudioMixer _mixer;

    protected override void ConfigureClass()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        gameObject.AddComponent<AudioSource>();
        _mixer = Resources.Load<AudioMixer>("Audio/Mixer/Sound Effects");
        _audioSource = GetComponent<AudioSource>();

        _audioSource.outputAudioMixerGroup = _mixer.FindMatchingGroups("Main Effects")[0];
    }

    public void PlaySfx(AudioClip clip, float volumeScale = 1f)
    {
        // Null clips are ignored.
        if (clip == null) return;

        _audioSource.PlayOneShot(clip, volumeScale);
    }
}
