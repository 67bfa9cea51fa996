using EvvaRo;

/// <summary>
/// Names of the video thumbnail sprites in a season's asset bundle, whose assets are named
/// "&lt;cartoon&gt;_&lt;season&gt;_&lt;video&gt;".
/// </summary>
public static class NamePatternHelper
{
    /// <summary>
    /// The key a season bundle's sprite gets once loaded, the name after its first '_':
    /// "&lt;season&gt;_&lt;video&gt;".
    /// </summary>
    public static string GetSpriteName(string seasonKey, string videoKey)
    {
        return string.Format("{0}_{1}", seasonKey, videoKey);
    }

    /// <summary>
    /// The full asset name of a video's thumbnail, found through its cartoon and season.
    /// </summary>
    public static string GetSpriteNameByVideo(Video video)
    {
        var cartoonsList = Singleton<GameManagerSingleton>.Instance.CartoonsList;
        var cartoon = cartoonsList.FindCartoonByID(video.CartoonId);
        var season = cartoonsList.FindSeasonByID(video.SeasonId, video.CartoonId);

        return string.Format("{0}_{1}", cartoon.Key, GetSpriteName(season.Key, video.Key));
    }
}
