/*
 * A tap on this stick toggles a running state; while running, roadside objects are animated toward
 * the viewer. stuff1 starts small at p1 and stuff2 at p3, each with a random sprite. DOTween then
 * moves and scales them to p2 or p4 over remainingTime seconds, and on completion each is hidden,
 * reset and given a new sprite. LateUpdate starts new passes once both sides are idle, and
 * restarts the StreetmarkSpawn sign whenever its tween is null. The tween fields double as
 * in-progress flags, so each must go back to null when its pass ends or is killed.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

public class StickControl : MonoBehaviour
{
    public Transform p1;
    public Transform p2;
    public Transform p3;
    public Transform p4;

    public GameObject stuff1;
    public GameObject stuff2;

    // List of stuff
    public List<Sprite> stuff = new List<Sprite>();

    private float remainingTime = 3f;

    public StreetmarkSpawn streetController;

    public GameObject speeder;
    private Animator speederAnim;

    public GameObject accelerometer;
    private Animator accAnim;

    private Animator carBump;

    /// <summary>
    /// Per-side countdowns in seconds before the next pass. They start at 0, so the first pass
    /// begins on the first running frame.
    /// </summary>
    private float LeftCont;
    private float RightCont;

    private Tween leftMoveTween;
    private Tween leftScaleTween;
    private Tween rightMoveTween;
    private Tween rightScaleTween;
    private Tween tween3;
    private Tween tweenc;
    private Tween tween4;
    private Tween tweenV;

    public Sprite stickN;
    public Sprite stickD;
    private TapGesture stickTap;
    private AudioSource source;
    private SpriteRenderer sr;

    private bool isRunning;

    private float ran;

    private void Awake()
    {
        source = GetComponent<AudioSource>();

        carBump = GetComponentInParent<Animator>();
        sr = GetComponent<SpriteRenderer>();

        speederAnim = speeder.GetComponent<Animator>();
        accAnim = accelerometer.GetComponent<Animator>();

        stickTap = GetComponent<TapGesture>();
        stickTap.Tapped += StickTap_Tapped;
        StartCoroutine(TreeSpawn());

    }

    /// <summary>
    /// Waits for the end of the first frame, then gives both objects random sprites, scale 0.5 and
    /// their start points. An empty stuff list makes the index throw, because Random.Range(0, 0)
    /// returns 0.
    /// </summary>
    private IEnumerator TreeSpawn()
    {
        yield return new WaitForEndOfFrame();

        stuff1.GetComponent<SpriteRenderer>().sprite = stuff[Random.Range(0, stuff.Count)];
        stuff1.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        stuff1.transform.position = p1.position;

        stuff2.GetComponent<SpriteRenderer>().sprite = stuff[Random.Range(0, stuff.Count)];
        stuff2.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        stuff2.transform.position = p3.position;
    }

    private void LateUpdate()
    {
        if (isRunning)
        {
            // Countdowns only run while both sides are idle, so a side that finishes early waits
            // for the other one.
            if (leftMoveTween == null && rightMoveTween == null)
            {
                LeftCont -= Time.deltaTime;
                RightCont -= Time.deltaTime;

                if (LeftCont <= 0)
                {
                    stuff1.GetComponent<Renderer>().enabled = true;
                    LeftStuffPassingBy();
                }

                if (RightCont <= 0)
                {
                    stuff2.GetComponent<Renderer>().enabled = true;
                    RightStuffPassingBy();
                }
            }

            if (streetController.tween == null)
            {
                streetController.SignsPassingBy();
            }
        }
    }

    private void LeftStuffPassingBy()
    {
        leftMoveTween = stuff1.transform.DOMove(p2.position, remainingTime).OnComplete(() => LeftStuffReturn());
        leftScaleTween = stuff1.transform.DOScale(new Vector3(3.5f, 3.5f, 3.5f), remainingTime);
    }

    private void RightStuffPassingBy()
    {
        rightMoveTween = stuff2.transform.DOMove(p4.position, remainingTime).OnComplete(() => RightStuffReturn());
        rightScaleTween = stuff2.transform.DOScale(new Vector3(4.5f, 4.5f, 4.5f), remainingTime);
    }

    private void LeftStuffReturn()
    {
        // The integer Random.Range excludes its upper bound, so this always yields 0 and the next
        // pass can start on the next idle frame.
        LeftCont = Random.Range(0, 1);

        stuff1.GetComponent<Renderer>().enabled = false;

        // Only the scale tween needs killing here, because the move tween has just completed.
        leftScaleTween.Kill();

        stuff1.GetComponent<SpriteRenderer>().sprite = stuff[Random.Range(0, stuff.Count)];
        stuff1.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        stuff1.transform.position = p1.position;

        leftMoveTween = null;
        leftScaleTween = null;
    }

    private void RightStuffReturn()
    {
        RightCont = Random.Range(0, 1);

        stuff2.GetComponent<Renderer>().enabled = false;

        rightScaleTween.Kill();

        stuff2.GetComponent<SpriteRenderer>().sprite = stuff[Random.Range(0, stuff.Count)];
        stuff2.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        stuff2.transform.position = p3.position;

        rightMoveTween = null;
        rightScaleTween = null;
    }

    /// <summary>
    /// While running, a tap kills any passes and the sign tween in progress, leaving the objects
    /// where they stopped. A later run moves and scales them from those spots. The tap then flips
    /// isRunning.
    /// </summary>
    private void StickTap_Tapped(object sender, System.EventArgs e)
    {
        if (isRunning)
        {
            if (leftMoveTween != null && leftScaleTween != null)
            {
                leftMoveTween.Kill();
                leftMoveTween = null;
                leftScaleTween.Kill();
                leftScaleTween = null;
            }

            if (rightMoveTween != null && rightScaleTween != null)
            {
                rightMoveTween.Kill();
                rightMoveTween = null;
                rightScaleTween.Kill();
                rightScaleTween = null;
            }

            if(streetController.tween != null && streetController.tween2 != null)
            {
                streetController.tween.Kill();
                streetController.tween = null;
                streetController.tween2.Kill();
                streetController.tween2 = null;
            }
        }

        isRunning = !isRunning;

        // The same bool goes to the first Animator found on this object or its parents, and to the
        // speeder and accelerometer animators.
        carBump.SetBool("isRunning", isRunning);
        speederAnim.SetBool("isRunning", isRunning);
        accAnim.SetBool("isRunning", isRunning);

        if (isRunning)
        {
            sr.sprite = stickD;
        }
        else
        {
            sr.sprite = stickN;
        }
    }
}
