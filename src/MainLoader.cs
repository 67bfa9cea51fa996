using UnityEngine;

/// <summary>
/// Leaves the loading screen for the main menu.
/// </summary>
public class MainLoader : MonoBehaviour
{
    public void ChangeScene()
    {
        Singleton<SceneNavigation>.Instance.GoToMain();
    }
}
