// Stand-in for the Unity engine's assets: Sprite, Texture2D, Material, Shader, Mesh, AudioClip, Font, curves and
// gradients. They render nothing: each is a blank placeholder that keeps a name, a size or a length.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, ETC2_RGBA8 = 47 }
    public enum SpriteMeshType { FullRect, Tight }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public partial class Texture2D : Texture
    {
        byte[] _encoded;
        bool _nonReadable;
        public TextureFormat format { get; }
        /// <summary>A blank 64x64 texture, as an asset bundle or Resources gives a Texture2D placeholder.</summary>
        Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };

        /// <summary>Takes PNG or JPEG bytes and keeps them and the size they give.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    var marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xC2) { height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + (data[i + 2] << 8 | data[i + 3]);
                }
            }
            else return false;
            _encoded = data;
            _nonReadable = markNonReadable;
            return true;
        }
        /// <summary>
        /// The data is dropped and true returned whatever its size, unlike Unity, which keeps it as
        /// the pixels and throws when too little is given.
        /// </summary>
        public bool LoadRawTextureData(byte[] data) { _encoded = null; return true; }
        static int BigEndian(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];

        /// <summary>The loaded image's bytes, or a blank PNG of this size; a texture loaded non-readable throws, as the engine does.</summary>
        public byte[] EncodeToPNG() => _nonReadable ? throw new ArgumentException($"Texture '{name}' is not readable.") : _encoded != null && _encoded[0] == 0x89 ? _encoded : BlankPng(Math.Max(1, width), Math.Max(1, height));
        /// <summary>
        /// Gives PNG bytes in this stub, not JPEG data as Unity does.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] GetRawTextureData() => new byte[width * height * 4];
        /// <summary>
        /// Pixels are not kept: GetPixel always gives Color.clear and GetPixels a zeroed array,
        /// whatever was written, unlike Unity, which returns the stored colors.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void SetPixels(Color[] colors) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public Color[] GetPixels() => new Color[width * height];
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { width = w; height = h; _encoded = null; return true; }
        public bool Reinitialize(int w, int h) => Resize(w, h);
        public void ReadPixels(Rect source, int destX, int destY) { }

        static byte[] BlankPng(int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8]; Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in System.Linq.Enumerable.Concat(System.Linq.Enumerable.Skip(head, 4), data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; Put(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
        public void Release() { }
        public void DiscardContents() { }
    }

    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// The box is centered on the origin whatever the pivot, unlike Unity, which offsets the
        /// bounds by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, border = border, name = texture?.name ?? "" };
    }

    public sealed partial class Shader : Object
    {
        /// <summary>
        /// Always gives a shader of that name, even one that does not exist, unlike Unity, which
        /// returns null for an unknown shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source._values) _values[p.Key] = p.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => _values.TryGetValue("_MainTex_ST_offset", out var v) ? (Vector2)v : Vector2.zero; set => _values["_MainTex_ST_offset"] = value; }
        public Vector2 mainTextureScale { get => _values.TryGetValue("_MainTex_ST_scale", out var v) ? (Vector2)v : Vector2.one; set => _values["_MainTex_ST_scale"] = value; }
        public int renderQueue { get; set; } = 2000;
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => _values.TryGetValue(name, out var v) ? (Color)v : Color.white;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetInt(string name, int value) => _values[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public Texture GetTexture(string name) => _values.TryGetValue(name, out var v) ? (Texture)v : null;
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_offset"] = value;
        public Vector2 GetTextureOffset(string name) => _values.TryGetValue(name + "_offset", out var v) ? (Vector2)v : Vector2.zero;
        /// <summary>
        /// True for any name in this stub, unlike Unity, which returns false for a property the
        /// shader lacks.
        /// </summary>
        public bool HasProperty(string name) => true;
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public sealed partial class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public Texture GetTexture(string name) => _values.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => _values.TryGetValue(name, out var v) ? (Color)v : Color.clear;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void Clear() => _values.Clear();
        public bool isEmpty => _values.Count == 0;
        internal void CopyTo(MaterialPropertyBlock other) { other._values.Clear(); foreach (var p in _values) other._values[p.Key] = p.Value; }
    }

    public sealed partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public int vertexCount => vertices.Length;
        /// <summary>
        /// Bounds keep whatever was last set, unlike Unity, which computes them from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        /// <summary>
        /// Colors and uv2 are left in place, unlike Unity's Clear, which empties all vertex data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
    }

    public sealed partial class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => (int)(length * frequency);
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    public sealed partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public enum GradientMode { Blend, Fixed }
    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable] public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    [Serializable]
    public partial class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
        public GradientMode mode { get; set; }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        public Color Evaluate(float time)
        {
            Color c = colorKeys.Length > 0 ? colorKeys[0].color : Color.white;
            for (int i = 0; i + 1 < colorKeys.Length; i++)
                if (time >= colorKeys[i].time && time <= colorKeys[i + 1].time)
                    c = Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, Mathf.InverseLerp(colorKeys[i].time, colorKeys[i + 1].time, time));
            if (colorKeys.Length > 0 && time > colorKeys[colorKeys.Length - 1].time) c = colorKeys[colorKeys.Length - 1].color;
            // Alpha comes from the first alpha key only and Fixed mode is not applied, unlike
            // Unity, which interpolates the alpha keys and steps colors in Fixed mode.
            c.a = alphaKeys.Length > 0 ? alphaKeys[0].alpha : 1;
            return c;
        }
    }

    [Serializable] public struct Keyframe { public float time, value; public Keyframe(float time, float value) { this.time = time; this.value = value; } }

    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>
        /// Gives a straight line in this stub, unlike Unity, whose ease-in-out curve has flat
        /// tangents at both ends.
        /// </summary>
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => Linear(t0, v0, t1, v1);
        public int length => keys.Length;
        /// <summary>
        /// Interpolates linearly between keys with no tangents, unlike Unity's curves, which follow
        /// each key's tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 0; i + 1 < keys.Length; i++)
                if (time <= keys[i + 1].time) return Mathf.Lerp(keys[i].value, keys[i + 1].value, Mathf.InverseLerp(keys[i].time, keys[i + 1].time, time));
            return keys[keys.Length - 1].value;
        }
    }
}
