/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;
using TouchScript.Gestures;

namespace LansaTo.PaintingGame
{
    public class PaintSplatter : MonoBehaviour
    {
    }
}
