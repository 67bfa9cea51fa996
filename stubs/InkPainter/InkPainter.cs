// Stand-in for InkPainter (Es.InkPainter): Brush and InkCanvas, which draws nothing and records each stroke.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Es.InkPainter
{
    /// <summary>
    /// Brush holds only a colour and a scale, and InkCanvas draws nothing: each Paint or Erase
    /// overload appends an InkStroke to Strokes, whereas InkPainter renders the brush into the
    /// canvas's paint textures.
    /// </summary>
    [Serializable]
    public class Brush
    {
        [SerializeField] Color color = Color.white;
        [SerializeField, Range(0, 1)] float scale = 0.1f;
        public Color Color { get => color; set => color = value; }
        public float Scale { get => scale; set => scale = Mathf.Clamp01(value); }
    }

    /// <summary>Host side: one stroke as it reached the canvas (position is the UV, z 0, for the UV methods).</summary>
    public struct InkStroke
    {
        public string method;
        public bool erase;
        public Color color;
        public float scale;
        public Vector3 position;
        public override string ToString() => $"{method} {(erase ? "erase" : "paint")} {color} {scale} {position}";
    }

    public class InkCanvas : MonoBehaviour
    {
        /// <summary>Host side: every stroke painted or erased, in order.</summary>
        public readonly List<InkStroke> Strokes = new List<InkStroke>();

        public bool Paint(Brush brush, RaycastHit hitInfo) => Record(nameof(Paint), false, brush, hitInfo.point);
        public bool Paint(Brush brush, Vector3 worldPos) => Record(nameof(Paint), false, brush, worldPos);
        public bool Erase(Brush brush, RaycastHit hitInfo) => Record(nameof(Erase), true, brush, hitInfo.point);
        public bool Erase(Brush brush, Vector3 worldPos) => Record(nameof(Erase), true, brush, worldPos);
        public bool PaintNearestTriangleSurface(Brush brush, Vector3 worldPos) => Record(nameof(PaintNearestTriangleSurface), false, brush, worldPos);
        public bool EraseNearestTriangleSurface(Brush brush, Vector3 worldPos) => Record(nameof(EraseNearestTriangleSurface), true, brush, worldPos);
        public bool PaintUVDirect(Brush brush, Vector2 uv) => Record(nameof(PaintUVDirect), false, brush, uv);
        public bool EraseUVDirect(Brush brush, Vector2 uv) => Record(nameof(EraseUVDirect), true, brush, uv);

        bool Record(string method, bool erase, Brush brush, Vector3 position)
        {
            if (brush == null) return false;
            Strokes.Add(new InkStroke { method = method, erase = erase, color = brush.Color, scale = brush.Scale, position = position });
            return true;
        }
    }
}
