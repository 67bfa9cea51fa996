// Stand-in for UnityEngine.SceneManagement: scenes kept by name. Scenes are not written: the host registers
// code that builds a scene's objects (SceneManager.Register); a scene with nothing registered loads empty.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int _nextHandle;
        public readonly int handle = ++_nextHandle;
        public string name;
        public bool isLoaded;
        public readonly List<GameObject> objects = new List<GameObject>();
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        /// <summary>
        /// The stub builds the path from the name under a fixed folder instead of the scene asset's
        /// real location.
        /// </summary>
        public string path => data == null ? null : "Assets/Scenes/" + data.name + ".unity";
        public bool isLoaded => data != null && data.isLoaded;
        public int handle => data?.handle ?? 0;
        public int buildIndex => data == null ? -1 : SceneManager.BuildIndexOf(data.name);
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => data != null && data.isLoaded;
        public GameObject[] GetRootGameObjects() =>
            data == null ? new GameObject[0] : data.objects.Where(g => !g.destroyed && g.transform.parent == null).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static partial class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<SceneData> _loaded = new List<SceneData>();
        static readonly List<Action> _pending = new List<Action>();
        static SceneData _active, _loading;
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Host side: the code that builds a scene's objects, as the scene file would hold them.</summary>
        public static void Register(string sceneName, Action build) => _builders[sceneName] = build;
        /// <summary>Host side: the scenes in the build, in order (their build index).</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        internal static int BuildIndexOf(string name) => BuildScenes.IndexOf(name);

        public static int sceneCount => _loaded.Count;
        public static int sceneCountInBuildSettings => BuildScenes.Count;

        internal static IEnumerable<SceneData> AllScenes() => _loaded.Concat(new[] { DontDestroyScene }).ToList();

        internal static SceneData SceneForNewObjects()
        {
            if (_loading != null) return _loading;
            if (_active == null)
            {
                _active = new SceneData { name = "", isLoaded = true };
                _loaded.Add(_active);
            }
            return _active;
        }

        internal static void ResetScenes()
        {
            _loaded.Clear(); _pending.Clear();
            _active = _loading = null;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        public static Scene GetActiveScene() { SceneForNewObjects(); return new Scene(_active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.data == DontDestroyScene) return false;
            var old = _active;
            _active = scene.data;
            if (old != _active) activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(_loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneAt(int index) => new Scene(_loaded[index]);
        public static Scene GetSceneByBuildIndex(int index) => index >= 0 && index < BuildScenes.Count ? GetSceneByName(BuildScenes[index]) : default;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// An index outside BuildScenes throws here, whereas Unity logs an error instead.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => LoadScene(BuildScenes[sceneBuildIndex]);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(BuildScenes[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // A scene loads when it is in the build or in a loaded asset bundle.
            if (!BuildScenes.Contains(sceneName) && !AssetBundle.GetAllLoadedAssetBundles().Any(b => b.GetAllScenePaths().Any(p => System.IO.Path.GetFileNameWithoutExtension(p) == sceneName)))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add(() => { Load(sceneName, mode); op.Complete(); });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid())
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add(() => { Unload(scene.data); op.Complete(); });
            return op;
        }
        /// <summary>
        /// This queues the unload, as the async call does, and only reports whether it was queued;
        /// Unity's obsolete UnloadScene unloads at once.
        /// </summary>
        public static bool UnloadScene(string sceneName) => UnloadSceneAsync(sceneName) != null;

        internal static void ProcessPending()
        {
            var work = _pending.ToList();
            _pending.Clear();
            foreach (var w in work) w();
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in _loaded.ToList()) Unload(s, false);
            var data = new SceneData { name = sceneName, isLoaded = true };
            _loaded.Add(data);
            var previousActive = _active;
            if (mode == LoadSceneMode.Single || _active == null) _active = data;
            // Each load writes this log line here, which Unity does not do.
            Debug.Log("#ENGINE# Scene loaded: " + sceneName);
            var previousLoading = _loading;
            _loading = data;
            try
            {
                if (_builders.TryGetValue(sceneName, out var build))
                    EngineHost.Build(build);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { _loading = previousLoading; }
            sceneLoaded?.Invoke(new Scene(data), mode);
            if (_active != previousActive) activeSceneChanged?.Invoke(new Scene(previousActive), new Scene(_active));
        }

        static void Unload(SceneData data, bool pickNewActive = true)
        {
            if (!_loaded.Contains(data)) return;
            foreach (var go in data.objects.Where(g => g.transform.parent == null).ToList()) EngineHost.DestroyNow(go);
            data.isLoaded = false;
            _loaded.Remove(data);
            Debug.Log("#ENGINE# Scene unloaded: " + data.name);
            sceneUnloaded?.Invoke(new Scene(data));
            if (_active == data && pickNewActive)
            {
                _active = _loaded.FirstOrDefault();
                if (_active != null) activeSceneChanged?.Invoke(new Scene(data), new Scene(_active));
            }
        }
    }
}
