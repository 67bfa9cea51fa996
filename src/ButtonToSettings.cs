/*
 * Opens the configuration scene; meant as a button's click target.
 */
using UnityEngine;

public class ButtonToSettings : MonoBehaviour
{
    public void GoToSettings()
    {
        SceneNavigation.Instance.GoToConfiguration();
    }
}
