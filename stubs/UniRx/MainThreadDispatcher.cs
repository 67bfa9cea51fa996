// Stand-in for UniRx's MainThreadDispatcher: work and coroutines run on the player loop, hosted by a hidden object.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher _instance;

        static MainThreadDispatcher Instance
        {
            get
            {
                if (_instance == null)
                {
                    var host = new GameObject("MainThreadDispatcher") { hideFlags = HideFlags.HideInHierarchy };
                    DontDestroyOnLoad(host);
                    _instance = host.AddComponent<MainThreadDispatcher>();
                }
                return _instance;
            }
        }

        /// <summary>Runs the action at once on the loop's thread, otherwise posts it to the loop.</summary>
        public static void Send(Action action)
        {
            if (!EngineHost.IsMainThread) { EngineHost.Post(action); return; }
            try { action(); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void Post(Action action) => EngineHost.Post(action);

        /// <summary>Runs the action at the end of the current frame.</summary>
        public static void StartEndOfFrame(Action action) => StartRoutine(() => AtEndOfFrame(action));

        /// <summary>Steps the routine once at the end of each frame, from the end of the current one.</summary>
        public static void StartEndOfFrameMicroCoroutine(IEnumerator routine) => StartRoutine(() => EachEndOfFrame(routine));

        internal static void StartRoutine(Func<IEnumerator> routine)
        {
            if (EngineHost.IsMainThread) Instance.StartCoroutine(routine());
            else EngineHost.Post(() => Instance.StartCoroutine(routine()));
        }

        static IEnumerator AtEndOfFrame(Action action)
        {
            yield return new WaitForEndOfFrame();
            action();
        }

        static IEnumerator EachEndOfFrame(IEnumerator routine)
        {
            do yield return new WaitForEndOfFrame();
            while (routine.MoveNext());
        }
    }
}
