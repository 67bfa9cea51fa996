/*
 * Plays one background track, chosen at random when the object awakes, from a serialized clip list
 * through the AudioSource on the same object.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameBgmControl : MonoBehaviour {
    [SerializeField]
    private List<AudioClip> trackList = new List<AudioClip>();
    AudioSource source;
    int selectedTrack;

    void Awake() {
        source = GetComponent<AudioSource>();
        // With integer arguments Random.Range excludes the upper bound, so this yields 1 or 2 and
        // plays trackList[0] or trackList[1]; the list needs at least two clips.
        selectedTrack = UnityEngine.Random.Range(1,3);    
        SelectTrack();
    }

    private void SelectTrack() {
        switch (selectedTrack) {
            case 1:
                source.clip = trackList[0];
                source.Play();
                break;
            case 2:
                source.clip = trackList[1];
                source.Play();
                break;
            case 3:
                source.clip = trackList[2];
                source.Play();
                break;
            default:
                source.clip = trackList[2];
                source.Play();
                break;
        }
    }
}
