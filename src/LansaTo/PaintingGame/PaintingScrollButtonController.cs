/*
 * An arrow button for the painting list. A tap passes its fixed direction to the PaintMechanics
 * above it, which checks the bounds and changes the painting. A direction left at None logs an
 * error in Awake, and its taps change nothing.
 */
using UnityEngine;
using TouchScript.Gestures;

namespace LansaTo.PaintingGame
{
    public class PaintingScrollButtonController : MonoBehaviour
    {
        [SerializeField] private Way myWay = Way.None;

        public enum Way : byte { None = 0, Forward = 1, Backward = 2}

        private PaintMechanics manager;
        private TapGesture tapGesture;

        void Awake()
        {

            if (myWay == Way.None)
                Debug.LogErrorFormat("#PAINTING-GAME# Painting Scroll Button Controller way is not properly define. Please set {0} as a forward or backward button.", transform.name);

            manager = GetComponentInParent<PaintMechanics>();
            tapGesture = GetComponent<TapGesture>();

            tapGesture.Tapped += TapHandler;
        }

        void Start()
        {
        }

        private void TapHandler(object sender, System.EventArgs e)
        {
            manager.ScrollPainting(myWay);
        }
    }
}
