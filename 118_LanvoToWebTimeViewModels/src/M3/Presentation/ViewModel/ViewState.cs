/*
 * Passes change notices between otherwise unrelated view models through two static maps from a
 * value type to a combined delegate: one for "about to change" and one for "has changed". Register
 * and Unregister combine a handler into, or out of, the entry for typeof(T). The Raise methods
 * read that entry and invoke it with a fresh event-args object. The channel is chosen by the exact
 * T given, so RaiseOnChanged<object> does not reach handlers registered for string.
 */
using System;
using System.Collections.Generic;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Application-wide change messages between view models, one channel per value type.
    /// </summary>
    public static class ViewState
    {
        private static readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();
        /// <summary>
        /// This map is guarded by the same lock as the other one, the lock on handlers.
        /// </summary>
        private static readonly Dictionary<Type, Delegate> changing = new Dictionary<Type, Delegate>();

        public static void RegisterOnChanged<T>(EventHandler<ViewStateChangedEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                handlers.TryGetValue(typeof(T), out existing);
                // Combining with no existing entry gives the handler itself. Registering the same
                // handler twice makes it run twice on every raise.
                handlers[typeof(T)] = Delegate.Combine(existing, handler);
            }
        }

        public static void UnregisterOnChanged<T>(EventHandler<ViewStateChangedEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                // Remove takes out the last occurrence of the handler. When the last handler goes,
                // the entry becomes null, and the Raise methods treat null as no listeners.
                if (handlers.TryGetValue(typeof(T), out existing))
                    handlers[typeof(T)] = Delegate.Remove(existing, handler);
            }
        }

        public static void RegisterOnChanging<T>(EventHandler<ViewStateChangingEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                changing.TryGetValue(typeof(T), out existing);
                changing[typeof(T)] = Delegate.Combine(existing, handler);
            }
        }

        public static void UnregisterOnChanging<T>(EventHandler<ViewStateChangingEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                if (changing.TryGetValue(typeof(T), out existing))
                    changing[typeof(T)] = Delegate.Remove(existing, handler);
            }
        }

        /// <summary>
        /// Asks the listeners before a change; canceled is true when the change is cancelable
        /// and a listener vetoed it.
        /// </summary>
        public static void RaiseOnChanging<T>(object sender, bool isCancelable, out bool canceled)
        {
            Delegate handler;
            // Only the lookup is under the lock. Delegates are immutable, so the fetched one is
            // not affected by later registrations while it runs.
            lock (handlers)
                changing.TryGetValue(typeof(T), out handler);
            var args = new ViewStateChangingEventArgs<T>(isCancelable);
            // A null entry fails the cast, and nothing is called.
            var typed = handler as EventHandler<ViewStateChangingEventArgs<T>>;
            if (typed != null)
                typed(sender, args);
            // Example: if a listener sets Cancel on a change raised with isCancelable false,
            // canceled still comes out false.
            canceled = isCancelable && args.Cancel;
        }

        public static void RaiseOnChanged<T>(object sender, T newValue)
        {
            Delegate handler;
            lock (handlers)
                handlers.TryGetValue(typeof(T), out handler);
            var typed = handler as EventHandler<ViewStateChangedEventArgs<T>>;
            if (typed != null)
                typed(sender, new ViewStateChangedEventArgs<T>(newValue));
        }
    }

    public class ViewStateChangingEventArgs<T> : EventArgs
    {
        public ViewStateChangingEventArgs(bool isCancelable)
        {
            IsCancelable = isCancelable;
        }

        public bool IsCancelable { get; private set; }

        /// <summary>
        /// Set by a listener that vetoes the change (heeded when the change is cancelable).
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class ViewStateChangedEventArgs<T> : EventArgs
    {
        public ViewStateChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }
}
