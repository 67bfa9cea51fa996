/*
 * Plays the eraser sound or a letter's voice clip through the one AudioSource on this GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaTo.WritingGame
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField] AudioClip eraserClip;
        [SerializeField] List<AudioClip> letterClipList = new List<AudioClip>();
        AudioSource source;

        void Awake()
        {
            // Both play methods need an AudioSource on this same GameObject.
            source = GetComponent<AudioSource>();
        }

        void Start()
        {
            
        }

        public void PlayEraserClip()
        {
            source.clip = eraserClip;
            source.Play();
        }
        public void PlayerLetterClip(int index)
        {
            // The index must lie within the list, and a new clip stops whichever clip is already
            // playing.
            source.clip = letterClipList[index];
            source.Play();
        }
    }
}
