using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dorlavex.Master.Contexts;
using Shared.Extensions;

namespace Dorlavex.Master.DataProvenance;

public class DependencyGraphMermaidRenderer : IDependencyGraphRenderer<string>
{
	public DependencyGraphMermaidRenderer(ISourceContext sourceContext)
	{
		this.SourceContext = sourceContext;
	}

	private ISourceContext SourceContext { get; }

	public string Render(Graph<Dependency> graph)
	{
		var b = new StringBuilder();
		b.AppendLine("%% visit https://mermaid.live/ to render this string");
		b.AppendLine("flowchart TD");

		// first, group sync items and views by their source.
		var groups = graph.Nodes.Where(node =>
				node.Value.NodeType == DependencyNodeType.SyncItem ||
				node.Value.NodeType == DependencyNodeType.SyncView)
			.GroupBy(node => (node.Value.ExtraData as ExtraSourceMemberData)?.SourceID);

		// then, subgraph those groups per source.
		foreach (var group in groups)
			if (group.Key is { } sourceID)
			{
				// if sourceID == null, this is not a source item/view.
				var sourceName = this.SourceContext.GetByID(sourceID)?.Name;
				// Source names go through EscapeName, so a missing source renders as an empty
				// quoted label.
				b.AppendLine($@"	subgraph source-{sourceID} [{EscapeName(sourceName)}]");
				// Only groups with a source ID are emitted here; nodes whose ExtraData is not
				// source data fall out of any subgraph.
				foreach (var node in group) b.AppendLine("		" + RenderNode(node));
				b.AppendLine($"	end");
			}

		// lastly, render all other items/views not part of a source.
		foreach (var node in graph.Nodes.Where(node =>
					 node.Value.NodeType != DependencyNodeType.SyncItem &&
					 node.Value.NodeType != DependencyNodeType.SyncView))
			b.AppendLine(RenderNode(node));

		// finally, render all relations/edges.
		foreach (var relation in graph.Edges)
			b.AppendLine($"	{NodeId(relation.Key)} --> {NodeId(relation.Value)}");

		return b.ToString();
	}

	private static string RenderNode(KeyValuePair<int, Dependency> node)
	{
		var (left, right) = GetNodeShape(node.Value.NodeType);
		// Nodes are keyed by the graph key, which is also what edges refer to, so both must use
		// the same key.
		return $"	{NodeId(node.Key)}{left}{EscapeName(GetNodeName(node.Value))}{right}";
	}

	private static string NodeId(int key)
	{
		// A negative key would put two dashes in a row, so its sign is written as a letter.
		return key < 0 ? $"node-n{-(long)key}" : $"node-{key}";
	}

	private static string GetNodeName(Dependency node)
	{
		if (node.NodeType == DependencyNodeType.UnknownSql)
		{
			// Assumes UnknownSql nodes always carry ExtraUnknownSqlObjectData, as
			// FromUnknownSqlObject builds them; any other payload throws here.
			var b = (ExtraUnknownSqlObjectData)node.ExtraData;
			return $"{b.Schema.QuoteIdentifier()}.{node.Name.QuoteIdentifier()}";
		}

		return node.Name;
	}

	private static string EscapeName(string name)
	{
		// Double quotes inside a label would end the quoted text, so they are replaced with an
		// entity.
		return "\"" + (name ?? string.Empty).Replace("\"", "&quot;") + "\"";
	}

	private static (string, string) GetNodeShape(DependencyNodeType nodeType)
	{
		return nodeType switch
		{
			DependencyNodeType.Database => ("[(", ")]"),
			DependencyNodeType.SyncItem => ("(", ")"),
			DependencyNodeType.SyncView => (">", "]"),
			_ => ("[/", "/]"),
		};
	}
}
