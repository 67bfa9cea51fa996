// Stand-in for the Unity engine's 3D trigger messages: each fixed step, a pair of enabled 3D colliders whose boxes
// overlap, one of them a trigger and one of them on a Rigidbody, gets OnTriggerEnter once and OnTriggerExit when
// they part (the painting and writing games' spray gate); and a blank 64x64 texture when an asset bundle or Resources
// gives a Texture2D placeholder (the jigsaw illustrations).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Texture2D
    {
        Texture2D() : this(64, 64) { }
    }

    public static partial class Physics
    {
        static HashSet<(Collider, Collider)> _triggers = new HashSet<(Collider, Collider)>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void HookTriggers()
        {
            EngineHost.FixedStepHooks += StepTriggers;
            EngineHost.ResetHooks += () => _triggers.Clear();
        }
#pragma warning restore CA2255

        static void StepTriggers()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.attachedRigidbody == null && b.attachedRigidbody == null || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (!_triggers.Contains((a, b))) { SendTrigger(a, "OnTriggerEnter", b); SendTrigger(b, "OnTriggerEnter", a); }
                }
            foreach (var (a, b) in _triggers.Where(p => !now.Contains(p)))
            {
                SendTrigger(a, "OnTriggerExit", b);
                SendTrigger(b, "OnTriggerExit", a);
            }
            _triggers = now;
        }

        static void SendTrigger(Collider to, string message, Collider other)
        {
            if (to == null || to.gameObject == null) return;
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Invoke(mb, message, other);
        }
    }
}
