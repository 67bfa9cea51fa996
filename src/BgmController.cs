/*
 * Hands its serialized clip to the shared BgmHandler at Start, so each scene's music replaces the
 * one already playing.
 */
using UnityEngine;

public class BgmController : MonoBehaviour
{
    [SerializeField]
    private AudioClip clip;

    void Start()
    {
        BgmHandler.Instance.SetAudioClip = clip;
    }
}
