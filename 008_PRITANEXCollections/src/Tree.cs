/*
 * Holds a keyed tree in which every node, root included, is registered in one key-to-node
 * dictionary. Lookups by key skip traversal, while Parent and Children links serve walks up and
 * down the tree. Instances come only from the two static Create methods. One links flat items by
 * their parent keys, starting from a given root key; the other recurses from a root value through
 * a child callback. Traversals yield values lazily, AsResource rebuilds the structure as another
 * type, and the extension class forwards to these members.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRITANEX.Collections
{
	public class Tree<K, V>
	{
		#region Nested classes

		/// <summary>
		/// Children may be null for a leaf, so every reader checks it before iterating.
		/// </summary>
		private class TreeNode
		{
			public K Key;
			public V Value;
			public TreeNode Parent;
			public List<TreeNode> Children;
		}

		#endregion

		#region Create functions

		/// <summary>
		/// Each item becomes a node keyed by getKey, and the nodes are grouped by getParent.
		/// BuildTree then links them downward from the root node. Items whose parent chain never
		/// reaches rootKey get no Parent link and are never reached from the root.
		/// </summary>
		public static Tree<K, V> Create<T>(IEnumerable<T> items, Func<T, K> getKey, Func<T, K> getParent,
			Func<T, V> getValue, K rootKey, V rootValue)
		{
			var newTree = new Tree<K, V>();
			var index = items.Index(getParent, o => newTree.MakeNode(getKey(o), getValue(o)));
			newTree.rootNode = newTree.MakeNode(rootKey, rootValue);
			newTree.BuildTree(newTree.rootNode, index);
			return newTree;
		}

		/// <summary>
		/// Builds depth-first from the root value; ToList forces the lazy MakeNodes iterator so
		/// every descendant is created and indexed before returning, and leaves get an empty
		/// Children list.
		/// </summary>
		public static Tree<K, V> Create(V root, Func<V, K> getKey, Func<V, IEnumerable<V>> getChildren)
		{
			var newTree = new Tree<K, V>();
			newTree.rootNode = newTree.MakeNode(getKey(root), root);
			newTree.rootNode.Children = newTree.MakeNodes(newTree.rootNode, getKey, getChildren).ToList();
			return newTree;
		}

		#endregion

		#region Private fields and methods

		private TreeNode rootNode;
		/// <summary>
		/// Holds the root too, which Keys and Values filter back out.
		/// </summary>
		private Dictionary<K, TreeNode> nodeIndex = new Dictionary<K, TreeNode>();

		/// <summary>
		/// Private so trees come only from Create, which always sets rootNode before returning.
		/// </summary>
		private Tree() { }

		#endregion

		#region Public Tree interface: properties and methods

		public V Root
		{
			get { return rootNode.Value; }
			set { rootNode.Value = value; }
		}

		/// <summary>
		/// An unknown key throws KeyNotFoundException from the dictionary; the root's key is
		/// accepted here.
		/// </summary>
		public V this[K key]
		{
			get { return nodeIndex[key].Value; }
			set { nodeIndex[key].Value = value; }
		}

		/// <summary>
		/// The parent is checked before MakeNode, so a missing parent leaves the index unchanged,
		/// while a key already present throws ArgumentException from the dictionary.
		/// </summary>
		public void Add(K parent, K key, V value)
		{
			TreeNode parentNode;
			if (!nodeIndex.TryGetValue(parent, out parentNode))
				throw new ArgumentException("Parent not in tree.");
			var node = MakeNode(key, value);
			node.Parent = parentNode;
			if (parentNode.Children == null)
				parentNode.Children = new List<TreeNode>();
			parentNode.Children.Add(node);
		}

		public bool TryGetValue(K key, out V value)
		{
			TreeNode n;
			if (nodeIndex.TryGetValue(key, out n))
			{
				value = n.Value;
				return true;
			}
			value = default(V);
			return false;
		}

		public bool ContainsKey(K key)
		{
			return nodeIndex.ContainsKey(key);
		}

		/// <summary>
		/// The root is excluded by Equals on its key, and the order follows the dictionary, not the
		/// tree.
		/// </summary>
		public IEnumerable<K> Keys
		{
			get 
			{
				foreach (var key in nodeIndex.Keys)
					if (!key.Equals(rootNode.Key))
						yield return key;
			}
		}

		public IEnumerable<V> Values
		{
			get 
			{
				foreach (var node in nodeIndex.Values)
					if (!node.Key.Equals(rootNode.Key))
						yield return node.Value;
			}
		}

		/// <summary>
		/// Pre-order and depth-first, so each child is yielded before its own subtree. An unknown
		/// key yields nothing instead of throwing, and no lookup happens until enumeration starts.
		/// </summary>
		public IEnumerable<V> GetDescendants(K key, bool includeSelf)
		{
			TreeNode node;
			if (nodeIndex.TryGetValue(key, out node))
			{
				if (includeSelf)
					yield return node.Value;
				foreach (var value in EnumerateDescendants(node))
					yield return value;
			}
		}

		private IEnumerable<V> EnumerateDescendants(TreeNode node)
		{
			if (!object.ReferenceEquals(node.Children,null))
			{
				foreach (var child in node.Children)
				{
					yield return child.Value;
					foreach (var grandchild in EnumerateDescendants(child))
						yield return grandchild;
				}
			}
		}

		/// <summary>
		/// Not an iterator, so an unknown key throws ArgumentOutOfRangeException at the call,
		/// unlike GetDescendants; only direct children are returned.
		/// </summary>
		public IEnumerable<KeyValuePair<K, V>> GetChildren(K key)
		{
			TreeNode node;
			if (nodeIndex.TryGetValue(key, out node))
			{
				if (node.Children != null)
					return node.Children.Select(n => new KeyValuePair<K, V>(n.Key, n.Value));
				else
					return new KeyValuePair<K, V>[] { /* no children, return empty list */ };
			}
			else
				throw new ArgumentOutOfRangeException("key");
		}

		/// <summary>
		/// Walks Parent links upward, nearest first, and always stops before the root.
		/// </summary>
		public IEnumerable<V> GetAncestors(K key, bool includeSelf)
		{
			return GetAncestors(key, includeSelf, false);
		}

		private IEnumerable<V> GetAncestors(K key, bool includeSelf, bool includeRoot)
		{
			TreeNode node;
			if (nodeIndex.TryGetValue(key, out node))
			{
				if (!includeSelf)
					node = node.Parent;
				// The root has a null Parent, so the loop also ends there when includeRoot is
				// true.
				while (node != null && (includeRoot || !object.ReferenceEquals(node, rootNode)))
				{
					yield return node.Value;
					node = node.Parent;
				}
			}
		}

		/// <summary>
		/// Reverses the upward walk into root-first order. With root R, child A and grandchild B,
		/// GetPath(B, true, true) yields R, A, B, while GetPath(B, false, false) yields only A.
		/// </summary>
		public IEnumerable<V> GetPath(K key, bool includeSelf, bool includeRoot)
		{
			var values = new List<V>(GetAncestors(key, includeSelf, includeRoot));
			for (int i = values.Count-1; i >= 0; i--)
				yield return values[i];
		}

		#endregion

		#region Private tree building methods, used by Create

		/// <summary>
		/// Every node passes through here, making this the one place keys enter nodeIndex and
		/// duplicates are rejected.
		/// </summary>
		private TreeNode MakeNode(K key, V value)
		{
			var newNode = new TreeNode() { Key = key, Value = value };
			nodeIndex.Add(key, newNode);
			return newNode;
		}

		private IEnumerable<TreeNode> MakeNodes(TreeNode current, Func<V,K> getKey, Func<V,IEnumerable<V>> getChildren)
		{
			IEnumerable<V> children = getChildren(current.Value);
			if (children != null)
				foreach (var child in children)
				{
					var childNode = MakeNode(getKey(child), child);
					childNode.Parent = current;
					childNode.Children = MakeNodes(childNode, getKey, getChildren).ToList();
					yield return childNode;
				}
		}

		/// <summary>
		/// Attaches the list grouped under current's key as its children and recurses; a node with
		/// no entry keeps Children null.
		/// </summary>
		private void BuildTree(TreeNode current, ListDictionary<K,TreeNode> index)
		{
			List<TreeNode> children;
			if (index.TryGetValue(current.Key, out children))
			{
				current.Children = children;
				foreach (var child in children)
				{
					child.Parent = current;
					BuildTree(child, index);
				}
			}
		}

		#endregion

		#region Tree conversion (AsResource methods)

		public R AsResource<R>(Func<V, R> newResource, Action<R, R[]> setChildrenList)
		{
			return AsResource<R>(rootNode, newResource, setChildrenList);
		}

		/// <summary>
		/// Creates the parent's resource first, converts children recursively in order, then passes
		/// them as an array, empty for a leaf.
		/// </summary>
		private R AsResource<R>(TreeNode node, Func<V, R> newResource, Action<R, R[]> setChildrenList)
		{
			R r = newResource(node.Value);
			List<R> resourceChildren = new List<R>();
			if (node.Children != null)
			{
				foreach (var child in node.Children)
					resourceChildren.Add(AsResource<R>(child, newResource, setChildrenList));
			}
			setChildrenList(r, resourceChildren.ToArray());
			return r;
		}

		#endregion
	}

	public static class TreeExtensions
	{
		/// <summary>
		/// The root value is default(V).
		/// </summary>
		public static Tree<K,V> AsTree<K,V,T>(this IEnumerable<T> list, Func<T,K> getKey, Func<T,K> getParent,
            Func<T, V> getValue, K rootKey)
		{
			return Tree<K, V>.Create<T>(list, getKey, getParent, getValue, rootKey, default(V));
		}

        public static Tree<K, V> AsTree<K, V, T>(this IEnumerable<T> list, Func<T, K> getKey, Func<T, K> getParent,
           Func<T, V> getValue, K rootKey, V rootValue)
        {
            return Tree<K, V>.Create<T>(list, getKey, getParent, getValue, rootKey, rootValue);
        }

        public static R TreeAsResource<K, V, R>(this Tree<K, V> tree, Func<V, R> newResource, Action<R, R[]> setChildrenList)
        {
            return tree.AsResource<R>(newResource, setChildrenList);
        }
    }
}
