/*
 * A touch gesture that flips the ExtensionsToggle on the same object and enables it each time the
 * gesture becomes possible. While the toggle is on, Update disables the component again.
 */
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;

public class PressButton : Gesture
{
    private ExtensionsToggle extensionToggle;

    private void Start()
    {
        extensionToggle = GetComponent<ExtensionsToggle>();
    }

    private void Update()
    {
        if (extensionToggle.IsOn)
        {
            extensionToggle.enabled = false;
            return;
        }
    }

    protected override void onPossible()
    {
        base.onPossible();
        extensionToggle.IsOn = !extensionToggle.IsOn;
        extensionToggle.enabled = true;
    }
}
