using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

using UnityEngine;

namespace LansaTo.Core
{
	/// <summary>
	/// Class that handles loading assets from a <see cref="AssetBundle"/>
	/// </summary>
	public static class AssetBundleLoader
	{
		/// <summary>
		/// Will load all assets from the AssetBundle that matches a given regex.
		/// </summary>
		/// <typeparam name="T">Type Generic</typeparam>
		/// <param name="bundle">bundle to get assets</param>
		/// <param name="regex">regex to filter names</param>
		/// <param name="onSuccess">callback with the response</param>
		public static IEnumerator LoadAllAssetsAsync<T>(AssetBundle bundle,string regex, System.Action<Dictionary<string, T>> onSuccess) where T : UnityEngine.Object
		{
			AssetBundleRequest request = bundle.LoadAllAssetsAsync<T>();

			yield return request;

			Dictionary<string, T> assetsByName = new Dictionary<string, T>();

			if (onSuccess != null && request.isDone)
			{
				foreach (var asset in request.allAssets)
				{

					T typedAsset = (T)asset;

					string currentName = typedAsset.name;

					// The first capture group becomes the key. If the regex has no match, the key
					// is an empty string.
					currentName = Regex.Match(currentName, regex).Groups[1].Value;

					var index = currentName.IndexOf('_');
					// Only one leading underscore is stripped, so "_Intro" becomes "Intro".
					if (index != -1 && index == 0)
					{
						currentName = currentName.Substring(1);
					}
					// A later asset with the same key replaces the earlier one, so the loop
					// always reaches onSuccess.
					assetsByName[currentName] = typedAsset;

					Debug.LogFormat("#LOADER# Asset added to response: {0}", typedAsset);
				}

				onSuccess(assetsByName);
			}
		}

		/// <summary>
		/// Will load all assets from the AssetBundle that matches a given asset name.
		/// </summary>
		/// <typeparam name="T">Type Generic</typeparam>
		/// <param name="bundle">bundle to get assets</param>
		/// <param name="assets">names to match against the last part of each asset name</param>
		/// <param name="onSuccess">callback with the response</param>
		public static IEnumerator LoadSpecificAssetsAsync<T>(AssetBundle bundle, IReadOnlyCollection<string> assets, System.Action<Dictionary<string, T>> onSuccess) where T : UnityEngine.Object
		{
			AssetBundleRequest request = bundle.LoadAllAssetsAsync<T>();

			yield return request;

			Dictionary<string, T> assetsByName = new Dictionary<string, T>();

			if (onSuccess != null && request.isDone)
			{
				foreach (Object asset in request.allAssets)
				{
					T typedAsset = (T)asset;

					string currentName = typedAsset.name;

					// Only the text after the last underscore is compared, so "Cartoon_Menu"
					// matches "Menu".
					string[] splitName = currentName.Split('_');

					foreach (var assetName in assets)
					{
						if (splitName.Last() == assetName)
						{
							// The full asset name is the key here, unlike LoadAllAssetsAsync,
							// which uses the shortened name.
							assetsByName.Add(currentName, typedAsset);

							Debug.LogFormat("#LOADER# Asset added to response: {0}", currentName);
						}
					}
				}

				onSuccess(assetsByName);
			}
		}
	}

}
