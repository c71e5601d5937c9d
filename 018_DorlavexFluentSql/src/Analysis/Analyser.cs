/*
 * Recursively visits every descendant of an element depth-first; overrides add per-node work.
 */
namespace Dorlavex.FluentSql.Analysis
{
	public abstract class Analyser
	{
		public virtual void Visit(ISQLElement sqlElement)
		{
			foreach (var child in sqlElement.Children)
			{
				Visit(child);
			}
		}
	}
}
