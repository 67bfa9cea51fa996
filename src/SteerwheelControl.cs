/*
 * Each frame, rotates this object about its local X axis by Input.acceleration.x degrees.
 */
using TouchScript.Gestures;
using UnityEngine;

public class SteerwheelControl : MonoBehaviour
{
    public TapGesture tap;

    private void Awake()
    {
    }

    void Update()
    {
        float tilt = Input.acceleration.x;

        transform.Rotate(tilt, 0, 0);
    }
}
