/*
 * Wires three gestures found among this object's children: a press sets acelerando, a release
 * clears it, and a tap only logs a brake message. Handlers are attached in Awake, so each gesture
 * component must exist in the children, or the lookup returns null and the subscription throws.
 */
using TouchScript.Gestures;
using UnityEngine;

public class CarControl : MonoBehaviour
{
    private bool acelerando;

    float remainingTime;
    private TapGesture tap;
    private PressGesture press;
    private ReleaseGesture release;

    private void Awake()
    {
        tap = GetComponentInChildren<TapGesture>();
        tap.Tapped += Tap_Tapped;

        release = GetComponentInChildren<ReleaseGesture>();
        release.Released += Release_Released;

        press = GetComponentInChildren<PressGesture>();
        press.Pressed += Pressed;

        remainingTime = 1f;
    }


    private void Pressed(object sender, System.EventArgs e)
    {
        acelerando = true;
        Debug.Log("#Game_Steerwheel# Accelerator pressed");
    }
    private void Release_Released(object sender, System.EventArgs e)
    {
        acelerando = false;
        Debug.Log("#Game_Steerwheel# Accelerator released");
    }
    private void Tap_Tapped(object sender, System.EventArgs e)
    {
        Debug.Log("#Game_Steerwheel# Brake");
    }
}
