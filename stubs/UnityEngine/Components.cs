// Stand-in for the Unity engine's Animator, AudioSource, AudioMixer, ParticleSystem and VideoPlayer: nothing is
// drawn or heard; the animator keeps its parameters and state, sources and particle systems keep whether they play,
// and the video player plays a placeholder of a known length on the loop's clock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object { }

    public partial struct AnimatorStateInfo
    {
        internal string stateName;
        internal float time, length;
        public bool IsName(string name) => stateName == name || (stateName != null && stateName.EndsWith("." + name));
        public int shortNameHash => (stateName ?? "").GetHashCode();
        public int fullPathHash => shortNameHash;
        public float normalizedTime => length > 0 ? time / length : 1f;
    }

    /// <summary>Keeps parameters and the current state; the host (a test) moves it with Play or SetState.</summary>
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        readonly HashSet<string> _triggers = new HashSet<string>();
        string _state = "";
        double _stateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized => true;
        /// <summary>Host side: every trigger set, in order.</summary>
        public readonly List<string> TriggersSet = new List<string>();

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public int GetInteger(string name) => _parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetTrigger(string name) { _triggers.Add(name); TriggersSet.Add(name); }
        public void ResetTrigger(string name) => _triggers.Remove(name);
        /// <summary>Host side: whether a trigger is set and not yet consumed.</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(name);
        public void Play(string stateName) => Play(stateName, 0, 0f);
        public void Play(string stateName, int layer, float normalizedTime = 0f) { _state = stateName; _stateStart = Time.timeAsDouble; _triggers.Clear(); }
        public void CrossFade(string stateName, float duration) => Play(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { stateName = _state, time = (float)(Time.timeAsDouble - _stateStart), length = 1f };
        public void Rebind() { _parameters.Clear(); _triggers.Clear(); _state = ""; }
        public void Update(float deltaTime) { }
    }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public partial class AudioSource : Behaviour
    {
        double _startedAt;
        bool _playing, _paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get => _playing ? (float)(Time.timeAsDouble - _startedAt) : 0f; set => _startedAt = Time.timeAsDouble - value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>Host side: every clip given to PlayOneShot, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();
        public bool isPlaying => _playing && !_paused && (loop || clip == null || Time.timeAsDouble - _startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() { _playing = true; _paused = false; _startedAt = Time.timeAsDouble; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); _startedAt += delay; }
        public void Stop() { _playing = false; _paused = false; }
        public void Pause() => _paused = true;
        public void UnPause() => _paused = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) OneShots.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        void Awake() { if (playOnAwake && clip != null) Play(); }
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public partial class ParticleSystem : Component
    {
        bool _playing;
        /// <summary>Host side: how many particles Emit was asked for in all.</summary>
        public int EmittedCount { get; private set; }
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        internal MinMaxGradient startColor = new MinMaxGradient(Color.white);
        internal MinMaxCurve startSize = new MinMaxCurve(1f), startLifetime = new MinMaxCurve(1f), startSpeed = new MinMaxCurve(1f);
        internal bool loop = true, emissionEnabled = true;
        internal float duration = 5f, simulationSpeed = 1f;
        public bool isPlaying => _playing;
        public bool isEmitting => _playing && emissionEnabled;
        public bool isStopped => !_playing;
        public bool isPaused { get; private set; }
        public int particleCount { get; private set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { _playing = true; isPaused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { _playing = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Pause() => isPaused = true;
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) => particleCount = 0;
        public void Emit(int count) { EmittedCount += count; particleCount += count; }
        public void Simulate(float t) { }
        IEnumerable<ParticleSystem> Children() => GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);

        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient startColor { get => _system.startColor; set => _system.startColor = value; }
            public MinMaxCurve startSize { get => _system.startSize; set => _system.startSize = value; }
            public MinMaxCurve startLifetime { get => _system.startLifetime; set => _system.startLifetime = value; }
            public MinMaxCurve startSpeed { get => _system.startSpeed; set => _system.startSpeed = value; }
            public bool loop { get => _system.loop; set => _system.loop = value; }
            public float duration { get => _system.duration; set => _system.duration = value; }
            public float simulationSpeed { get => _system.simulationSpeed; set => _system.simulationSpeed = value; }
            public int maxParticles { get; set; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get => _system.emissionEnabled; set => _system.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get; set; }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public Gradient gradient { get; set; }
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = gradient.Evaluate(0); this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        /// <summary>Host side: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!_snapshots.TryGetValue(name, out var s)) _snapshots[name] = s = new AudioMixerSnapshot(this) { name = name };
            return s;
        }
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => new[] { new AudioMixerGroup { name = subPath, audioMixer = this } };
        public bool SetFloat(string name, float value) { _floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _floats.TryGetValue(name, out value);
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) => CurrentSnapshot = snapshots.FirstOrDefault();
    }

    public partial class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; }
        internal AudioMixerSnapshot(AudioMixer mixer) { audioMixer = mixer; }
        public void TransitionTo(float timeToReach) => audioMixer.CurrentSnapshot = this;
    }

    public partial class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public partial class VideoClip : Object
    {
        public double length { get; set; } = 10;
        public double frameRate { get; set; } = 30;
        public ulong frameCount => (ulong)(length * frameRate);
        public string originalPath { get; set; }
    }

    /// <summary>
    /// Plays a placeholder on the loop's clock. A clip gives the length; a url to a local file or a file:// address
    /// takes it from the file when it starts with "duration=&lt;seconds&gt;", otherwise a clip is 10 s long.
    /// </summary>
    public partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public event EventHandler prepareCompleted, loopPointReached, started, seekCompleted;
        public event ErrorEventHandler errorReceived;

        bool _prepared, _playing, _preparing;
        double _time;
        double _length = 10;
        VideoClip _clip;
        string _url;

        public VideoSource source { get; set; }
        public VideoClip clip { get => _clip; set { _clip = value; _prepared = false; } }
        public string url { get => _url; set { _url = value; _prepared = false; } }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared => _prepared;
        public bool isPlaying => _playing;
        public bool isPaused => _prepared && !_playing;
        public double length => _length;
        public float frameRate => (float)(_clip?.frameRate ?? 30);
        public ulong frameCount => (ulong)(_length * frameRate);
        public double time { get => _time; set { _time = Math.Max(0, Math.Min(value, _length)); seekCompleted?.Invoke(this); } }
        public long frame { get => (long)(_time * frameRate); set => time = value / frameRate; }
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }

        public void Prepare()
        {
            if (_prepared || _preparing) return;
            _preparing = true;
            EngineHost.Post(FinishPrepare);
        }

        void FinishPrepare()
        {
            _preparing = false;
            if (this == null) return;
            if (source == VideoSource.Url)
            {
                var path = _url != null && _url.StartsWith("file://") ? new Uri(_url).LocalPath : _url;
                if (string.IsNullOrEmpty(path)) { errorReceived?.Invoke(this, "No url"); return; }
                if (!path.Contains("://"))
                {
                    if (!File.Exists(path)) { errorReceived?.Invoke(this, "Cannot read file " + path); return; }
                    using (var reader = new StreamReader(path))
                    {
                        var head = new char[32];
                        var text = new string(head, 0, reader.Read(head, 0, head.Length));
                        _length = text.StartsWith("duration=") && double.TryParse(text.Substring(9).Split('\n')[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 10;
                    }
                }
                else _length = 10;
            }
            else _length = _clip?.length ?? 10;
            _prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (!_prepared) { Prepare(); EngineHost.Post(() => { if (_prepared) StartPlaying(); }); return; }
            StartPlaying();
        }
        void StartPlaying() { if (!_playing) { _playing = true; started?.Invoke(this); } }
        public void Pause() => _playing = false;
        public void Stop() { _playing = false; _prepared = false; _time = 0; }

        void Update()
        {
            if (!_playing) return;
            _time += Time.deltaTime * playbackSpeed;
            if (_time < _length) return;
            if (isLooping) _time -= _length; else { _time = _length; _playing = false; }
            loopPointReached?.Invoke(this);
        }

        void Awake() { if (playOnAwake) Play(); }
    }
}
