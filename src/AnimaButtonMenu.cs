/*
 * Toggles a settings-menu button between open and closed animator states and plays a sound on each
 * change. AnimaMenu is the click entry point, and Update closes the menu by itself once a
 * countdown, refilled from controlTimeButton, runs out while it is open.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimaButtonMenu : MonoBehaviour
{
    /// <summary>
    /// Index 0 is played on opening and index 1 on closing, so the array needs at least two clips.
    /// </summary>
    [SerializeField] private AudioClip[] audioAnimConf;
    [SerializeField] private AudioSource audioAnim;
    
    Animator animButton;
    [SerializeField] private float controlTimeButton;
    [SerializeField]private float animTime;


    void Awake()
    {
        animButton = GetComponent<Animator>();
        animTime = controlTimeButton;
        audioAnim = GetComponent<AudioSource>();
    }

    void Update()
    {
        // The countdown only runs while OpenMenuConf is true; with controlTimeButton 3 the menu
        // closes about three seconds after the last click.
        if(animButton.GetBool("OpenMenuConf"))
            animTime -= Time.deltaTime;
        if(animButton.GetBool("OpenMenuConf") && animTime <= 0)
            OffAnimaButton();
    }

    public void AnimaMenu()
    {
        // Every click refills the countdown, whether it opens or closes the menu.
        animTime = controlTimeButton;
        if (animButton != null)
        {
            if (!animButton.GetBool("OpenMenuConf"))
                OnAnimaButton();
            else
            {
                OffAnimaButton();
            }
        }
    }

    public void StateIdle()
    {
    }

    private void PlaySound(AudioClip clip)
    {
        if (audioAnim != null)
        {
            if (audioAnim.isPlaying == false)
            {
                audioAnim.PlayOneShot(clip);
            }
            else
            {
                // Stopping first cuts off a clip still playing, so only the new one is heard.
                audioAnim.Stop();
                audioAnim.PlayOneShot(clip);
            }
        }
    }

    void OnAnimaButton()
    {
        // Both bools are set to opposite values so the animator never sees open and close at once.
        animButton.SetBool("OpenMenuConf", true);
        animButton.SetBool("CloseMenuConf", false);
        
        PlaySound(audioAnimConf[0]);
    }
    
    void OffAnimaButton()
    {
        animButton.SetBool("OpenMenuConf", false);
        animButton.SetBool("CloseMenuConf", true);
        
        PlaySound(audioAnimConf[1]);
    }
}
