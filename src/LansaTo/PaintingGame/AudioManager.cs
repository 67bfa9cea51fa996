/*
 * Plays sound effects through one AudioSource on this GameObject; each call swaps in a new clip
 * and restarts that source, so sounds never overlap.
 */
using UnityEngine;

namespace LansaTo.PaintingGame
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField]
        AudioClip eraserClip;

        AudioSource source;
        void Awake()
        {
            // Fetched in Awake so it is ready before other scripts' Start calls; it stays null
            // without an attached AudioSource.
            source = GetComponent<AudioSource>();

        }

        // Start is called before the first frame update
        void Start()
        {

        }

        public void PlayEraserSound()
        {
            source.clip = eraserClip;
            source.Play();
        }

        public void PlaySingleClip(AudioClip clip)
        {
            source.clip = clip;
            source.Play();
        }
    }
}
