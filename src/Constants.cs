using System.Collections.Generic;
using System.Linq;

/// <summary>
/// PlayerPrefs keys of the "tutorial seen" flags, one for each scene that has a tutorial.
/// </summary>
public static class Constants
{
    private const string TutorialPrefsPrefix = "TUTORIAL_";

    private static readonly string[] TutorialScenes =
    {
        "Main", "Videos", "PaidVideos", "MemoryGame", "JigsawGame", "PaintingGame", "WritingGame", "ShapeGame",
        "ShootTheDuckGame", "SaveTheCookieGame"
    };

    public static string PrefsConcatNameTutorial(string sceneName)
    {
        return TutorialPrefsPrefix + sceneName;
    }

    public static IEnumerable<string> ListPrefsTutorial()
    {
        return TutorialScenes.Select(PrefsConcatNameTutorial);
    }
}
