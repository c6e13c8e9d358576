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

        public static void RegisterOnChanged<T>(EventHandler<ViewStateChangedEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                handlers.TryGetValue(typeof(T), out existing);
                handlers[typeof(T)] = Delegate.Combine(existing, handler);
            }
        }

        public static void UnregisterOnChanged<T>(EventHandler<ViewStateChangedEventArgs<T>> handler)
        {
            lock (handlers)
            {
                Delegate existing;
                if (handlers.TryGetValue(typeof(T), out existing))
                    handlers[typeof(T)] = Delegate.Remove(existing, handler);
            }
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

    public class ViewStateChangedEventArgs<T> : EventArgs
    {
        public ViewStateChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }
}
