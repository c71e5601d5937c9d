using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Shared.Extensions;

namespace Dorlavex.Master.DataProvenance
{
	/// <summary>
	/// Directed Acyclic Graph (https://en.wikipedia.org/wiki/Directed_acyclic_graph).
	/// </summary>
	/// <typeparam name="T">Type of node; should implement equals operator</typeparam>
	public class Graph<T>
	{
		/// <summary>
		/// Each access builds a new, separate graph, so callers can add to it without touching any
		/// other graph.
		/// </summary>
		public static Graph<T> Empty => new Graph<T>();

		//  hashcodes of items should be unique within a version
		private readonly Dictionary<int, T> _nodes = new Dictionary<int, T>();
		/// <summary>
		/// Edges store node keys (hash codes) as source -&gt; destination pairs; a pair may name a
		/// key that was never added as a node.
		/// </summary>
		private readonly IList<KeyValuePair<int, int>> _edges = new List<KeyValuePair<int, int>>();

		public void AddNode(T node)
		{
			if (!HasNode(node))
			{
				// Nodes are keyed by hash code, so two distinct nodes with equal hash codes
				// collide and the second one is silently dropped.
				_nodes.Add(node.GetHashCode(), node);
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no node has this key, for example for an edge
		/// whose end was never added as a node.
		/// </summary>
		public T GetByKeyOrThrow(int key) => _nodes.First(node => node.Key == key).Value;

		public IEnumerable<T> GetDirectDescendentsByKey(int key) =>
			_edges
				.Where(kv => kv.Key == key)
				.Select(kv => kv.Value)
				.Select(GetByKeyOrThrow);

		public IEnumerable<T> GetDirectAncestorsByKey(int key) =>
			_edges
				.Where(kv => kv.Value == key)
				.Select(kv => kv.Key)
				.Select(GetByKeyOrThrow);

		public bool HasNode(T node) => _nodes.ContainsKey(node.GetHashCode());

		/// <summary>
		/// Create a directed edge (a relationship) between whereUsed and uses
		/// </summary>
		/// <param name="sourceNode"></param>
		/// <param name="destNode"></param>
		public void AddEdge(T sourceNode, T destNode)
		{
			// Duplicate edges are skipped by value comparison of the key pair; this is a linear
			// scan over all edges.
			var kvPair = new KeyValuePair<int, int>(sourceNode.GetHashCode(), destNode.GetHashCode());
			if (!_edges.Contains(kvPair))
			{
				_edges.Add(kvPair);
			}
		}

		public void Append(Graph<T> other)
		{
			if (other == null)
			{
				throw new ArgumentNullException(nameof(other));
			}

			//	We don't care about list order here, we only use absense/presense of key when comparing objects

			foreach (var node in other._nodes)
			{
				// Node and edge merging keeps one copy per key, so appending a graph that shares
				// nodes with this one adds nothing twice.
				_nodes.AddUnique(node);
			}

			foreach (var edge in other._edges)
			{
				_edges.AddUnique(edge);
			}
		}

		[JsonProperty(PropertyName = "nodes")]
		public ReadOnlyCollection<KeyValuePair<int, T>> Nodes =>
			new ReadOnlyCollection<KeyValuePair<int, T>>(_nodes.ToList());

		[JsonProperty(PropertyName = "edges")]
		public ReadOnlyCollection<KeyValuePair<int, int>> Edges => new ReadOnlyCollection<KeyValuePair<int, int>>(_edges);
	}
}
