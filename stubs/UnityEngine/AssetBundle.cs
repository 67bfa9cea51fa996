// Stand-in for the Unity engine's AssetBundle: a bundle file is plain text, one asset name a line (a scene as
// "Assets/Scenes/<Name>.unity"); loading an asset gives a blank placeholder of that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();
        string[] _names = new string[0];
        string _path;

        public static AssetBundle LoadFromFile(string path)
        {
            // "jar:file://<package>!/assets/<name>": the app package is the folder Application.dataPath.
            if (path.StartsWith("jar:file://")) path = path.Substring(11).Replace("!/", "/");
            var full = Path.GetFullPath(path);
            if (_loaded.TryGetValue(full, out var existing) && existing != null)
            {
                Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return _loaded[full] = Parse(File.ReadAllText(full), Path.GetFileName(full), full);
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));
        /// <summary>
        /// A bundle loaded from memory is never recorded in the table, so GetAllLoadedAssetBundles
        /// and UnloadAllAssetBundles leave it out in this stub, unlike Unity, which tracks every
        /// loaded bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) => Parse(System.Text.Encoding.UTF8.GetString(binary), "memory", null);
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => _loaded.Values.Where(b => b != null).ToList();
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in GetAllLoadedAssetBundles()) b.Unload(unloadAllObjects); }

        static AssetBundle Parse(string text, string name, string path) => new AssetBundle
        {
            name = name, _path = path,
            _names = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray(),
        };

        public bool isStreamedSceneAssetBundle => _names.Length > 0 && _names.All(n => n.EndsWith(".unity"));
        public string[] GetAllAssetNames() => _names.Where(n => !n.EndsWith(".unity")).ToArray();
        public string[] GetAllScenePaths() => _names.Where(n => n.EndsWith(".unity")).ToArray();
        public bool Contains(string assetName) => _names.Contains(assetName);

        public T LoadAsset<T>(string assetName) where T : Object => (T)LoadAsset(assetName, typeof(T));
        public Object LoadAsset(string assetName) => LoadAsset(assetName, typeof(Object));
        public Object LoadAsset(string assetName, Type type) =>
            _names.FirstOrDefault(n => n == assetName || Path.GetFileNameWithoutExtension(n) == assetName) is string n ? Placeholder.Create(type, Path.GetFileNameWithoutExtension(n)) : null;
        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object => new AssetBundleRequest(new Object[] { LoadAsset<T>(assetName) }.Where(o => o != null).ToArray());
        public AssetBundleRequest LoadAssetAsync(string assetName, Type type) => new AssetBundleRequest(new[] { LoadAsset(assetName, type) }.Where(o => o != null).ToArray());
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public Object[] LoadAllAssets(Type type) => GetAllAssetNames().Select(n => Placeholder.Create(type, Path.GetFileNameWithoutExtension(n))).ToArray();
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object => new AssetBundleRequest(LoadAllAssets(typeof(T)));
        public AssetBundleRequest LoadAllAssetsAsync(Type type) => new AssetBundleRequest(LoadAllAssets(type));
        public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest(LoadAllAssets());

        /// <summary>
        /// The argument is ignored in this stub and objects loaded from the bundle stay alive,
        /// unlike Unity, which destroys them when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_path != null) _loaded.Remove(_path);
            destroyed = true;
        }

        internal static void ResetLoaded() { foreach (var b in _loaded.Values.ToList()) b.Unload(true); _loaded.Clear(); }
    }

    public partial class AssetBundleRequest : ResourceRequest
    {
        public Object[] allAssets { get; }
        internal AssetBundleRequest(Object[] assets) : base(assets.FirstOrDefault()) { allAssets = assets; }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; }
        /// <summary>
        /// The request is finished as soon as it is built, unlike Unity, where the load runs in the
        /// background over later frames.
        /// </summary>
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
    }
}
