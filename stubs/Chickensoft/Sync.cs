// Stand-in for Chickensoft.Sync's AutoValue: a value whose bindings hear each change.
using System;
using System.Collections.Generic;

namespace Chickensoft.Sync.Primitives
{
    public interface IAutoValue<T>
    {
        T Value { get; }
        AutoValue<T>.Binding Bind();
    }

    public sealed class AutoValue<T> : IAutoValue<T>, IDisposable
    {
        readonly List<Binding> bindings = new();
        T value;

        public AutoValue(T value) => this.value = value;

        /// <summary>Setting a different value notifies every binding.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                    return;
                this.value = value;
                foreach (var binding in bindings.ToArray())
                    binding.Notify(value);
            }
        }

        public Binding Bind()
        {
            var binding = new Binding(this);
            bindings.Add(binding);
            return binding;
        }

        public void Dispose() => bindings.Clear();

        public sealed class Binding : IDisposable
        {
            readonly AutoValue<T> owner;
            readonly List<Action<T>> callbacks = new();
            internal Binding(AutoValue<T> owner) => this.owner = owner;

            /// <summary>Calls the callback at once with the current value, then on each change.</summary>
            public Binding OnValue(Action<T> callback)
            {
                callbacks.Add(callback);
                callback(owner.value);
                return this;
            }

            internal void Notify(T value) => callbacks.ForEach(c => c(value));
            public void Dispose() => owner.bindings.Remove(this);
        }
    }
}
