/*
 * Same toggle behaviour as PressButton: each possible gesture flips the ExtensionsToggle on this
 * object and enables it, and Update disables the component whenever the toggle is on.
 */
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;

public class PressDragDrop : Gesture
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
