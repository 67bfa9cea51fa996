/*
 * Turns a tap on this object into navigation to the games screen, ignoring taps while the tutorial
 * is playing. The handler is attached on enable and detached on disable, so a disabled object does
 * not react.
 */
using DG.Tweening;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;

public class CarouselButton : MonoBehaviour
{
    TapGesture gesture;

    private void Awake()
    {
        // Awake runs before the first OnEnable, so the gesture is already fetched when the handler
        // is subscribed.
        gesture = GetComponent<TapGesture>();
    }

    private void OnEnable()
    {
        gesture.Tapped += TapHandler;
    }

    void OnDisable()
    {
        gesture.Tapped -= TapHandler;
    }

    private void TapHandler(object sender, System.EventArgs e)
    {
        if (!GameManagerSingleton.isPlayingTutorial)
        {
            SceneNavigation.Instance.GoToGames();
        }
    }
}
