/*
 * Emits one particle from particleLauncher at start. After that, pSystem keeps emitting while the
 * mouse button is held and emitterControl.isAble is true, and stops on release or whenever drawing
 * isn't allowed.
 */
using UnityEngine;

public class ParticleLauncher : MonoBehaviour
{
    [SerializeField] private ParticleSystem particleLauncher;
    [SerializeField] private ParticleSystem splatterLaucher;
    [SerializeField] private LansaTo.PaintingGame.PaintSplatter splatDecal;

    public ParticleSystem pSystem;

    [SerializeField] private LansaTo.PaintingGame.DrawEmitterControl emitterControl;

    void Start()
    {
        particleLauncher.Emit(1);
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0) || emitterControl.isAble == false)
        {
            pSystem.Stop();
            // Stopping comes first, so a release frame never reaches the play check below.
            return;
        }

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
        {

            if (emitterControl.isAble == true)
            {
                if (!pSystem.isEmitting)
                {
                    pSystem.Play();
                }
            }
        }
    }
}
