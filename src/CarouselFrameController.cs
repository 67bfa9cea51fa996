/*
 * Represents one carousel slot showing its FrameObject's sprite. When its trigger meets an object
 * whose name contains "Collider", it steps to the next or previous FrameObject, as set by the
 * controller's drag direction, and skips entries another slot already shows. LateUpdate pins its
 * world rotation to zero so the sprite stays upright while the parent turns. A tap opens the
 * loading panel, plays a click and navigates to the scene named by frameName.
 */
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

public class CarouselFrameController : MonoBehaviour
{
    public FrameObject myFrame;
    [SerializeField] SpriteRenderer spriteRenderer;
    [HideInInspector]
    public CarouselController controller;
    public bool goingForward = true;

    private TapGesture tapGesture;

    [SerializeField]
    private AudioClip _clickAudio;

    private void Awake()
    {
        tapGesture = GetComponent<TapGesture>();
    }

    private void OnEnable()
    {
        if (tapGesture != null)
        {
            tapGesture.Tapped += TapHandler;
        }
    }

    private void OnDisable()
    {
        if (tapGesture != null)
        {
            tapGesture.Tapped -= TapHandler;
        }
    }

    void Start()
    {
        UpdateFrame();
    }

	// Update is called once per frame
	void LateUpdate () {
        transform.rotation = Quaternion.Euler(Vector3.zero);
	}

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.name.Contains("Collider"))
        {
            TryUpdateFrame();
        }
    }

    private void TryUpdateFrame()
    {
        myFrame = goingForward? myFrame.nextFrame : myFrame.previousFrame;
        // Keeps stepping in the same direction until no other slot holds the chosen frame.
        while (controller.CheckForDuplicate(this))
        {
            myFrame = goingForward ? myFrame.nextFrame : myFrame.previousFrame;
        }
        UpdateFrame();
    }

    public void UpdateFrame()
    {
        spriteRenderer.sprite = myFrame.image;
    }

    private void TapHandler(object sender, System.EventArgs e)
    {
        // Taps are ignored while the loading panel is open, so repeated taps do not start a second
        // navigation.
        if (Singleton<NotificationPanelController>.Instance.LoadingPanelIsOpen)
        {
            return;
        }
        
        Singleton<NotificationPanelController>.Instance.DisplayLoading();
        Singleton<SFXController>.Instance.PlaySfx(_clickAudio, 1f);

        // Only the scene named "BalloonGame" receives the "no-scripts" parameter set to true;
        // every other scene gets null.
        if( myFrame.frameName == "BalloonGame")
        {
            Dictionary<string, bool> parameters = new Dictionary<string, bool>()
            {
                {
                    "no-scripts", true
                }
            };
            Singleton<SceneNavigation>.Instance.GoTo(myFrame.frameName, parameters, false, false);
        }
        else
        {
            Singleton<SceneNavigation>.Instance.GoTo(myFrame.frameName, null, false, false);
        }
    }
}
