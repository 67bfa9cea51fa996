/*
 * Holds one paint splat's position, size, rotation and color.
 */
using UnityEngine;

public class ParticleDecalData
{
    public Vector3 position;
    public float size;
    public Vector3 rotation;
    public Color color;
}
