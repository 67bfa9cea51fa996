/*
 * Moves the particle system to a tapped treat's position and plays its burst there.
 */
using UnityEngine;

public class CookieParticle : MonoBehaviour
{
    ParticleSystem _particle;

    private void Awake()
    {
        _particle = GetComponent<ParticleSystem>();
    }

    public void Explode(Vector3 CookiePosition)
    {
        transform.position = CookiePosition;
        _particle.Play();
    }
}
