// Stand-in for the Unity engine's coroutines and yield instructions, resumed by the player loop on its clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _waitingOn;
        int _yieldFrame;
        double _resumeAt;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        internal bool IsReady(EngineHost.Phase phase)
        {
            if (finished) return false;
            switch (_waitingOn)
            {
                case WaitForEndOfFrame _: return phase == EngineHost.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == EngineHost.Phase.Fixed;
                case WaitForSeconds _: return phase == EngineHost.Phase.Coroutines && Time.timeAsDouble >= _resumeAt;
                case WaitForSecondsRealtime _: return phase == EngineHost.Phase.Coroutines && Time.realtimeSinceStartupAsDouble >= _resumeAt;
                case Coroutine c: return phase == EngineHost.Phase.Coroutines && c.finished;
                case AsyncOperation op: return (phase == EngineHost.Phase.Coroutines || phase == EngineHost.Phase.Loading) && op.isDone;
                default: return phase == EngineHost.Phase.Coroutines && Time.frameCount > _yieldFrame;
            }
        }

        internal void Step()
        {
            while (!finished)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { Stop(); return; }
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is YieldInstruction)) { _stack.Push(nested); continue; }
                _waitingOn = y;
                _yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) _resumeAt = Time.timeAsDouble + w.seconds;
                else if (y is WaitForSecondsRealtime r) _resumeAt = Time.realtimeSinceStartupAsDouble + r.waitTime;
                return;
            }
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public partial class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    public partial class AsyncOperation : YieldInstruction
    {
        bool _isDone;
        public bool isDone => _isDone;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        event Action<AsyncOperation> _completed;
        public event Action<AsyncOperation> completed
        {
            add { if (_isDone) value(this); else _completed += value; }
            remove => _completed -= value;
        }
        internal void Complete()
        {
            if (_isDone) return;
            progress = 1f;
            _isDone = true;
            _completed?.Invoke(this);
        }
    }
}
