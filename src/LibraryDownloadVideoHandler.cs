/*
 * Loads the thumbnail sprites of each finished video download from asset bundles, hands them to
 * the scene's SeasonVideosManager, and has it refresh its video list.
 */
using System.Collections.Generic;

using EvvaRo;
using UnityEngine;
using UnityEngine.UI;


public class LibraryDownloadVideoHandler : MonoBehaviour {

	#region Private Fields

	private SeasonVideosManager _manager;

	#endregion

	#region Unity Methods

	private void Awake()
	{
		_manager = FindObjectOfType<SeasonVideosManager>();
		DownloaderManager.Instance.OnDownloadVideoComplete += OnDownloadVideo;
	}

	private void OnDownloadVideo(VideoInfo video)
	{
		if (_manager == null)
		{
			_manager = FindObjectOfType<SeasonVideosManager>();
		}

		LoadVideoThumbnail(video);
	}

	private void LoadVideoThumbnail(VideoInfo video)
	{
		List<Video> videos = new List<Video>();
		videos.Add(video.video);

		AssetBundleDynamicContentLoader.Instance.LoadFromDifferentBundles(videos, (Dictionary<string, Sprite> response) =>
			{
				// The manager is looked up again when the callback runs, because the load is
				// asynchronous and the cached reference may still be null.
				if (_manager == null)
				{
					_manager = FindObjectOfType<SeasonVideosManager>();					
				}
		
				_manager?.UpdateThumbnails(response);
				_manager?.UpdateVideos();
			});
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps the download singleton from calling into this destroyed handler.
		DownloaderManager.Instance.OnDownloadVideoComplete -= OnDownloadVideo;
	}

	#endregion
}
