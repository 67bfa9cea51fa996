// The host's part for the tower, duck, shape, pie, cookie, balloon-pop, pump and car games: builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using UnityEngine.SceneManagement;

namespace LansaTo.Example
{
    public static class ActionGames
    {
        public static void RegisterScenes()
        {
        }
    }
}
