/*
 * Plays the pump sound on each tap when the controller's current balloon takes air. It keeps a
 * subscription to that balloon's explosion event so the pop sound and puff play when it bursts.
 */
using UnityEngine;

public class AirPumpControl : MonoBehaviour
{
    NewBalloonController currentBalloon;
    [SerializeField] NewBalloonController selectedBalloon;
    public ClickerCarouselController controller;
    System.Collections.Generic.List<GameObject> animals;
    Transform balloon;

    public ParticleSystem puff;
    AudioSource source;
    public AudioClip pumpSound;
    public AudioClip popSound;

    /// <summary>
    /// Set by the explosion handler. While true, PumpingAir skips pumping.
    /// </summary>
    [HideInInspector] public bool BalloonExploded = false;

    private void Start()
    {
        source = GetComponent<AudioSource>();
    }

    void OnBalloonExploded()
    {
        puff.Play();
        source.clip = popSound;
        source.Play();
        Debug.Log("#DEV# EXPLODED");
        BalloonExploded = true;
    }

    public void PumpingAir()
    {
        currentBalloon = controller.BalloonContainer[controller.BalloonIndex];
        
        // A newly selected balloon is subscribed and the one before let go, so neither repeated taps
        // nor coming back to a balloon stack handlers.
        if (selectedBalloon == null || selectedBalloon != currentBalloon)
        {
            if (selectedBalloon != null)
                selectedBalloon.OnExploded -= OnBalloonExploded;
            selectedBalloon = currentBalloon;
            selectedBalloon.OnExploded += OnBalloonExploded;
            
        }
        if (!BalloonExploded)
        {
            // The callback runs right after the scale grows, so every accepted tap plays the pump
            // sound.
            selectedBalloon.PumpAir(() =>
            {
                source.clip = pumpSound;
                source.Play();
            });
        }
        
    }
}
