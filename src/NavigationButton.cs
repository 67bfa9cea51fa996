/*
 * Gives a navigation sprite tap, press and release handlers from TouchScript. A tap on Left or
 * Right turns the balloon carousel and one on AirPump pumps air; the AirPump type also shows
 * btnSprites[1] while pressed and btnSprites[0] after release.
 */
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine.Events;
using UnityEngine;

public class NavigationButton : MonoBehaviour
{
    [SerializeField]
    private ClickerCarouselController _controller;
    [SerializeField]
    private AirPumpControl _pump;

    public enum Type : byte
    {
        None,
        Left,
        Right,
        AirPump
    }
    public Type myType;

    private TapGesture _tap;
    private PressGesture _pressed;
    private ReleaseGesture _release;
    private SpriteRenderer _sr;
    [SerializeField]
    private List<Sprite> btnSprites = new List<Sprite>();
    public MyEvent CallMyEvent;

    /// <summary>
    /// Needs a SpriteRenderer, TapGesture, PressGesture and ReleaseGesture on the same object.
    /// </summary>
    private void Start()
    {
        _sr = GetComponent<SpriteRenderer>();
        _tap = GetComponent<TapGesture>();
        _tap.Tapped += TapHandler;
        _pressed = GetComponent<PressGesture>();
        _pressed.Pressed += PressHandler;
        _release = GetComponent<ReleaseGesture>();
        _release.Released += ReleaseHandler;

        // Creates the event when the Inspector left it unassigned, so AddListener has an object to
        // use.
        if (CallMyEvent == null)
            CallMyEvent = new MyEvent();
        CallMyEvent.AddListener(CallMethod);
    }
    private void TapHandler(object sender, System.EventArgs e)
    {
        if (myType == Type.Left)
            _controller.DoRotation(0);
        else if (myType == Type.Right)
            _controller.DoRotation(1);
        else if (myType == Type.AirPump)
            _pump.PumpingAir();
    }
    private void PressHandler(object sender, System.EventArgs e)
    {
        // The AirPump button needs at least two entries in btnSprites.
        if (myType == Type.AirPump)
            _sr.sprite = btnSprites[1];
    }

    private void ReleaseHandler(object sender, System.EventArgs e)
    {
        if (myType == Type.AirPump)
            _sr.sprite = btnSprites[0];
    }
    private void CallMethod()
    {
    }
}
