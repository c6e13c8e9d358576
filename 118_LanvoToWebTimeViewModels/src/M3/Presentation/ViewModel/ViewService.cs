using System;
using System.Collections.Generic;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Services the views offer their view models (message boxes, dialogs...), registered by the
    /// application as an instance or as a factory called on each request.
    /// </summary>
    public static class ViewService
    {
        private static readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>();

        public static void RegisterService<T>(T service)
        {
            lock (services)
                services[typeof(T)] = () => service;
        }

        public static void RegisterServiceFactory<T>(Func<T> factory)
        {
            lock (services)
                services[typeof(T)] = () => factory();
        }

        /// <summary>
        /// The registered service, or null when the application registered none.
        /// </summary>
        public static T GetService<T>()
        {
            Func<object> factory;
            lock (services)
                services.TryGetValue(typeof(T), out factory);
            return factory == null ? default(T) : (T)factory();
        }
    }
}
