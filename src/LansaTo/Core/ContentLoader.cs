using System.Collections.Generic;
using System.Linq;

namespace LansaTo.Core
{
	/// <summary>
	/// Class that is responsible for loading the Content of the game
	/// Content: Cartoons and Videos
	/// </summary>
	public static class ContentLoader
	{
		/// <summary>
		/// Method that is responsible for loading the Content of the game
		/// Content: Cartoons and Videos
		/// </summary>
		/// <param name="onLoaded">event called when it finishes the loading process and everything is fine</param>
		/// <param name="onError">event called when somethings is missing and some error pops up</param>
		public static void LoadContent(System.Action onLoaded = null, System.Action onError = null)
		{
			// Send runs the body synchronously on the main thread, which is needed because the
			// playlist and App singletons are touched here.
			UniRx.MainThreadDispatcher.Send(() => {
				
				EvvaRo.Content content = null;

				var listCartoon = new List<EvvaRo.Cartoon>();

				if (Singleton<App>.Instance.Content != null)
				{
					content = Singleton<App>.Instance.Content;                    
				}
				else
				{
					// The loaded content is cached in App, so later calls reuse it without reading
					// the saved file again.
					content = DataJsonUtil.LoadGameData();

					Singleton<App>.Instance.Content = content;
				}

				// listCartoon is always empty at this point, so the catalogue always comes from
				// content.
				if (listCartoon.Count == 0)
				{
					// This throws NullReferenceException if content or its Cartoons is null.
					// onError only covers an empty list.
					listCartoon = content.Cartoons.ToList();					
				}

				if (listCartoon.Count == 0)
				{
					onError?.Invoke();

					return;
				}

				var videos = new List<EvvaRo.Video>();

				foreach (var cartoon in listCartoon)
				{
					if (cartoon != null)
					{
						var allVideos = cartoon.AllVideos();

						if (allVideos != null)
						{
							videos.AddRange(allVideos);
						}
					}

				}

				// The playlist is cleared before refilling, so loading twice does not duplicate
				// videos.
				GameManagerSingleton.Instance.Playlist.VideosClear();

				if (videos.Count > 0)
				{
					UnityEngine.Debug.LogFormat("#CONTENT-LOADER# Videos List is greater than zero");

					foreach (var video in videos)
					{
						GameManagerSingleton.Instance.Playlist.Add(video);
					}
				}
				else
				{
					UnityEngine.Debug.LogFormat("#CONTENT-LOADER# Videos List is currently null or empty");
				}

				GameManagerSingleton.Instance.CartoonsList.Cartoons.Clear();

				GameManagerSingleton.Instance.CartoonsList.Cartoons.AddRange(listCartoon);

				onLoaded?.Invoke();

			});
		}
	}
}
