// Stand-in for the Unity engine's rendering components (Renderer, SpriteRenderer, MeshRenderer, Camera, Light):
// they draw nothing and keep their state; the camera maps screen and world points.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public partial class Renderer : Component
    {
        bool _enabled = true;
        MaterialPropertyBlock _block;
        Material _material;
        public bool enabled { get => _enabled; set => _enabled = value; }
        /// <summary>
        /// In this stub, visibility only means the renderer is enabled and its object is active;
        /// Unity reports true only while some camera actually sees the renderer.
        /// </summary>
        public bool isVisible => _enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material { get => _material ??= new Material(Shader.Find("Sprites-Default")) { name = name }; set => _material = value; }
        /// <summary>
        /// sharedMaterial is the same object as material in this stub; in Unity, reading material
        /// gives this renderer its own copy of the shared material, so changing it leaves
        /// sharedMaterial as it was.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        /// <summary>
        /// Reading materials gives a one-element array, and setting it keeps only the first entry;
        /// Unity keeps one material per submesh.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => material = value.FirstOrDefault(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        /// <summary>
        /// The stub takes the bounds from the position and the local size times lossyScale,
        /// ignoring rotation; Unity uses the mesh or sprite bounds in world space.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(LocalSize(), transform.lossyScale));
        internal virtual Vector3 LocalSize() => Vector3.one;
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Clear(); _block?.CopyTo(dest); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { _block ??= new MaterialPropertyBlock(); properties.CopyTo(_block); }
    }

    public partial class SpriteRenderer : Renderer
    {
        Vector2 _size = Vector2.one;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get => drawMode == SpriteDrawMode.Simple && sprite != null ? (Vector2)sprite.bounds.size : _size; set => _size = value; }
        internal override Vector3 LocalSize() => sprite != null || drawMode != SpriteDrawMode.Simple ? (Vector3)size : Vector3.one;
    }

    public partial class MeshRenderer : Renderer { }
    public partial class SkinnedMeshRenderer : Renderer { }

    public partial class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public partial class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public float aspect => (float)pixelWidth / pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        /// <summary>
        /// In this stub, current returns main at all times; in Unity it is the camera that is
        /// rendering right now, and null outside rendering.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();

        // Half the height of the view, in world units, at the given distance from the camera.
        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var h = HalfHeight(p.z);
            var local = new Vector3((p.x / pixelWidth * 2 - 1) * h * aspect, (p.y / pixelHeight * 2 - 1) * h, p.z);
            return transform.TransformPoint(local);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = HalfHeight(local.z);
            if (h == 0) h = 1e-5f;
            return new Vector3((local.x / (h * aspect) + 1) / 2 * pixelWidth, (local.y / h + 1) / 2 * pixelHeight, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1));
            return new Ray(transform.position, far - transform.position);
        }
        /// <summary>
        /// Rendering here does nothing, unlike Unity, which draws the camera's view at once.
        /// </summary>
        public void Render() { }
    }

    public partial class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public partial struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
        public bool Raycast(Ray ray, out float enter)
        {
            var d = Vector3.Dot(ray.direction, normal);
            enter = Math.Abs(d) < 1e-6f ? 0 : -(Vector3.Dot(ray.origin, normal) + distance) / d;
            return Math.Abs(d) >= 1e-6f && enter > 0;
        }
    }

    public static partial class GeometryUtility
    {
        /// <summary>The four side planes of the camera's view, normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            // Unity returns six planes, including near and far, so TestPlanesAABB here never
            // rejects bounds by depth.
            var c = camera.transform;
            if (camera.orthographic)
            {
                var h = camera.orthographicSize; var w = h * camera.aspect;
                return new[]
                {
                    new Plane(c.right, c.position - c.right * w), new Plane(-c.right, c.position + c.right * w),
                    new Plane(c.up, c.position - c.up * h), new Plane(-c.up, c.position + c.up * h),
                };
            }
            var f = camera.fieldOfView * 0.5f;
            var hf = (float)Math.Atan(Math.Tan(f * Mathf.Deg2Rad) * camera.aspect) * Mathf.Rad2Deg;
            return new[]
            {
                new Plane(c.rotation * Quaternion.Euler(0, hf, 0) * Vector3.right, c.position),
                new Plane(c.rotation * Quaternion.Euler(0, -hf, 0) * Vector3.left, c.position),
                new Plane(c.rotation * Quaternion.Euler(-f, 0, 0) * Vector3.up, c.position),
                new Plane(c.rotation * Quaternion.Euler(f, 0, 0) * Vector3.down, c.position),
            };
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                var e = bounds.extents;
                var r = e.x * Math.Abs(p.normal.x) + e.y * Math.Abs(p.normal.y) + e.z * Math.Abs(p.normal.z);
                if (p.GetDistanceToPoint(bounds.center) + r < 0) return false;
            }
            return true;
        }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        /// <summary>
        /// Each of these draw calls does nothing in this stub; Unity draws the shape in the Scene
        /// view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public partial struct Matrix4x4
    {
        /// <summary>
        /// This gives the all-zero default matrix, not the identity that Unity returns.
        /// </summary>
        public static Matrix4x4 identity => default;
    }
}
