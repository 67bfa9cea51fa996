/*
 * Loads bundles from the source set with SetSourceAssetBundleURL (the app's assets, or the
 * documents folder when isLocal) and scenes from them. A bundle already loaded is reused and
 * counted; UnloadAssetBundle lowers the count and unloads it at zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    /// <summary>
    /// Can be yielded from a coroutine. MoveNext stays true until IsDone, and Current is null, so
    /// the coroutine waits one frame per step.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;

        public bool MoveNext() => !IsDone();

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        private readonly AsyncOperation _request;

        /// <summary>
        /// The request may be null; such an operation counts as done at once.
        /// </summary>
        public AssetBundleLoadLevelOperation(AsyncOperation request)
        {
            _request = request;
        }

        public override bool IsDone() => _request == null || _request.isDone;
    }

    public static class AssetBundleManager
    {
        /// <summary>
        /// Keyed by bundle name. Holds each loaded bundle with its reference count.
        /// </summary>
        private static readonly Dictionary<string, LoadedAssetBundle> LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static string _baseDownloadingURL = "";
        private static bool _isLocal;

        public static string[] ActiveVariants { get; set; } = new string[0];

        public static GroupedAssetBundleManifest AssetBundleManifestGrouped { get; set; }

        /// <summary>
        /// The grouped manifest comes from DownloaderManager, so there is nothing to wait for.
        /// </summary>
        public static AssetBundleLoadOperation Initialize() => null;

        /// <summary>
        /// For a local source the bundle name is joined with Path.Combine. Otherwise it is appended
        /// as is, so a remote base must end with its own separator, as in "base/" + "videos".
        /// </summary>
        public static void SetSourceAssetBundleURL(string url, bool isLocal)
        {
            _baseDownloadingURL = url;
            _isLocal = isLocal;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
        {
            // A bundle is loaded again when its name is missing or its stored bundle is null.
            if (!LoadedAssetBundles.TryGetValue(assetBundleName, out var loaded) || loaded.m_AssetBundle == null)
            {
                var path = _isLocal ? Path.Combine(_baseDownloadingURL, assetBundleName) : _baseDownloadingURL + assetBundleName;
                var bundle = AssetBundle.LoadFromFile(path);

                if (bundle == null)
                {
                    Debug.LogErrorFormat("#Plugins# [AssetBundleManager] Failed to load AssetBundle {0} from {1}", assetBundleName, path);
                    // Callers get null instead of an operation, so they must check the result
                    // before yielding it.
                    return null;
                }

                LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
            }
            else
            {
                // A reuse adds one reference, which UnloadAssetBundle must later release.
                loaded.m_ReferencedCount++;
            }

            // The scene is loaded by name through Unity's SceneManager, which finds it because its
            // bundle is loaded.
            return new AssetBundleLoadLevelOperation(SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single));
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            // Unknown names are ignored. The count drops before the test, so with a count of 2 one
            // call leaves 1 and keeps the bundle, and the next call unloads it.
            if (!LoadedAssetBundles.TryGetValue(assetBundleName, out var loaded) || --loaded.m_ReferencedCount > 0)
            {
                return;
            }

            loaded.OnUnload();
            LoadedAssetBundles.Remove(assetBundleName);
        }
    }
}
