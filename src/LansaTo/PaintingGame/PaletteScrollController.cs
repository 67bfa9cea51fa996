/*
 * Scrolls the colour swatches through a serialized list of spot transforms, moving every swatch
 * one spot per tap of the up or down button. roll holds the offset, ranging from 0 down to -7, and
 * swatch i sits at spots[i + 7 + roll]. The spot list therefore needs at least seven more entries
 * than there are swatches.
 */
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using System.Linq;

namespace LansaTo.PaintingGame
{
    public class PaletteScrollController : MonoBehaviour
    {
        [SerializeField] private List<Transform> spots = new List<Transform>();
        private List<ColorController> colours = new List<ColorController>();

        private int roll;

        [SerializeField] private TapGesture scrollUpButton;
        [SerializeField] public TapGesture scrollDownButton;

        private AudioSource source;

        void Awake()
        {
            source = GetComponent<AudioSource>();

            scrollUpButton.Tapped += ScrollUpTapHandler;
            scrollDownButton.Tapped += ScrollDownTapHandler;

            colours = GetComponentsInChildren<ColorController>().ToList();
            // At roll 0, swatch 0 goes to spots[7], swatch 1 to spots[8], and so on.
            for (int i = 0; i < colours.Count; i++)
            {
                colours[i].transform.position = spots[i + 7].position;
            }
        }

        private void ScrollUpTapHandler(object sender, System.EventArgs e)
        {
            if (roll < 0)
            {
                roll++;

                for (int i = 0; i < colours.Count; i++)
                {
                    colours[i].transform.position = spots[i + 7 + roll].position;
                }
            }
            else
            {
                Debug.Log("#PAINTING-GAME# Reached Scroll limit");
            }
        }

        private void ScrollDownTapHandler(object sender, System.EventArgs e)
        {
            // roll only moves down while it is above -7, so at -7 further taps just log. The upper
            // check never fails here, since roll is at most 0. At roll -7, swatch 0 sits at
            // spots[0].
            if (roll > -7 && roll < 7)
            {
                roll--;

                for (int i = 0; i < colours.Count; i++)
                {
                    colours[i].transform.position = spots[i + 7 + roll].position;
                }
            }
            else
            {
                Debug.Log("#PAINTING-GAME# Reached Scroll limit");
            }
        }
    }
}
