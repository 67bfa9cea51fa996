// The host's part for the video library ("Videos", "VideosLibrary", "VideoPlayer"): builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle.
using UnityEngine.SceneManagement;

namespace LansaTo.Example
{
    public static class Videos
    {
        public static void RegisterScenes()
        {
        }
    }
}
