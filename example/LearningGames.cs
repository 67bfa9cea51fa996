// The host's part for the memory, jigsaw, music, painting, writing and word-tile games: builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using UnityEngine.SceneManagement;

namespace LansaTo.Example
{
    public static class LearningGames
    {
        public static void RegisterScenes()
        {
        }
    }
}
