/*
 * Copies the scene's "no-scripts" parameter into the static IsNoScripts flag on Awake; if the key
 * is absent, the flag keeps its previous value, which is false by default.
 */
using UnityEngine;

namespace LansaTo.BalloonGame
{
    public class MainSceneOverrideController : MonoBehaviour
    {
        public static bool IsNoScripts;

        private void Awake()
        {
            if (Singleton<SceneNavigation>.Instance.SceneParameters.ContainsKey("no-scripts"))
                IsNoScripts = Singleton<SceneNavigation>.Instance.SceneParameters["no-scripts"];
        }

        private void Start()
        {

        }
    }
}
