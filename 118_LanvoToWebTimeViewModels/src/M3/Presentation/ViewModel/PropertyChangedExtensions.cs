/*
 * Subscribes handlers to a model's PropertyChanged so that each handler gets the current value of
 * one property whenever that property, or all properties, change. RegisterPropertyChanged takes
 * the property as a lambda expression and reads its name with NameOf. It records the listener it
 * attaches in a per-model weak table, so that UnregisterPropertyChanged can later find and detach
 * that same listener. OnPropertyChanged goes by a name string and reflection and keeps no record,
 * so UnregisterPropertyChanged cannot remove what it attaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace M3.Presentation.ViewModel
{
    /// <summary>
    /// Calls a handler with a property's new value whenever the model raises its change; a null
    /// model registers nothing.
    /// </summary>
    public static class PropertyChangedExtensions
    {
        /// <summary>
        /// One registration. Name and Handler identify it for removal; Listener is the delegate
        /// actually attached to the model.
        /// </summary>
        private sealed class Subscription
        {
            public string Name;
            public Delegate Handler;
            public PropertyChangedEventHandler Listener;
        }

        /// <summary>
        /// Keyed weakly on the model, so a list lives only as long as its model. Each list is
        /// locked while it is changed or searched.
        /// </summary>
        private static readonly ConditionalWeakTable<INotifyPropertyChanged, List<Subscription>> subscriptions = new ConditionalWeakTable<INotifyPropertyChanged, List<Subscription>>();

        public static void RegisterPropertyChanged<TModel, TProperty>(this TModel model, Expression<Func<TModel, TProperty>> property, Action<TProperty> handler)
            where TModel : INotifyPropertyChanged
        {
            if (model == null)
                return;
            var name = NameOf(property);
            // Compiled once per registration. The listener calls it to read the value at the time
            // of each event.
            var getter = property.Compile();
            PropertyChangedEventHandler listener = (s, e) =>
            {
                // A null or empty property name means that all properties changed, so the handler
                // runs then as well.
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    handler(getter(model));
            };
            // The record is stored before the listener is attached to the model.
            var list = subscriptions.GetOrCreateValue(model);
            lock (list)
                list.Add(new Subscription { Name = name, Handler = handler, Listener = listener });
            model.PropertyChanged += listener;
        }

        /// <summary>
        /// Calls handler with the named property's new value (read by reflection) each time the model raises it.
        /// </summary>
        public static void OnPropertyChanged<TProperty>(this INotifyPropertyChanged model, string propertyName, Action<TProperty> handler)
        {
            if (model == null)
                return;
            // The property is looked up once, on the model's runtime type. The cast to TProperty
            // happens on every event.
            var property = model.GetType().GetProperty(propertyName);
            model.PropertyChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                    handler((TProperty)property.GetValue(model, null));
            };
        }

        public static void UnregisterPropertyChanged<TModel, TProperty>(this TModel model, Expression<Func<TModel, TProperty>> property, Action<TProperty> handler)
            where TModel : INotifyPropertyChanged
        {
            List<Subscription> list;
            if (model == null || !subscriptions.TryGetValue(model, out list))
                return;
            var name = NameOf(property);
            lock (list)
            {
                // Delegate equality needs the same method and the same target, so a handler made
                // by a new lambda does not match. Only the first matching record is removed, so a
                // handler registered twice needs two calls.
                var found = list.FindIndex(s => s.Name == name && Equals(s.Handler, handler));
                if (found < 0)
                    return;
                model.PropertyChanged -= list[found].Listener;
                list.RemoveAt(found);
            }
        }

        /// <summary>
        /// Example: m =&gt; m.Count gives "Count". m =&gt; (object)m.Count arrives wrapped in a
        /// conversion, which is unwrapped first. m =&gt; m.Owner.Name gives only the last member,
        /// "Name". A method call throws ArgumentException.
        /// </summary>
        private static string NameOf<TModel, TProperty>(Expression<Func<TModel, TProperty>> property)
        {
            var body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("Not a property: " + property, "property");
            return member.Member.Name;
        }
    }
}
