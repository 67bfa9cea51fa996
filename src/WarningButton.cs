/*
 * A tap toggles aceso. While it is set, Update starts the Pisca coroutine whenever none is
 * running, which shows desligado for one second, then ligado for one second. isPiscando keeps a
 * second blink cycle from starting while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

public class WarningButton : MonoBehaviour
{
    public Color cor;
    SpriteRenderer spr;

    TapGesture tap;

    public bool aceso;
    public bool isPiscando;

    public Color ligado;
    public Color desligado;

    private void Awake()
    {
        spr = GetComponent<SpriteRenderer>();

        tap = GetComponent<TapGesture>();
        tap.Tapped += Tap_Tapped;
    }

    private void Update()
    {

        if (aceso)
        {
            if (!isPiscando)
            {
                StartCoroutine(Pisca());
            }
        }
    }

    private IEnumerator Pisca()
    {
        isPiscando = true;
        spr.color = desligado;
        yield return new WaitForSeconds(1f);
        spr.color = ligado;
        yield return new WaitForSeconds(1f);
        isPiscando = false;
    }

    /// <summary>
    /// Turning off sets ligado at once, but a blink cycle already running still completes and ends
    /// on ligado.
    /// </summary>
    private void Tap_Tapped(object sender, System.EventArgs e)
    {
        aceso = !aceso;

        if (aceso)
        {
            spr.color = desligado;
        }
        else
        {
            spr.color = ligado;
        }

    }
}
