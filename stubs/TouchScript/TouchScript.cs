// Stand-in for the TouchScript input library: gestures are components whose events the host (a test or the example)
// raises with Tap, Press, Release, LongPress and BeginDrag/DragTo/EndDrag, as the library would on real touches.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public interface ITouch { int Id { get; } Vector2 Position { get; } }
    public interface ITouchManager { event EventHandler<TouchEventArgs> TouchesBegan; void CancelTouch(int id); }

    public class TouchEventArgs : EventArgs
    {
        public IList<ITouch> Touches { get; }
        public TouchEventArgs(IList<ITouch> touches) { Touches = touches; }
    }

    public sealed class TouchManager : ITouchManager
    {
        sealed class TouchPoint : ITouch { public int Id { get; set; } public Vector2 Position { get; set; } }
        public static ITouchManager Instance { get; } = new TouchManager();
        public event EventHandler<TouchEventArgs> TouchesBegan;
        /// <summary>Host side: the ids of the touches cancelled so far.</summary>
        public readonly List<int> CancelledTouches = new List<int>();
        /// <summary>
        /// Only records the id here; TouchScript's manager cancels the touch for the gestures using
        /// it.
        /// </summary>
        public void CancelTouch(int id) => CancelledTouches.Add(id);
        /// <summary>Host side: new touches land at these screen positions.</summary>
        public void BeginTouch(int id, Vector2 position) => TouchesBegan?.Invoke(this, new TouchEventArgs(new ITouch[] { new TouchPoint { Id = id, Position = position } }));
    }
}

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        protected bool Usable => enabled && gameObject.activeInHierarchy;
        protected virtual void onPossible() { }
        /// <summary>Host side: the gesture becomes possible (a touch began on it).</summary>
        public void Possible() { if (Usable) onPossible(); }
        /// <summary>
        /// Does nothing here, and TransformGesture only drops its drag without raising
        /// TransformCompleted; in TouchScript, Cancel puts the gesture in its cancelled state.
        /// </summary>
        public virtual void Cancel() { }
        protected void Raise(EventHandler<EventArgs> handler) { if (Usable) handler?.Invoke(this, EventArgs.Empty); }
    }

    public class TapGesture : Gesture { public event EventHandler<EventArgs> Tapped; public void Tap() => Raise(Tapped); }
    public class PressGesture : Gesture { public event EventHandler<EventArgs> Pressed; public void Press() => Raise(Pressed); }
    public class ReleaseGesture : Gesture { public event EventHandler<EventArgs> Released; public void Release() => Raise(Released); }
    public class LongPressGesture : Gesture { public event EventHandler<EventArgs> LongPressed; public void LongPress() => Raise(LongPressed); }
    public class FlickGesture : Gesture { public event EventHandler<EventArgs> Flicked; public void Flick() => Raise(Flicked); }

    /// <summary>A drag: BeginDrag, DragTo (a Transformer on the object follows the pointer) and EndDrag.</summary>
    public class TransformGesture : Gesture
    {
        bool _dragging;
        public event EventHandler<EventArgs> TransformStarted, Transformed, TransformCompleted;
        public Vector2 ScreenPosition { get; private set; }
        public Vector2 PreviousScreenPosition { get; private set; }
        public Vector3 DeltaPosition { get; private set; }
        public float DeltaRotation { get; protected set; }

        public void BeginDrag(Vector2 screenPosition)
        {
            if (!Usable) return;
            _dragging = true;
            ScreenPosition = PreviousScreenPosition = screenPosition;
            Raise(TransformStarted);
        }
        public void DragTo(Vector2 screenPosition)
        {
            if (!_dragging || !Usable) return;
            PreviousScreenPosition = ScreenPosition;
            ScreenPosition = screenPosition;
            var cam = Camera.main;
            DeltaPosition = cam == null ? (Vector3)(screenPosition - PreviousScreenPosition)
                : cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 10)) - cam.ScreenToWorldPoint(new Vector3(PreviousScreenPosition.x, PreviousScreenPosition.y, 10));
            if (GetComponent<Behaviors.Transformer>() is Behaviors.Transformer t && t.enabled) transform.position += new Vector3(DeltaPosition.x, DeltaPosition.y, 0);
            Raise(Transformed);
        }
        public void EndDrag()
        {
            if (!_dragging) return;
            _dragging = false;
            Raise(TransformCompleted);
        }
        public override void Cancel() => _dragging = false;
    }

    public class PinnedTransformGesture : TransformGesture
    {
        /// <summary>Host side: a turn of the given degrees around the pin.</summary>
        public void Rotate(float degrees) { DeltaRotation = degrees; BeginDrag(ScreenPosition); DragTo(ScreenPosition); EndDrag(); }
        public void ApplyTransform(Transform target) => target.Rotate(0, 0, DeltaRotation);
    }
}

namespace TouchScript.Layers
{
    /// <summary>
    /// Empty here, so no hit tests happen; in TouchScript a layer finds the object a touch lands
    /// on.
    /// </summary>
    public class CameraLayerBase : MonoBehaviour { }
    public class CameraLayer2D : CameraLayerBase { }
    public class CameraLayer : CameraLayerBase { }
}

namespace TouchScript.Behaviors
{
    /// <summary>
    /// Empty here; TransformGesture.DragTo moves the object instead, while TouchScript's
    /// Transformer applies the gesture's changes itself.
    /// </summary>
    public class Transformer : MonoBehaviour { }
}
