// Stand-in for the UniRx plug-in (namespace UniRx): observables over System.IObservable<T>, timed by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    sealed class Disp : IDisposable
    {
        Action action;
        internal Disp(Action action) { this.action = action; }
        public void Dispose() { var a = action; action = null; a?.Invoke(); }
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> next;
        readonly Action<Exception> error;
        readonly Action completed;
        internal Observer(Action<T> next, Action<Exception> error, Action completed) { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) => next(value);
        public void OnError(Exception e) { if (error == null) throw e; error(e); }
        public void OnCompleted() => completed?.Invoke();
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;

        public void OnNext(T value) { if (!stopped) foreach (var o in observers.ToArray()) o.OnNext(value); }
        public void OnError(Exception error) { if (stopped) return; stopped = true; foreach (var o in observers.ToArray()) o.OnError(error); observers.Clear(); }
        public void OnCompleted() { if (stopped) return; stopped = true; foreach (var o in observers.ToArray()) o.OnCompleted(); observers.Clear(); }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // A late subscriber is always completed here, even after OnError; UniRx's Subject
            // passes the stored error to it instead.
            if (stopped) { observer.OnCompleted(); return new Disp(null); }
            observers.Add(observer);
            return new Disp(() => observers.Remove(observer));
        }
    }

    // Publishes its current value to each new subscriber, then every change of it.
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly Subject<T> changed = new Subject<T>();
        T value;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var d = changed.Subscribe(observer);
            observer.OnNext(value);
            return d;
        }
    }

    public static class Observable
    {
        static readonly List<Func<bool>> ticks = new List<Func<bool>>();
        static readonly List<(GameObject owner, IDisposable d)> owned = new List<(GameObject, IDisposable)>();
        static bool hooked;

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.OnUpdate += Tick;
            Engine.OnReset += () =>
            {
                ticks.Clear();
                var all = owned.ToArray();
                owned.Clear();
                foreach (var (_, d) in all) d.Dispose();
            };
        }

        static void Tick()
        {
            foreach (var t in ticks.ToArray())
            {
                bool keep;
                try { keep = t(); }
                catch (Exception e) { Debug.LogError("UniRx: " + e); keep = false; }
                if (!keep) ticks.Remove(t);
            }
            // Subscriptions added to a game object end when it is destroyed.
            foreach (var (owner, d) in owned.ToArray())
                if (owner == null) { owned.Remove((owner, d)); d.Dispose(); }
        }

        // Runs tick once a frame until it returns false or the returned handle is disposed.
        internal static IDisposable Loop(Func<bool> tick)
        {
            Hook();
            bool off = false;
            ticks.Add(() => !off && tick() && !off);
            return new Disp(() => off = true);
        }

        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        static IObservable<R> Pipe<T, R>(IObservable<T> source, Func<IObserver<R>, Action<T>> onNext)
            => Create<R>(o => source.Subscribe(new Observer<T>(onNext(o), o.OnError, o.OnCompleted)));

        // Game time: one value (0) after dueTime, then completes.
        public static IObservable<long> Timer(TimeSpan dueTime) => Create<long>(o =>
        {
            float left = (float)dueTime.TotalSeconds;
            return Loop(() =>
            {
                left -= Time.deltaTime;
                if (left > 0f) return true;
                o.OnNext(0L);
                o.OnCompleted();
                return false;
            });
        });

        // 0, 1, 2... once every intervalFrameCount frames.
        public static IObservable<long> IntervalFrame(int intervalFrameCount) => Create<long>(o =>
        {
            int frames = 0;
            long n = 0;
            return Loop(() =>
            {
                if (++frames >= intervalFrameCount) { frames = 0; o.OnNext(n++); }
                return true;
            });
        });

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new Observer<T>(onNext, null, null));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
            => Pipe<T, T>(source, o => x => { if (predicate(x)) o.OnNext(x); });

        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector)
            => Pipe<T, R>(source, o => x => o.OnNext(selector(x)));

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => source.DistinctUntilChanged(EqualityComparer<T>.Default);

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source, IEqualityComparer<T> comparer)
            => Pipe<T, T>(source, o =>
            {
                bool has = false;
                T last = default;
                return x => { if (has && comparer.Equals(last, x)) return; has = true; last = x; o.OnNext(x); };
            });

        // Passes a value, then drops the values that come within dueTime of game time after it.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
            => Pipe<T, T>(source, o =>
            {
                float open = float.MinValue;
                return x => { if (Time.time < open) return; open = Time.time + (float)dueTime.TotalSeconds; o.OnNext(x); };
            });

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Create<T>(o => source.Subscribe(o));

        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            Hook();
            // The pair is disposed at the first engine tick that finds the object destroyed, or on
            // reset; UniRx disposes it from the object's OnDestroy instead.
            owned.Add((gameObject, disposable));
            return disposable;
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button) => Create<Unit>(o =>
        {
            UnityAction a = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(a);
            return new Disp(() => button.onClick.RemoveListener(a));
        });

        // Publishes the current isOn on subscribe, then each change.
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => Create<bool>(o =>
        {
            UnityAction<bool> a = o.OnNext;
            o.OnNext(toggle.isOn);
            toggle.onValueChanged.AddListener(a);
            return new Disp(() => toggle.onValueChanged.RemoveListener(a));
        });
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        // Each frame while the component's game object is active; completes when the component is destroyed.
        public static IObservable<Unit> UpdateAsObservable(this Component component) => Observable.Create<Unit>(o => Observable.Loop(() =>
        {
            if (component == null) { o.OnCompleted(); return false; }
            if (component.gameObject.activeInHierarchy) o.OnNext(Unit.Default);
            return true;
        }));
    }
}
