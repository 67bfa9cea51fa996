// The host's part for the account scenes ("Register", "RegisterObligatory"), "ProfileManager" and "Settings": builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using UnityEngine.SceneManagement;

namespace LansaTo.Example
{
    public static class Accounts
    {
        public static void RegisterScenes()
        {
        }
    }
}
