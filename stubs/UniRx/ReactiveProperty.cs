// Stand-in for UniRx's ReactiveProperty, handing on to System.Reactive's Subject.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>Tells its subscribers when Value changes; a new subscriber gets the current value at once.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T value;
        [NonSerialized] readonly Subject<T> changes = new Subject<T>();
        [NonSerialized] bool disposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (!disposed) changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (disposed) { observer.OnCompleted(); return Disposable.Empty; }
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            changes.OnCompleted();
            changes.Dispose();
        }

        public override string ToString() { return value == null ? "(null)" : value.ToString(); }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }
}
