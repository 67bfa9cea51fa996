/*
 * A tap toggles the wiper. The isWipping animator bool on the wiper object follows wiperState, and
 * this lever rotates to -30 degrees Z when on and back to 0 when off, over 0.25 seconds.
 */
using DG.Tweening;
using System;
using TouchScript.Gestures;
using UnityEngine;

public class WindShieldWiperControl : MonoBehaviour
{    
    [SerializeField]
    private GameObject wiper; // WiperSprite
    private bool wiperState;
    private Animator wiperAnim;
    private TapGesture wiperTaper;
    private Tween tween;

    private void Awake()
    {
        // wiper must be assigned and carry an Animator, or Awake throws before the tap handler is
        // attached.
        wiperAnim = wiper.GetComponent<Animator>();

        wiperTaper = GetComponent<TapGesture>();
        wiperTaper.Tapped += Wiper_Tapped;
    }

    private void Wiper_Tapped(object sender, System.EventArgs e)
    {
        wiperState = !wiperState;

        wiperAnim.SetBool("isWipping", wiperState);

        if (wiperState == true)
        {
            tween = transform.DOLocalRotate(new Vector3(0, 0, -30), 0.25f);
        }

        if (wiperState == false)
        {
            tween = transform.DOLocalRotate(new Vector3(0, 0, 0), 0.25f);
        }
    }
}
