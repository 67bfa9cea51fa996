/*
 * Data for one painting: its display name and spoken clip in each of three languages, read by
 * PaintMechanics when the painting is shown.
 */
using UnityEngine;

namespace LansaTo.PaintingGame
{
    public class PaintingController : MonoBehaviour
    {
        public string portugueseName;
        public string englishName;
        public string spanishName;
        
        public AudioClip portugueseSound;
        public AudioClip englishSound;
        public AudioClip spanishSound;
    }
}
