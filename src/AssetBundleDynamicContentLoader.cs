/*
 * Loads sprites and textures out of asset bundle files and hands them to callers through
 * callbacks. Each public method turns a bundle key into a file path with
 * PathUtil.GetDocumentFilePath and opens the bundle synchronously. It then starts a coroutine on
 * this component that runs an AssetBundleLoader routine. When that routine reports its dictionary,
 * the caller's callback runs first and the bundle is unloaded afterwards. If the file cannot be
 * opened, the method logs and returns without calling the callback. DynamicContentCache calls
 * these methods and keeps their results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LansaTo.Core;
using EvvaRo;

public class AssetBundleDynamicContentLoader : Singleton<AssetBundleDynamicContentLoader> {
	/// <summary>
	/// Regular expression passed to the loader with the menu bundle; it captures the shortest text
	/// before the first underscore, so 'name_menu' yields 'name'.
	/// </summary>
	const string PatternCartoonMenu = "(.*?)_";
	/// <summary>
	/// Captures everything after the first underscore, so 'x_season_1' yields 'season_1'; both the
	/// seasons load and the season-thumbnails load pass this pattern.
	/// </summary>
	const string PatternSeasons = @"_(.*)";
	/// <summary>
	/// Same expression as PatternSeasons; only the jigsaw illustration load passes it.
	/// </summary>
	const string PatternThumbnails = @"_(.*)";
	/// <summary>
	/// Prefix of the jigsaw bundle file name; LoadJigsawIllustrations appends the lower-cased
	/// content name, so 'Animals' becomes 'jigsawgame-illustrations-animals'.
	/// </summary>
	const string JigsawIllustrationNamePattern = @"jigsawgame-illustrations-";
	protected override void ConfigureClass () { }
	/// <summary>
	/// Opens the bundle whose key comes from the app-wide content settings and returns every sprite
	/// in it; onSuccess is called directly, so it must not be null.
	/// </summary>
	public void LoadAllCartoonThumbnailMenu (Action<Dictionary<string, Sprite>> onSuccess) {
		Debug.Log ("#LOADER# Started loading Cartoon Thumbnails");
		var cartoonThumbnailsBundleName = App.Instance.Content.AssetBundle.Key;
		var cartoonThumbnailsBundlePath = PathUtil.Instance.GetDocumentFilePath (cartoonThumbnailsBundleName, true);
		Debug.LogFormat ("#LOADER# 'cartoons-menu' path is: {0}", cartoonThumbnailsBundlePath);
		// LoadFromFile is synchronous and returns null for a missing or unreadable file, which is
		// the failure checked for here.
		var loadedAssetBundle = AssetBundle.LoadFromFile (cartoonThumbnailsBundlePath);
		if (loadedAssetBundle == null) {
			Debug.Log ("#LOADER# Failed to load 'cartoons-menu'!");
			return;
		}

		Debug.Log ("#LOADER# Loading Asset Bundle 'cartoons-menu'");
		// The coroutine belongs to this component, so deactivating its GameObject or destroying it
		// stops the load, and the callback then never runs.
		StartCoroutine (AssetBundleLoader.LoadAllAssetsAsync<Sprite> (
			loadedAssetBundle,
			PatternCartoonMenu,
			(response) => {
				Debug.Log ("#LOADER# Ended loading Asset Bundle 'cartoons-menu'");
				onSuccess (response);
				// Unload(false) releases the bundle but keeps the sprites already loaded from it
				// alive, so the dictionary handed to onSuccess stays usable after this line.
				loadedAssetBundle.Unload (false);
			}
		));
	}

	/// <summary>
	/// Same flow as the menu load, but the bundle key comes from the given cartoon.
	/// </summary>
	public void LoadAllSeasonsFromCartoon (Cartoon cartoon, Action<Dictionary<string, Sprite>> onSuccess) {
		Debug.Log ("#LOADER# Started loading Cartoon's Seasons");
		var cartoonThumbnailsBundleName = cartoon.AssetBundle.Key;
		var cartoonThumbnailsBundlePath = PathUtil.Instance.GetDocumentFilePath (cartoonThumbnailsBundleName, true);
		Debug.LogFormat ("#LOADER# 'cartoon-seasons' path is: {0}", cartoonThumbnailsBundlePath);
		var loadedAssetBundle = AssetBundle.LoadFromFile (cartoonThumbnailsBundlePath);
		if (loadedAssetBundle == null) {
			Debug.Log ("#LOADER# Failed to load 'cartoon-seasons'!");
			return;
		}

		Debug.Log ("#LOADER# Loading Asset Bundle 'cartoon-seasons'");
		StartCoroutine (AssetBundleLoader.LoadAllAssetsAsync<Sprite> (
			loadedAssetBundle,
			PatternSeasons,
			(response) => {
				Debug.Log ("#LOADER# Ended loading Asset Bundle 'cartoon-seasons'");
				onSuccess (response);
				loadedAssetBundle.Unload (false);
			}
		));
	}

	/// <summary>
	/// Opens the bundle of one season and returns all its sprites, matched with the same pattern as
	/// the seasons load.
	/// </summary>
	public void LoadAllThumbnailsFromSeason (Season season, Action<Dictionary<string, Sprite>> onSuccess) {
		Debug.Log ("#LOADER# Started loading Cartoon's Season's Thumbnails");
		var seasonFileName = season.AssetBundle.Key;
		var cartoonThumbnailsBundlePath = PathUtil.Instance.GetDocumentFilePath (seasonFileName, true);
		Debug.LogFormat ("#LOADER# '{0}' path is: {1}", seasonFileName, cartoonThumbnailsBundlePath);
		var loadedAssetBundle = AssetBundle.LoadFromFile (cartoonThumbnailsBundlePath);
		if (loadedAssetBundle == null) {
			Debug.LogFormat ("#LOADER# Failed to load '{0}'!", seasonFileName);
			return;
		}

		Debug.LogFormat ("#LOADER# Loading Asset Bundle '{0}'", seasonFileName);
		StartCoroutine (AssetBundleLoader.LoadAllAssetsAsync<Sprite> (
			loadedAssetBundle,
			PatternSeasons,
			(response) => {
				Debug.LogFormat ("#LOADER# Ended loading Asset Bundle '{0}'", seasonFileName);
				onSuccess (response);
				loadedAssetBundle.Unload (false);
			}
		));
	}
	
	/// <summary>
	/// Collects the thumbnail sprites for a list of videos that may sit in several season bundles,
	/// and calls onSuccess once with one merged dictionary.
	/// </summary>
	public void LoadFromDifferentBundles (List<Video> videos, Action<Dictionary<string, Sprite>> onSuccess) {
		Debug.Log ("#LOADER# Started loading Cartoon's Season's Thumbnails from different Bundles");
		
		// Maps each season bundle key to the video keys wanted from it; for example, videos A and
		// B from bundle s1 and C from s2 give {s1:[A,B], s2:[C]}.
		Dictionary<string, List<string>> bundleNames = new Dictionary<string, List<string>> ();
		foreach (var video in videos) {
			var season = GameManagerSingleton.Instance.CartoonsList.FindSeasonByID (video.SeasonId, video.CartoonId);
			var seasonBundleKey = season.AssetBundle.Key;
			if (!bundleNames.ContainsKey (seasonBundleKey)) {
				bundleNames.Add (seasonBundleKey, new List<string> ());
			}
			
			bundleNames[seasonBundleKey].Add (video.Key);
		}

		//	Dictionary initialization
		var allResponses = new Dictionary<string, Sprite> ();

		// Number of sprites expected, the sum of all list lengths (3 in the example above); the
		// merged dictionary is compared with it to tell when every bundle has answered.
		int totalRequests = 0;
		foreach (var bundleKey in bundleNames.Keys) {
			totalRequests += bundleNames[bundleKey].Count;
		}
		//	Loop through all the different Bundles and Load the Sprites
		foreach (var bundleKey in bundleNames.Keys) {
			var cartoonThumbnailsBundlePath = PathUtil.Instance.GetDocumentFilePath (bundleKey, true);
			var loadedAssetBundle = AssetBundle.LoadFromFile (cartoonThumbnailsBundlePath);
			// A bundle that cannot be opened is skipped, and the others still load.
			if (loadedAssetBundle == null) {
				Debug.LogFormat ("#LOADER# Failed to load '{0}'!", bundleKey);
				continue;
			}
			
			// Each bundle gets its own coroutine, and these can finish in any order; every closure
			// captures its own iteration's bundleKey and loadedAssetBundle, so each one unloads
			// its own bundle.
			StartCoroutine (AssetBundleLoader.LoadSpecificAssetsAsync<Sprite> (
				loadedAssetBundle,
				bundleNames[bundleKey],
				(response) => {
					Debug.LogFormat ("#LOADER# Ended loading Asset Bundle '{0}'", bundleKey);
					
					//	Add every sprite found to the Dictionary
					foreach (var key in response.Keys) {
						// Keys must be unique across all bundles, since Dictionary.Add throws on a
						// repeated key.
						allResponses.Add (key, response[key]);
					}

					//	Once the total of Sprites collected is equal to the total amount of videos, Invoke the onSucess Action and return the Dictionary
					if (allResponses.Count == totalRequests) {
						Debug.LogFormat ("#LOADER# Ended loading all Requested Assets! Total of {0} were loaded!", allResponses.Count);
						onSuccess?.Invoke (allResponses);
					}

					loadedAssetBundle.Unload (false);
				}
			));
		}
	}

	/// <summary>
	/// Builds the bundle name from the content name, loads every texture in it and returns them as
	/// a list.
	/// </summary>
	public void LoadJigsawIllustrations (string content, Action<List<Texture2D>> onSuccess) {
		Debug.Log ("#LOADER# Started loading Jigsaw's Illustrations");
		
		var fileName = JigsawIllustrationNamePattern + content.ToLower ();
		var jigsawIllustrationsBundlePath = PathUtil.Instance.GetDocumentFilePath (fileName, true);
		
		Debug.LogFormat ("#LOADER# '{0}' path is: {1}", fileName, jigsawIllustrationsBundlePath);
		
		var loadedAssetBundle = AssetBundle.LoadFromFile (jigsawIllustrationsBundlePath);
		if (loadedAssetBundle == null) {
			Debug.LogFormat ("#LOADER# Failed to load '{0}'!", fileName);
			return;
		}
		
		Debug.LogFormat ("#LOADER# Loading Asset Bundle '{0}'", fileName);
		StartCoroutine (AssetBundleLoader.LoadAllAssetsAsync<Texture2D> (
			loadedAssetBundle,
			PatternThumbnails,
			(response) => {
				Debug.LogFormat ("#LOADER# Ended loading Asset Bundle '{0}'", fileName);

				List<Texture2D> textures = new List<Texture2D> ();
				
				// The list order follows the dictionary's enumeration, not any numbering in the
				// asset names.
				foreach (var texture in response.Values) {
					textures.Add (texture);
				}
				
				onSuccess (textures);
				loadedAssetBundle.Unload (false);
			}
		));
	}
}
