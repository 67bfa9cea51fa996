/*
 * A grid cell shown behind a jigsaw. Awake caches the collider, mesh filter, renderer and the
 * mesh's starting UVs. Reset turns the collider back on and writes those starting UVs into both UV
 * channels, undoing any per-cell remapping.
 */
using TouchScript.Gestures;
using UnityEngine;

namespace LansaTo.JigsawGame
{
    public class BackgroundPiece : MonoBehaviour
    {
        #region Attributes

        public Renderer PieceRenderer;

        private MaterialPropertyBlock _defaultPropertyBlock;

        public MeshFilter MeshFilter;

        private Mesh _defaultMesh;

        private Vector2[] _defaultUv;


        private Collider2D _boxCollider;

        #endregion
        #region Built-in Methods
        void Awake()
        {
            _boxCollider = GetComponent<Collider2D>();
            MeshFilter = GetComponent<MeshFilter>();
            _defaultMesh = MeshFilter.mesh;
            // Captured once in Awake, before anything remaps the UVs, so Reset has the starting
            // layout to return to.
            _defaultUv = _defaultMesh.uv;
            PieceRenderer = GetComponent<Renderer>();
            _defaultPropertyBlock = new MaterialPropertyBlock();
            PieceRenderer.GetPropertyBlock(_defaultPropertyBlock);
        }
        void Start()
        {

        }
        #endregion

        #region Own Methods

        public void Reset()
        {
            _boxCollider.enabled = true;
            MeshFilter.mesh.uv = _defaultUv;
            MeshFilter.mesh.uv2 = _defaultUv;
        }


        #endregion

        #region Properties

        #endregion

        #region Setters and getters

        public bool ColliderEnabled
        {
            get
            {
                // Reads false rather than throwing when no Collider2D was found.
                return _boxCollider != null && _boxCollider.enabled;
            }

            set
            {
                _boxCollider.enabled = value;
            }
        }
        #endregion
    }
}
