// Stand-in for UniRx's reactive parts (Observable, Scheduler, Unit, CancellationToken, ...), handed on to System.Reactive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>Tells a coroutine started by Observable.FromCoroutine that its subscription was disposed.</summary>
    public struct CancellationToken
    {
        readonly ICancelable _source;
        public CancellationToken(ICancelable source) { _source = source; }
        public static readonly CancellationToken None = new CancellationToken();
        public bool IsCancellationRequested => _source != null && _source.IsDisposed;
        public void ThrowIfCancellationRequested() { if (IsCancellationRequested) throw new OperationCanceledException(); }
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> _items = new List<IDisposable>();
        bool _disposed;
        public bool IsDisposed => _disposed;
        public int Count { get { lock (_items) return _items.Count; } }

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            lock (_items) { if (!_disposed) { _items.Add(item); return; } }
            item.Dispose();
        }

        public void Dispose()
        {
            IDisposable[] items;
            lock (_items)
            {
                if (_disposed) return;
                _disposed = true;
                items = _items.ToArray();
                _items.Clear();
            }
            foreach (var item in items) item.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Reports progress to its subscribers at once, on the reporting thread.</summary>
    public class ScheduledNotifier<T> : IObservable<T>, IProgress<T>
    {
        readonly Subject<T> _subject = new Subject<T>();
        public void Report(T value) => _subject.OnNext(value);
        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);
    }

    public static class Scheduler
    {
        /// <summary>Runs work on the player loop's thread, timed by the loop's scaled clock (Time.time).</summary>
        public static readonly IScheduler MainThread = new LoopScheduler(false);
        /// <summary>Runs work on the player loop's thread, timed by the loop's unscaled clock.</summary>
        public static readonly IScheduler MainThreadIgnoreTimeScale = new LoopScheduler(true);

        sealed class LoopScheduler : IScheduler
        {
            static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
            readonly bool _ignoreTimeScale;
            readonly List<(double at, long order, Action run)> _timed = new List<(double, long, Action)>();
            long _order;

            public LoopScheduler(bool ignoreTimeScale)
            {
                _ignoreTimeScale = ignoreTimeScale;
                EngineHost.FrameHooks += RunDue;
                EngineHost.ResetHooks += () => { lock (_timed) _timed.Clear(); };
            }

            double Clock => _ignoreTimeScale ? Time.realtimeSinceStartupAsDouble : Time.timeAsDouble;
            /// <summary>
            /// Game-clock seconds added to a fixed base, so only differences between two Now values
            /// mean anything; UniRx's main-thread scheduler reports wall-clock time.
            /// </summary>
            public DateTimeOffset Now => Epoch.AddSeconds(Clock);

            public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);
            public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);
            public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                var cancel = new BooleanDisposable();
                var inner = new SingleAssignmentDisposable();
                void Run() { if (!cancel.IsDisposed) inner.Disposable = action(this, state); }
                if (dueTime <= TimeSpan.Zero) EngineHost.Post(Run);
                else lock (_timed) _timed.Add((Clock + dueTime.TotalSeconds, _order++, Run));
                return StableCompositeDisposable.Create(cancel, inner);
            }

            void RunDue()
            {
                List<Action> due;
                lock (_timed)
                {
                    var now = Clock + 1e-6;
                    due = _timed.Where(t => t.at <= now).OrderBy(t => t.at).ThenBy(t => t.order).Select(t => t.run).ToList();
                    _timed.RemoveAll(t => t.at <= now);
                }
                foreach (var run in due)
                    try { run(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class Observable
    {
        public static IObservable<T> ObserveOn<T>(this IObservable<T> source, IScheduler scheduler) => Rx.ObserveOn(source, scheduler);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        /// <summary>Waits for every source to complete and gives their last values in order (an empty array for no sources).</summary>
        public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
        {
            var list = sources.ToList();
            if (list.Count == 0) return Rx.Return(new T[0]);
            return Rx.Select(Rx.Zip(list.Select(s => Rx.LastAsync(s))), values => values.ToArray());
        }

        /// <summary>Ticks 0, 1, 2... after dueTime and then every period, on the loop's scaled clock.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Timer(dueTime, period, Scheduler.MainThread);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, IScheduler scheduler) =>
            Rx.Create<long>(observer =>
            {
                var next = new SerialDisposable();
                var start = scheduler.Now + dueTime;
                void Tick(long count) =>
                    next.Disposable = scheduler.Schedule(start + TimeSpan.FromTicks(period.Ticks * count), () =>
                    {
                        observer.OnNext(count);
                        Tick(count + 1);
                    });
                Tick(0);
                return next;
            });

        /// <summary>Runs the coroutine on the loop when subscribed; the token reports the subscription's disposal.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine) =>
            Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                MainThreadDispatcher.StartRoutine(() => coroutine(observer, new CancellationToken(cancel)));
                return cancel;
            });
    }
}
