using UnityEngine;

namespace LansaTo.WritingGame
{
    /// <summary>
    /// One point of a letter's stroke; the brush marks it passed when it goes over it.
    /// </summary>
    public class LetterDot : MonoBehaviour
    {
        public bool IsPassed { get; set; }
    }
}
