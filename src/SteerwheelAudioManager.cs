/*
 * Central player for the car's sounds. The first instance to run Start registers itself in the
 * static carAudioManager field, and other code calls its public methods to play one-shot effects,
 * start or stop sources, and cycle music. The AudioSource on the same object plays the idle engine
 * sound, and PlayRunningIdle picks its pitch from CarManager.gameManager.indicator. Several effect
 * methods schedule PlayRunningIdle half a second later with Invoke, and PlayStopSound cancels any
 * pending call before stopping idle. ChangeMusic keeps a tap counter that steps through three
 * tracks and then a silent fourth state.
 */
using UnityEngine;

public class SteerwheelAudioManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start by the first instance; any later instance destroys only its own component
    /// and leaves this reference pointing at the first.
    /// </summary>
    public static SteerwheelAudioManager carAudioManager;

    public AudioClip CarEngineAccelerateSound;
    public AudioClip RepairSound;
    public AudioClip IgnitionSound;
    public AudioClip engineOffSound;
    public AudioClip BlinkSound;
    public AudioClip breakSound;
    public AudioClip music1;
    public AudioClip music2;
    public AudioClip music3;
    public AudioClip plim;
    public AudioClip turboSound;
    public AudioClip MetalRattlingSound;
    public AudioClip rampSound;

    /// <summary>
    /// Read in Start from the AudioSource on this object; it plays the idle engine sound for both
    /// PlayStoppedIdle and PlayRunningIdle.
    /// </summary>
    private AudioSource stoppedIdleSource;

    [SerializeField]
    private AudioSource carEffectsSource, hornScource, bLinkSource, repairSource, waterSource, musicSource,
        turboSource, gasFeedBackSource, grassSource,  skySource;
    [SerializeField]
    private ParticleSystem musicParticle;
    [SerializeField]
    private ParticleSystem musicParticle2;
    [SerializeField]
    private AudioClip _hornSound;

    /// <summary>
    /// Holds 0 before the first music tap, then cycles from 1 to 4; values 1 to 3 select a track
    /// and 4 silences the music.
    /// </summary>
    int tapNumMusic;

    void Start()
    {
        // If the CarAudioManager hasn't been set previously, set it to the current object
        if (carAudioManager == null)
            carAudioManager = this;
        else
            Destroy(this);

        // Implicitly, the stoppedIdleSource will be the current AudioSource attached to the AudioManager
        stoppedIdleSource = GetComponent<AudioSource>();
    }

    #region ingnition and idle FX
    public void PlayStartSound()
    {
        // IgnitionSound is played at the beginning as a special case
        carEffectsSource.PlayOneShot(IgnitionSound);

        // Begins the stoppedIdle loop right after the startup sound
        PlayStoppedIdle();
    }

    public void PlayStoppedIdle()
    {
        // Starts the stoppedIdle loop
        stoppedIdleSource.Play();
    }

    public void PlayRunningIdle()
    {
        // Starts the stoppedIdle loop
        stoppedIdleSource.Play();

        // Pitch rises by 0.3 per indicator mark, from 1 for on or off up to 2.2 for turbo. Any
        // other value keeps the last pitch, and PlayStoppedIdle never resets it.
        if (CarManager.gameManager.indicator == CarManager.Speed.on || CarManager.gameManager.indicator == CarManager.Speed.off)
        {
            // zero
            stoppedIdleSource.pitch = 1;
        }
        else if (CarManager.gameManager.indicator == CarManager.Speed.min)
        {
            // 1 mark
            stoppedIdleSource.pitch = 1.3f;
        }
        else if (CarManager.gameManager.indicator == CarManager.Speed.medium)
        {
            // 2 marks
            stoppedIdleSource.pitch = 1.6f;
        }
        else if (CarManager.gameManager.indicator == CarManager.Speed.max)
        {
            // 3 marks
            stoppedIdleSource.pitch = 1.9f;
        }
        else if (CarManager.gameManager.indicator == CarManager.Speed.turbo)
        {
            // 4 marks
            stoppedIdleSource.pitch = 2.2f;
        }

    }

    public void PlayBirds(bool play = true)
    {
        if (play)
        {
            skySource.Play();
        }
        else
        {
            skySource.Stop();
        }
    }

    // Plays the acceleration sound, then goes back to the running idle loop
    public void PlayEngineSound()
    {
        carEffectsSource.PlayOneShot(CarEngineAccelerateSound);
        // Invoke and CancelInvoke find the method by its string name, so renaming PlayRunningIdle
        // means changing these strings too.
        Invoke("PlayRunningIdle", 0.5f);
    }

    // Called when the player starts braking
    public void PlayStopSound()
    {
        // Stops de stoppedIdle loop, and any delayed restart of it
        CancelInvoke("PlayRunningIdle");
        StopStoppedIdle();
        carEffectsSource.PlayOneShot(engineOffSound);
    }

    
    public void PlayBreakSound()
    {
        carEffectsSource.PlayOneShot(breakSound);
        // Half a second after the brake sound starts, idle resumes at the pitch for the current
        // indicator.
        Invoke("PlayRunningIdle", 0.5f);
    }

    public void PlayTurbo()
    {        
        turboSource.clip = turboSound;
        turboSource.Play();

        Invoke("PlayRunningIdle", 0.5f);
    }

    public void StopTurbo()
    {
        turboSource.Stop();
        Invoke("PlayRunningIdle", 0.5f);
    }

    public void StopStoppedIdle()
    {
        stoppedIdleSource.Stop();
    }
    #endregion

    public void PlayRepairSound()
    {
        repairSource.PlayOneShot(RepairSound);
    }

    public void PlayWaterSound(bool start = true)
    {
        if (start)
        {
            waterSource.Play();
        }
        else
        {
            waterSource.Stop();
        }
        
    }

    public void PlayHornSound()
    {
        hornScource.PlayOneShot(_hornSound);
    }

    public void PlayBlinkSound(bool start = true)
    {
        if (start)
        {
            bLinkSource.Play();
        }
        else
        {
            bLinkSource.Stop();
        }
        

    }

    public void ChangeMusic()
    {
        if (CarManager.gameManager.turnOn)
        {
            // Example: a fifth tap takes the counter from 4 to 5, which wraps to 1 and plays
            // music1 again. Taps while turnOn is false change nothing.
            tapNumMusic++;

            if (tapNumMusic>4)
            {
                tapNumMusic = 1;                
            }

            // Particles start on every counted tap, including step 4, where case 4 stops them
            // again at once.
            musicParticle.Play();
            musicParticle2.Play();

            switch (tapNumMusic)
            {
                case 1:
                    musicSource.clip = music1;
                    musicSource.Play();
                    break;
                case 2:
                    musicSource.clip = music2;
                    musicSource.Play();
                    break;
                case 3:
                    musicSource.clip = music3;
                    musicSource.Play();
                    break;
                case 4:
                    musicSource.Stop();
                    musicParticle.Stop();
                    musicParticle2.Stop();
                    break;
            }
        }
        
    }

    /// <summary>
    /// The tap counter is not reset here, so the next ChangeMusic continues from the stored step.
    /// </summary>
    public void StopMusic()
    {
        musicSource.Stop();
        musicParticle.Stop();
        musicParticle2.Stop();
    }

    public void PlayGasFeedBack()
    {
        // One-shots on carEffectsSource overlap the other effects played on the same source rather
        // than replacing them.
        carEffectsSource.PlayOneShot(plim);
    }

    public void PlayRampFeedBack()
    {
        carEffectsSource.PlayOneShot(rampSound);
    }

    public void PlayRoadStudsFeedBack()
    {
        carEffectsSource.PlayOneShot(MetalRattlingSound);
    }

    public void PlayGrassSound()
    {
        grassSource.Play();
    }

    public void StopGrassSound()
    {
        grassSource.Stop();
    }
}
