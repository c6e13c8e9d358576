using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif {
    /// <summary>
    /// The query/include tree of one query context: the root holds the requested resource nodes, each node its
    /// included resources. Current is the node whose handler is running; filters and queries are looked up from it.
    /// </summary>
    public class ViewFilter {
        private readonly Stack<ViewFilterNode> pushed = new Stack<ViewFilterNode>();

        public ViewFilter() {
            Clear();
        }

        public ViewFilterNode Root { get; private set; }

        public ViewFilterNode Current { get; set; }

        public void Clear() {
            Root = new ViewFilterNode();
            Current = Root;
            pushed.Clear();
        }

        private static bool IsSameResource(ViewFilterNode node, object handler) {
            return node != null && node.EntityHandler != null && node.EntityHandler.GetType() == handler.GetType();
        }

        private ViewFilterNode FindNext(object handler) {
            if (Current == null || Current.Next == null) return null;
            foreach (var node in Current.Next)
                if (IsSameResource(node, handler)) return node;
            return null;
        }

        private static ViewFilterNode FindAnywhere(ViewFilterNode node, object handler) {
            if (node.Next == null) return null;
            foreach (var next in node.Next) {
                var found = IsSameResource(next, handler) ? next : FindAnywhere(next, handler);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>The query of the included resource of the handler's kind below the current node, or null.</summary>
        public EntityHandler<E, R, F>.EntityQuery TryGetQuery<E, R, F>(EntityHandler<E, R, F> handler) where R : class where F : ResourceFilter, new() {
            var node = FindNext(handler);
            // Schedule details asked for anywhere in the request hold for each planned schedule of it (056 and 057
            // include them on the employment's schedules and read the memberships' interval types).
            if (node == null && handler is PlannedScheduleDetailsEntityHandler) node = FindAnywhere(Root, handler);
            if (node == null) return null;

            var current = Current;
            try {
                Current = node;
                var query = ((EntityHandler<E, R, F>)node.EntityHandler).GetQuery();
                if (query != null) query.SetViewFilter(node);
                return query;
            } finally {
                Current = current;
            }
        }

        /// <summary>The filter of the nearest node of the handler's kind from the current node up; the handler's own (empty) filter when there is none.</summary>
        public F GetFilter<E, R, F>(EntityHandler<E, R, F> handler) where R : class where F : ResourceFilter, new() {
            return GetFilterAt(handler, 0);
        }

        /// <summary>The filter of the index:th node (0 = nearest) of the handler's kind from the current node up.</summary>
        public F GetFilterAt<E, R, F>(EntityHandler<E, R, F> handler, int index) where R : class where F : ResourceFilter, new() {
            for (var node = Current; node != null; node = node.Previous) {
                if (IsSameResource(node, handler)) {
                    if (index == 0) return (F)node.EntityHandler.Filter;
                    index--;
                }
            }
            return handler.Filter;
        }

        /// <summary>True when the node above the current one is of the handler's kind.</summary>
        public bool PreviousIs<E, R, F>(EntityHandler<E, R, F> handler) where R : class where F : ResourceFilter, new() {
            return Current != null && IsSameResource(Current.Previous, handler);
        }

        /// <summary>Makes the handler's node current (a new node below the current one when the handler has none).</summary>
        public void Push(IEntityHandler handler) {
            pushed.Push(Current);
            if (Current != null && ReferenceEquals(Current.EntityHandler, handler)) return;

            ViewFilterNode node = null;
            if (Current != null && Current.Next != null)
                foreach (var next in Current.Next)
                    if (ReferenceEquals(next.EntityHandler, handler)) node = next;

            Current = node ?? new ViewFilterNode { Previous = Current, EntityHandler = handler };
        }

        public void Pop(IEntityHandler handler) {
            if (pushed.Count > 0) Current = pushed.Pop();
        }

        /// <summary>Runs the action on the handler, filtered by the expression, with the handler's node current.</summary>
        public T GetHandler<E, R, F, T>(EntityHandler<E, R, F> handler, Func<EntityHandler<E, R, F>, T> action, ResourceFilter<F> filter) where R : class where F : ResourceFilter, new() {
            if (filter != null) {
                var expression = filter(handler.Filter);
                if (expression != null) handler.Filter.AssignFromExpression(expression);
            }

            Push(handler);
            try {
                return action(handler);
            } finally {
                Pop(handler);
            }
        }
    }
}
