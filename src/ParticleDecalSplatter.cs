using UnityEngine;

/// <summary>
/// Paint splat decals left by the particle launcher (see ParticleDecalData); the launcher only
/// holds a reference to it.
/// </summary>
public class ParticleDecalSplatter : MonoBehaviour
{
}
