/*
 * Sets the world rotation back to identity every frame after Update runs, so a rotating parent
 * cannot tilt this object.
 */
using UnityEngine;

public class PlatformFacing : MonoBehaviour
{
    void LateUpdate()
    {
        transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
