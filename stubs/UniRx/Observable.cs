// Stand-in for UniRx's Observable.Timer: System.Reactive's Timer on a scheduler of game time, which the
// engine's Tick advances by Time.deltaTime on the engine's thread (so it stands still while timeScale is 0).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return System.Reactive.Linq.Observable.Timer(dueTime, GameTimeScheduler.Current);
        }
    }

    /// <summary>Game time as a System.Reactive scheduler. A new one starts with each engine run (Engine.Start).</summary>
    sealed class GameTimeScheduler : IScheduler
    {
        sealed class Item { public double due; public long order; public Action run; public bool cancelled; }

        static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        static GameTimeScheduler current;

        readonly List<Item> items = new List<Item>();
        double clock;    // game seconds as of the last Tick
        int tickedFrame; // the frame of the last Tick
        long order;

        static GameTimeScheduler()
        {
            Engine.Tick += () => current?.Advance();
            Engine.Started += () => current = null; // the old run's timers go
        }

        internal static GameTimeScheduler Current
        {
            get
            {
                if (current == null) current = new GameTimeScheduler { tickedFrame = Time.frameCount };
                return current;
            }
        }

        /// <summary>Game seconds now: within a frame whose Tick hasn't come yet, that frame's deltaTime counts.</summary>
        double Seconds { get { return clock + (Time.frameCount > tickedFrame ? Time.deltaTime : 0f); } }

        public DateTimeOffset Now { get { return epoch + TimeSpan.FromSeconds(Seconds); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var item = new Item { due = Seconds + Math.Max(0, dueTime.TotalSeconds), order = ++order };
            item.run = () => { if (!inner.IsDisposed) inner.Disposable = action(this, state); };
            items.Add(item);
            return Disposable.Create(() => { item.cancelled = true; inner.Dispose(); });
        }

        void Advance()
        {
            if (Time.frameCount > tickedFrame) { clock += Time.deltaTime; tickedFrame = Time.frameCount; }
            while (true)
            {
                items.RemoveAll(i => i.cancelled);
                Item next = null;
                foreach (var i in items)
                    if (i.due <= clock + 1e-6 && (next == null || i.due < next.due || (i.due == next.due && i.order < next.order))) next = i;
                if (next == null) return;
                items.Remove(next);
                try { next.run(); }
                catch (Exception e)
                {
                    // One failing subscriber doesn't stop the others: its error reaches the engine next frame.
                    var info = ExceptionDispatchInfo.Capture(e);
                    Engine.Post(() => info.Throw());
                }
            }
        }
    }
}
