/*
 * Stops TouchScript from handling new touches that land over uGUI elements, so menus block
 * gestures behind them.
 */
using UnityEngine;
using TouchScript.Gestures;
using UnityEngine.EventSystems;
using TouchScript;


public class TouchFilter : MonoBehaviour
{

    void OnEnable()
    {
        TouchScript.TouchManager.Instance.TouchesBegan += HandletouchEventOccured;
    }

    void OnDisable()
    {
        // The TouchManager may already be gone during teardown, so we unsubscribe only when it
        // still exists.
        if (ReferenceEquals(TouchManager.Instance, null) == false)
        {
            TouchScript.TouchManager.Instance.TouchesBegan -= HandletouchEventOccured;
        }
    }


    private void HandletouchEventOccured(object sender, TouchEventArgs eventArgs)
    {

        var manager = sender as ITouchManager;

        // Index -1 checks the mouse pointer, then each touch index. If any one is over a UI
        // object, every touch in this event is cancelled and the loop stops.
        for(int pointerId = -1; pointerId < Input.touches.Length; ++pointerId)
        {
            if (EventSystem.current.IsPointerOverGameObject(pointerId) == true)
            {
                foreach (var touchPoint in eventArgs.Touches)
                {
                    manager.CancelTouch(touchPoint.Id);
                }
                return; 
            }
        }

    }

}
