/*
 * Logs the device name and model once at start.
 */
using UnityEngine;

public class test : MonoBehaviour
{

    void Start()
    {
        Debug.Log("#DEVICEMODEL# " + SystemInfo.deviceName + " " + SystemInfo.deviceModel);
    }

    void Update()
    {
        
    }
}
