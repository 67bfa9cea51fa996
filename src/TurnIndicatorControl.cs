/*
 * Turn-signal lever driven two ways. Taps cycle turnState through 0, 1, 2 and 3 with matching
 * rotations, and a drag with the pinned transform gesture snaps the lever to +30 or -30 degrees.
 * Both paths write the same turnState, so a tap after a drag continues the cycle from the dragged
 * state.
 */
using DG.Tweening;
using System;
using TouchScript.Gestures;
using UnityEngine;

public class TurnIndicatorControl : MonoBehaviour
{
    private int turnState;
    private const int distanceInterval = 30;

    private bool turnActivated;
    private PinnedTransformGesture pinnedGesture;

    private TapGesture turnTaper;

    private Tween tween;

    private void Awake()
    {
        turnTaper = GetComponent<TapGesture>();
        turnTaper.Tapped += TurnIndicator_Tapped;

        pinnedGesture = GetComponent<PinnedTransformGesture>();

    }

    /// <summary>
    /// pinnedGesture is already set here, because Unity runs Awake before the first OnEnable.
    /// </summary>
    private void OnEnable()
    {
        pinnedGesture.TransformStarted += DragLever;
        pinnedGesture.Transformed += TransformHandler;
        pinnedGesture.TransformCompleted += ReleaseLever;
    }

    private void DragLever(object sender, EventArgs e)
    {
        turnActivated = true;
    }

    private void ReleaseLever(object sender, EventArgs e)
    {
        turnActivated = false;
    }

    private void TransformHandler(object sender, EventArgs e)
    {
        if (turnActivated)
        {
            pinnedGesture.ApplyTransform(transform);

            // eulerAngles.z lies in 0 to 360. Angles in [0, 90) snap to +30 with state 3, angles
            // in (270, 360] snap to -30 with state 1, and 90 to 270 leaves both the tween and the
            // state as they were.
            if (transform.eulerAngles.z >= 0 && transform.eulerAngles.z < 90 )
            {
                tween = transform.DOLocalRotate(new Vector3(0, 0, 30), 0.25f);
                turnState = 3;
            }

            else if(transform.eulerAngles.z <= 360 && transform.eulerAngles.z > 270)
            {
                tween = transform.DOLocalRotate(new Vector3(0, 0, -30), 0.25f);
                turnState = 1;
            }            
        }   
    }

    /// <summary>
    /// Tap cycle: 0 goes to 1 at -30 degrees, 1 to 2 at 0, 2 to 3 at +30, and 3 back to 0 at 0.
    /// </summary>
    private void TurnIndicator_Tapped(object sender, System.EventArgs e)
    {   
        if(turnState == 0)
        {
            ChangeState(1, -distanceInterval);
        }

        else if(turnState == 1)
        {
            ChangeState(2, 0);
        }

        else if(turnState == 2)
        {
            ChangeState(3, distanceInterval);
        }

        else if (turnState == 3)
        {
            ChangeState(0, 0);
        }
        
    }

    /// <summary>
    /// Starts a 0.25 second local rotation to the given Z angle and records the new state at once,
    /// before the tween finishes.
    /// </summary>
    private void ChangeState(int state, float interval)
    {
        // Faz a girada na mãozinha:
        // Referência: https://stackoverflow.com/questions/51771075/unity-3d-how-do-i-tween-rotation
        tween = transform.DOLocalRotate(new Vector3(0, 0, interval), 0.25f);  

        turnState = state;
    }
}
