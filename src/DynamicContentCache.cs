/*
 * Puts a one-entry memory cache in front of AssetBundleDynamicContentLoader for season sprites,
 * season thumbnails and a video-library sprite set; the cartoon menu passes straight through. Each
 * load method either answers at once from its dictionary or asks the loader, stores the returned
 * dictionary and then calls back, so callers receive the cached object itself. Season caches are
 * reused only when non-empty and filled from the same bundle key, which is kept beside them.
 * Callbacks may be null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvvaRo;
public class DynamicContentCache : Singleton<DynamicContentCache> {
	private Dictionary<string, Sprite> cachedSeasonsFromCartoon;
	private Dictionary<string, Sprite> cachedCartoonSeasonThumbnails;
	private Dictionary<string, Sprite> cachedVideoLibrary;
	/// <summary>
	/// Bundle keys the two season caches were filled from; a request for another key reloads the
	/// cache and replaces it.
	/// </summary>
	private string cachedSeasonsBundle, cachedThumbnailsBundle;
	protected override void ConfigureClass () { }
	
	public void LoadAllCartoonThumbnailMenu (Action<Dictionary<string, Sprite>> onSuccess) {
		AssetBundleDynamicContentLoader.Instance.LoadAllCartoonThumbnailMenu ((response) => {
			onSuccess?.Invoke (response);
		});
	}

	public void LoadAllSeasonsFromCartoon (Cartoon cartoon, Action<Dictionary<string, Sprite>> onSuccess) {
		// A miss when nothing is cached, when the cache was emptied, or when another cartoon's
		// bundle is requested.
		if (cachedSeasonsFromCartoon == null || cachedSeasonsFromCartoon.Count == 0 || cachedSeasonsBundle != cartoon.AssetBundle.Key) {
			AssetBundleDynamicContentLoader.Instance.LoadAllSeasonsFromCartoon (cartoon, (response) => {
				cachedSeasonsFromCartoon = null;
				cachedSeasonsFromCartoon = response;
				cachedSeasonsBundle = cartoon.AssetBundle.Key;
				// If the loader cannot open the bundle, this callback never runs and the previous
				// cache stays.
				onSuccess?.Invoke (cachedSeasonsFromCartoon);
			});
		}
		else {
			Debug.Log ("#CACHE# Successfully loaded cached Seasons from Cartoon content");
			onSuccess?.Invoke (cachedSeasonsFromCartoon);
		}
	}

	public void LoadAllThumbnailsFromSeason (Season season, Action<Dictionary<string, Sprite>> onSuccess) {
		if (cachedCartoonSeasonThumbnails == null || cachedCartoonSeasonThumbnails.Count == 0 || cachedThumbnailsBundle != season.AssetBundle.Key) {
			AssetBundleDynamicContentLoader.Instance.LoadAllThumbnailsFromSeason (season, (response) => {
				cachedCartoonSeasonThumbnails = null;
				cachedCartoonSeasonThumbnails = response;
				cachedThumbnailsBundle = season.AssetBundle.Key;
				onSuccess?.Invoke (cachedCartoonSeasonThumbnails);
			});
		}
		else {
			Debug.Log ("#CACHE# Successfully loaded cached Thumbnails From Season");
			onSuccess?.Invoke (cachedCartoonSeasonThumbnails);
		}
	}

	public void LoadVideoLibrary (List<Video> videosToLoad, Action<Dictionary<string, Sprite>> onSuccess) {
		// Reused whenever the cached count equals the number of requested videos; the keys
		// themselves are not compared, so any five videos hit a five-entry cache.
		if (cachedVideoLibrary == null || cachedVideoLibrary.Count != videosToLoad.Count) {
			AssetBundleDynamicContentLoader.Instance.LoadFromDifferentBundles (videosToLoad, (response) => {
				cachedVideoLibrary = null;
				cachedVideoLibrary = response;
				onSuccess?.Invoke (cachedVideoLibrary);
			});
		}
		else {
			Debug.Log ("#CACHE# Successfully loaded cached Video Library Thumbnails");
			onSuccess?.Invoke (cachedVideoLibrary);
		}
	}

	public void AddToVideoLibraryCache (string key, Sprite spriteToAdd) {
		if (cachedVideoLibrary == null) {
			Debug.Log ("#CACHE# Library was not started yet, creating Dictionary");
			cachedVideoLibrary = new Dictionary<string, Sprite> ();
		}
			
		// Replaces an existing sprite or adds a new one; each addition raises the count that
		// LoadVideoLibrary checks.
		if (cachedVideoLibrary.ContainsKey (key)) {
			cachedVideoLibrary[key] = spriteToAdd;
		}
		else {
			cachedVideoLibrary.Add (key, spriteToAdd);
		}

		Debug.LogFormat ("#CACHE# Added {0} to Video Library Cache", key);
	}

	public void ClearCachedCartoonThumbnailMenu () {
		Debug.Log ("#CACHE# Successfully cleared Cartoon Thumbnail Menu Cache");
	}

	public void ClearCachedSeasonsFromCartoon () {
		Debug.Log ("#CACHE# Successfully cleared Seasons from Cartoon Cache");
		ClearSingleCache (cachedSeasonsFromCartoon);
	}
	
	public void ClearCachedCartoonSeasonThumbnails () {
		Debug.Log ("#CACHE# Successfully cleared Cartoon Season Thumbnail Cache");
		ClearSingleCache (cachedCartoonSeasonThumbnails);
	}

	public void ClearCachedVideoLibrary () {
		Debug.Log ("#CACHE# Successfully cleared Video Library Cache");
		ClearSingleCache (cachedVideoLibrary);
	}

	public void ClearCacheSingleVideoLibrary (string key) {
		Debug.Log ("#CACHE# Successfully cleared Video Library Cache");
		if (cachedVideoLibrary != null && cachedVideoLibrary.ContainsKey (key)) {
			cachedVideoLibrary.Remove (key);
		}

		// Forces a full garbage collection after the sprite reference is dropped.
		GC.Collect ();
	}

	public void ClearAllCaches () {
		// The video library cache is not part of this sweep.
		ClearCachedCartoonThumbnailMenu ();
		ClearCachedSeasonsFromCartoon ();
		ClearCachedCartoonSeasonThumbnails ();
	}

	/// <summary>
	/// Empties the given dictionary in place; the caller's field still refers to it, and the
	/// zero-count checks in the load methods treat it as a miss.
	/// </summary>
	private void ClearSingleCache (Dictionary<string, Sprite> cacheToClear) {
		if (cacheToClear != null) {
			cacheToClear.Clear ();
		}

		cacheToClear = null;
		GC.Collect ();
	}
}
