/*
 * Drum version of InstrumentController that presses a key only when a touch or the left mouse
 * button goes down, and releases it on lift, end or cancel.
 */
using UnityEngine;

namespace LansaTo.MusicGame
{
    public class DrumsController : InstrumentController
    {
        protected override void CheckClick()
        {
            if (Input.GetMouseButtonDown(0))
            {
                CheckPressed(0, Input.mousePosition);
            }

            if (Input.GetMouseButtonUp(0))
            {
                CheckReleased(0);
            }
        }

        protected override void CheckTouch()
        {
            if (UnityEngine.Input.touchCount < 1)
                return;

            foreach (Touch touch in UnityEngine.Input.touches)
            {
                // Unlike the base class, Moved is ignored here, so a finger dragged onto another
                // drum does not play it.
                if (touch.phase == TouchPhase.Began)
                {
                    CheckPressed(touch.fingerId, touch.position);
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    CheckReleased(touch.fingerId);
                }
            }
        }
    }
}
