/*
 * Drives a rotating carousel of frames. Awake gives every child frame a reference back to this
 * controller and fills the frames with a chain of FrameObjects, starting at a random entry and
 * following nextFrame links. Drag gestures turn childController about y and push the drag
 * direction to every frame. While no drag is active, FixedUpdate eases it into a slow idle spin,
 * and Update then clears its x and z rotation so it only ever turns about y. CheckForDuplicate
 * lets a frame skip any FrameObject another frame already shows.
 */
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;

public class CarouselController : MonoBehaviour
{
    [SerializeField]
    private List<FrameObject> minigames = new List<FrameObject>();
    private List<CarouselFrameController> framesList = new List<CarouselFrameController>();
    private bool inIdleRotation = false;
    private float idleRotationTime = 0.1f;
    private bool goingForward = false;

    private float movementSpeed = 0;
    private const int movementModifier = 10;
    [SerializeField]
    private Transform childController;

    private TransformGesture gesture;
 
    void Awake()
    {
        framesList = GetComponentsInChildren<CarouselFrameController>().ToList();
        framesList.ForEach(frame => {
            frame.controller = this;
        });

        // The int overload of Random.Range excludes its upper bound, so the start index runs from
        // 0 to Count - 2.
        int startIndex = Random.Range(0, minigames.Count - 1);
        framesList[0].myFrame = minigames[startIndex];
        framesList[0].UpdateFrame();

        // Each later frame takes the nextFrame of the one before it, so the slots show consecutive
        // entries of the linked chain.
        for (int i = 1; i < framesList.Count; i++)
        {
            framesList[i].myFrame = framesList[i - 1].myFrame.nextFrame;
            framesList[i].UpdateFrame();
        }
        gesture = GetComponent<TransformGesture>();
    }

    private void OnEnable()
    {
        if (gesture != null)
        {
            gesture.TransformStarted += TransformStarted;
            gesture.Transformed += Transformed;
            gesture.TransformCompleted += TransformCompleted;
        }
    }

    private void OnDisable()
    {
        if (gesture != null)
        {
            gesture.TransformStarted -= TransformStarted;
            gesture.Transformed -= Transformed;
            gesture.TransformCompleted -= TransformCompleted;
        }
    }

    // Use this for initialization
	void Start () {
        inIdleRotation = true;
    }

    void Update()
    {
        if (childController != null)
        {
            // Reads local angles and keeps only y, undoing any tilt the idle lerp or drag
            // introduces.
            var rot = childController.localEulerAngles;
            rot.x = 0f;
            rot.z = 0f;
            childController.localRotation = Quaternion.Euler(rot);
        }
    }

    void FixedUpdate()
    {
        if (inIdleRotation)
        {
            if (childController != null)
            {
                var idleEulerAngles = childController.eulerAngles;
                // The target lies 270 degrees off the current y and is recomputed from the current
                // rotation every step. The lerp factor is tiny (0.1 × 0.02 = 0.002 at a 0.02 s
                // step), so the rotation never reaches the target and keeps turning slowly.
                idleEulerAngles.y -= 270f;
                childController.rotation = Quaternion.Lerp(Quaternion.Euler(childController.eulerAngles), Quaternion.Euler(idleEulerAngles), idleRotationTime * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Returns true if any frame other than obj holds the same FrameObject asset (compared by
    /// reference). TryUpdateFrame calls it in a loop to step past taken entries.
    /// </summary>
    public bool CheckForDuplicate(CarouselFrameController obj)
    {
        bool dupFound = false;
        foreach (CarouselFrameController tempFrame in framesList)
        {
            if (tempFrame != obj && tempFrame.myFrame == obj.myFrame)
            {
                dupFound = true;
            }
        }
        return dupFound;
    }

    //================================================ DRAG ============//
    private void TransformStarted(object sender, System.EventArgs e)
    {
        // Idle spin pauses while a drag is active; TransformCompleted turns it back on.
        inIdleRotation = false;
    }

    private void Transformed(object sender, System.EventArgs e)
    {
        var previousPos = gesture.PreviousScreenPosition;
        var currentPos = gesture.ScreenPosition;
        
        var dist = Vector3.Distance(currentPos, previousPos);
        // A rightward drag counts as forward and lowers y. A leftward drag raises it.
        goingForward = currentPos.x > previousPos.x;

        // Screen distance is scaled down by 10, e.g. a 50-pixel move between updates turns the
        // carousel 5 degrees.
        movementSpeed = dist / movementModifier;
        framesList.ForEach(frame => {
            frame.goingForward = goingForward;
        });
        var eulers = childController.eulerAngles;
        if (goingForward)
        {
            eulers.y -= movementSpeed;
        }
        else
        {
            eulers.y += movementSpeed;
        }

        childController.eulerAngles = eulers;
    }

    private void TransformCompleted(object sender, System.EventArgs e)
    {
        inIdleRotation = true;
    }
}
