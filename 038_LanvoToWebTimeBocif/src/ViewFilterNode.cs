/*
 * Builds a tree of included resources, each node holding an entity handler, an optional filter
 * expression and links to its parent and children. Nodes are added directly from a handler with an
 * optional filter, or parsed from an include string where '|' separates paths, '/' goes one level
 * deeper, '+' adds siblings at one level and ';' passes parameters to a new handler.
 * AddResourceName reuses a child whose handler type already exists; AddNext always appends.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif {
    public class ViewFilterNode {
        public ViewFilterNode Previous { get; set; }
        public List<ViewFilterNode> Next { get; set; }
        public IEntityHandler EntityHandler { get; set; }
        public ResourceFilterExpression Filter { get; set; }

        public ViewFilterNode AddNext<E, R, F>(EntityHandler<E, R, F> entityHandler) where R : class where F : ResourceFilter, new() {
            return AddNext(entityHandler, null);
        }

        /// <summary>
        /// The filter is invoked with the handler's own Filter object; a non-null result is then
        /// written back into that same object by AssignFromExpression, so the handler's parameters
        /// match the stored expression.
        /// </summary>
        public ViewFilterNode AddNext<E, R, F>(EntityHandler<E, R, F> entityHandler, ResourceFilter<F> filter) where R : class where F : ResourceFilter, new() {
            if (Next == null) Next = new List<ViewFilterNode>();
            var next = new ViewFilterNode {
                Previous = this,
                EntityHandler = entityHandler,
                Filter = filter == null ? null : filter(entityHandler.Filter)
            };
            if (next.Filter != null) {
                // apply filter
                F parameters = entityHandler.Filter;
                parameters.AssignFromExpression(next.Filter);
            }
            Next.Add(next);
            return next;
        }

        public void AddFromString(string includes) {
            // Empty entries are dropped, so "a||b" adds the same paths as "a|b".
            if (!string.IsNullOrEmpty(includes)) foreach (string str in includes.Split(new [] { '|' }, StringSplitOptions.RemoveEmptyEntries)) AddPath(str);
        }

        private void AddPath(string path) {
            var node = this;
            foreach (var resName in path.Split(new [] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
                var names = resName.Split(new [] { '+' }, StringSplitOptions.RemoveEmptyEntries);
                // For "a/b+c/d", a is added under this node, b and c become children of a, and
                // since a '+' group does not move node, d is also added under a.
                if (names.Length == 1) node = node.AddResourceName(names[0]);
                else foreach (var name in names) node.AddResourceName(name);
            }
        }

        public ViewFilterNode AddResourceName(string name) {
            var resNames = new List<string>();
            if (name.Contains(";")) {
                resNames.AddRange(name.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            // "x;p1;p2" is looked up as resource x with parameters p1 and p2.
            if (resNames.Count > 1) {
                name = resNames[0];
                resNames.RemoveAt(0);
            }

            var res = Resource.GetByName(name);
            if (res == null) throw new ArgumentException(Localization.GetText(Texts.UnknownResource));
            var handler = res.Factory();
            if (Next == null) Next = new List<ViewFilterNode>();
            // find matching handler
            var node = Next.Where(n => n.EntityHandler.GetType() == handler.GetType()).FirstOrNull();
            if (node == null) {
                if (resNames.Count > 0) {
                    handler.ApplyParameters(resNames.ToArray());
                }
                node = new ViewFilterNode {
                    Previous = this,
                    EntityHandler = handler,
                    Filter = null
                };
                Next.Add(node);
            }
            return node;
        }
    }
}
