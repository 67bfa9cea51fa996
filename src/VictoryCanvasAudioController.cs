/*
 * Plays a random win or lose clip on this object's AudioSource when the victory canvas opens, and
 * stops and clears it on close. Init fetches the AudioSource lazily, so either entry point works
 * whichever is called first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class VictoryCanvasAudioController : MonoBehaviour
{
    private AudioSource _audioSource;
    
    [SerializeField, FormerlySerializedAs("soundList")] private List<AudioClip> _winSoundList = new List<AudioClip>();
    [SerializeField, FormerlySerializedAs("lossSoundList")] private List<AudioClip> _loseSoundList = new List<AudioClip>();
    
    private void Init()
    {
        if (_audioSource == null)
        {
            _audioSource = GetComponent<AudioSource>();
        }
    }
    
    public void OnShow(bool win)
    {
        Init();

        SelectTrackAndPlay(win);
    }

    public void OnClose()
    {
        Init();

        _audioSource.Stop();
        _audioSource.clip = null;
    }

    private void SelectTrackAndPlay(bool win)
    {
        if (win)
        {
            // The int overload excludes the upper bound, so any index from 0 to Count - 1 can be
            // picked.
            _audioSource.clip = _winSoundList[Random.Range(0, _winSoundList.Count)];
        }
        else
        {
            _audioSource.clip = _loseSoundList[Random.Range(0, _loseSoundList.Count)];
        }

        _audioSource.Play();
        return;
    }
}
