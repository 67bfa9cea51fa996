/*
 * Lets derived components switch background music and sound effects on the shared game manager,
 * writing the flag and calling UpdateAudio only when the new value differs from the current one.
 */
using UnityEngine;
using LansaTo.BalloonGame;
public class AudioController : MonoBehaviour
{
    protected void SetBGM(bool newValue)
    {
        if (newValue != GameManagerSingleton.Instance.IsEnabledBGM)
        {
        	  GameManagerSingleton.Instance.IsEnabledBGM = newValue;
            GameManagerSingleton.Instance.UpdateAudio();
        }
    }
    protected void SetSFX(bool newValue)
    {
        if (newValue != GameManagerSingleton.Instance.IsEnabledSFX)
        {
        	  GameManagerSingleton.Instance.IsEnabledSFX = newValue;
            GameManagerSingleton.Instance.UpdateAudio();
        }
    }

}
