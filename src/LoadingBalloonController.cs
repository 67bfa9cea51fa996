/*
 * Drives one balloon with two DOTween tweens: a linear rise to maxY and an endless sway of its
 * rotation. Enabling starts both and hooks the tap, disabling kills them and unhooks it. A
 * finished rise counts a miss and a tap scores a point, each only while the round of the parent
 * BalloonContainerManager is running, and both lead to Respawn, which puts the balloon back at its
 * start and rises again unless the round has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// A balloon of the balloon game. It floats up from where it starts, swaying, to one screen above
/// it. A tap pops it and scores on the BalloonContainerManager above it; one that reaches the top
/// unpopped counts as missed. Either way it comes back to its start, until the round ends.
/// </summary>
public class LoadingBalloonController : MonoBehaviour
{
    private const int PointsPerBalloon = 1;
    private const float RespawnDelay = 1f;

    protected SpriteRenderer spriteRenderer;
    protected BoxCollider2D boxCollider;
    protected TapGesture gesture;
    protected AudioSource source;
    protected List<ParticleSystem> popParticles;
    protected Vector3 initialPosition;
    protected float maxY;
    protected Tween flyTweener;

    private Tween _shakeTweener;
    private BalloonContainerManager _manager;

    protected virtual void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        gesture = GetComponent<TapGesture>();
        source = GetComponent<AudioSource>();
        popParticles = GetComponentsInChildren<ParticleSystem>().ToList();
        initialPosition = transform.position;
        // An orthographic camera's orthographicSize is half the view height, so this is one screen
        // above the start: size 5 from y 0 gives maxY 10. With no main camera it rises 10 units.
        maxY = initialPosition.y + (Camera.main != null ? Camera.main.orthographicSize * 2 : 10f);
        _manager = GetComponentInParent<BalloonContainerManager>();
    }

    protected virtual void OnEnable()
    {
        gesture.Tapped += TapHandler;
        Animate();
        AnimateShake();
    }

    protected virtual void OnDisable()
    {
        gesture.Tapped -= TapHandler;
        flyTweener.Kill();
        _shakeTweener.Kill();
    }

    protected virtual void Update()
    {
        // Stops a rising balloon once the round ends; a killed tween does not run OnComplete, so
        // it neither counts a miss nor respawns.
        if (_manager != null && _manager.gameEnded && flyTweener.IsActive())
        {
            flyTweener.Kill();
        }
    }

    protected virtual void Animate()
    {
        // A random duration of 4 to 8 seconds over the same distance gives each rise its own
        // speed.
        flyTweener = transform.DOMoveY(maxY, UnityEngine.Random.Range(4f, 8f)).SetEase(Ease.Linear).OnComplete(() =>
        {
            // Misses count only after the round's first pop, so balloons that float off before the
            // player starts are not counted.
            if (_manager != null && !_manager.gameEnded && _manager.FirstPop)
            {
                _manager.missed++;
            }

            Respawn();
        });
    }

    protected void AnimateShake()
    {
        // SetLoops(-1) repeats the sway forever; OnDisable is where it gets killed.
        _shakeTweener = transform.DOShakeRotation(2f, new Vector3(0, 0, 10f), 2, 0f, false).SetLoops(-1);
    }

    protected virtual void TapHandler(object sender, EventArgs e)
    {
        // Killing the rise first keeps its OnComplete from also counting a miss and respawning the
        // balloon.
        flyTweener.Kill();
        spriteRenderer.enabled = false;
        boxCollider.enabled = false;
        popParticles.ForEach(particle => particle.Play());
        source.Play();

        if (_manager != null && !_manager.gameEnded)
        {
            _manager.FirstPop = true;
            _manager.points += PointsPerBalloon;
            // pointsAdded holds what this one pop added, set rather than accumulated.
            _manager.pointsAdded = PointsPerBalloon;
        }

        StartCoroutine(RespawnAfterPop());
    }

    private IEnumerator RespawnAfterPop()
    {
        yield return new WaitForSeconds(RespawnDelay);
        Respawn();
    }

    private void Respawn()
    {
        // After the round ends the balloon stays where it is, so a popped one stays hidden.
        if (_manager != null && _manager.gameEnded)
        {
            return;
        }

        transform.position = initialPosition;
        spriteRenderer.enabled = true;
        boxCollider.enabled = true;
        Animate();
    }
}
