/*
 * Shows the library button only while at least one downloaded video exists, checks again after
 * each finished download, and opens the video library scene when clicked.
 */
using UnityEngine;

/// <summary>
/// Only directs to the Library
/// </summary>
public class ButtonVideoLibrary : SingleButtonBase
{
    private void Start()
    {
        // The handler stays subscribed while the object is inactive, so a later download can show
        // the button again.
        DownloaderManager.Instance.OnDownloadVideoComplete += OnDownloadVideo;
        Setup();
    }

    private void OnDownloadVideo(VideoInfo video)
    {
        Setup();
    }

    private void Setup()
    {
        int existingVideos = GameManagerSingleton.Instance.Playlist.CountExistsVideos();

        gameObject.SetActive(existingVideos > 0);
    }

    public override void ButtonOnClick() => SceneNavigation.Instance.GoToVideoLibrary();

    /// <summary>
    /// Unsubscribes so the singleton stops calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        DownloaderManager.Instance.OnDownloadVideoComplete -= OnDownloadVideo;
    }
}
