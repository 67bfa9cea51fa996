/*
 * Passes the configuration button's click on to the menu animation, and logs an error instead when
 * no animator is assigned in the Inspector.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class ButtonConfiguration : SingleButtonBase
{
    [SerializeField] AnimaButtonMenu animMenuConfig;
    public override void ButtonOnClick()
    {
        if (animMenuConfig != null)
        {
            animMenuConfig.AnimaMenu();
            Debug.Log("animMenuConfig funcionou!");
        }
        else
        {
            Debug.LogError("animMenuConfig is Null!");
        }
    }
}
