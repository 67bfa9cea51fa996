// Stand-in for the Unity engine's Application, PlayerPrefs, SystemInfo, Screen, Debug, Resources and the script
// attributes. The data folders sit under LANSATO_DATA_DIR (default: a folder under the system temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Portuguese = 28, English = 10, Spanish = 34, Unknown = 42 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Application
    {
        public static string DataRoot
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("LANSATO_DATA_DIR");
                if (string.IsNullOrEmpty(root)) root = Path.Combine(Path.GetTempPath(), "lansato");
                return root;
            }
        }
        static string Folder(string name) { var p = Path.Combine(DataRoot, name); Directory.CreateDirectory(p); return p; }
        public static string persistentDataPath => Folder("persistent");
        public static string streamingAssetsPath => Folder("streaming");
        public static string dataPath => Folder("data");
        public static string temporaryCachePath => Folder("cache");

        /// <summary>Host side: what the device reports.</summary>
        public static string version { get; set; } = "1.0.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Portuguese;
        public static string identifier => "com.lansato.app";
        public static string productName => "LansaTo";
        public static string companyName => "LansaTo";
        public static string unityVersion => "stand-in";
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        /// <summary>
        /// Always true in this stub; in Unity it reports whether the player currently has focus.
        /// </summary>
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Host side: the last address OpenURL was asked to open.</summary>
        public static string LastOpenedURL { get; private set; }
        public static event Action<string, string, LogType> logMessageReceived;

        public static void Quit() => Quit(0);
        /// <summary>
        /// In this stub Quit only logs and sets EngineHost.QuitRequested, and it ignores exitCode;
        /// Unity's Quit shuts the player down with that code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            Debug.Log("#ENGINE# Application.Quit");
            EngineHost.QuitRequested = true;
        }
        /// <summary>
        /// In this stub OpenURL only records and logs the address; Unity hands it to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("#ENGINE# OpenURL " + url); }

        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    /// <summary>Kept in a JSON file under the data folder, written at every change.</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string FilePath { get { Directory.CreateDirectory(Application.DataRoot); return Path.Combine(Application.DataRoot, "playerprefs.json"); } }
        static readonly object _lock = new object();

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                    EngineHost.ResetHooks -= Reload;
                    EngineHost.ResetHooks += Reload;
                }
                return _values;
            }
        }
        static void Reload() => _values = null;
        static void Set(string key, object value) { lock (_lock) { Values[key] = value; Save(); } }
        static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                if (!Values.TryGetValue(key, out var v) || v == null) return defaultValue;
                try { return (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
                catch { return defaultValue; }
            }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (_lock) { Values.Remove(key); Save(); } }
        public static void DeleteAll() { lock (_lock) { Values.Clear(); Save(); } }
        public static void Save() { lock (_lock) File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
    }

    public static partial class SystemInfo
    {
        /// <summary>Host side: what the device reports (LANSATO_DEVICE_ID sets the identifier).</summary>
        public static string deviceUniqueIdentifier { get; set; } = Environment.GetEnvironmentVariable("LANSATO_DEVICE_ID") ?? "stand-in-device-0001";
        public static string deviceName { get; set; } = "stand-in";
        public static string deviceModel { get; set; } = "StandIn Model";
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int systemMemorySize { get; set; } = 4096;
        public static string operatingSystem { get; set; } = "Android OS 12";
        public const string unsupportedIdentifier = "n/a";
    }

    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 320;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Always the whole screen in this stub; on devices with notches or system bars, Unity's
        /// safeArea leaves those parts out.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static partial class Debug
    {
        /// <summary>Host side: when false, Log and LogWarning print nothing (errors still print).</summary>
        public static bool Echo = true;
        public static bool isDebugBuild => true;
        static void Write(LogType type, string message)
        {
            if (Echo || type == LogType.Error || type == LogType.Exception) Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message);
            Application.RaiseLog(message, "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception)
        {
            EngineHost.RecordException(exception);
            Write(LogType.Exception, exception.ToString());
        }
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => Write(LogType.Assert, message?.ToString());
        public static void Assert(bool condition, string message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
        public static void Break() { }
    }

    /// <summary>Assets are not shipped: a load gives a blank placeholder of the asked type named after the path.</summary>
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>
        /// In this stub Load never gives null: any path yields a placeholder. Unity's
        /// Resources.Load gives null when no asset exists at the path.
        /// </summary>
        public static Object Load(string path, Type type) => Placeholder.Create(type, Path.GetFileName(path));
        /// <summary>
        /// Always empty in this stub; Unity returns every asset of the type found in that folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        /// <summary>
        /// In this stub the request is complete as soon as it is made; Unity loads the asset over
        /// later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
        public static void UnloadAsset(Object asset) { }
        /// <summary>
        /// In this stub this completes at once and frees nothing; Unity unloads assets that nothing
        /// references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }
        internal ResourceRequest(Object asset) { this.asset = asset; Complete(); }
    }

    /// <summary>Makes blank placeholder assets that keep only a name (and for sprites and textures a size).</summary>
    public static partial class Placeholder
    {
        public static Object Create(Type type, string name)
        {
            if (type == typeof(Object)) type = typeof(TextAsset);
            if (type == typeof(GameObject)) return new GameObject(name);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name).AddComponent(type);
            var o = type == typeof(Sprite) ? Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))
                : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    public partial class TextAsset : Object
    {
        public string text { get; set; } = "";
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.All)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed partial class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
