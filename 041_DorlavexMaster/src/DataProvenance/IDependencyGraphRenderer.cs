/*
 * Renders a Graph of Dependency into type T. The out modifier lets a renderer of a derived T be
 * used as one of a base T.
 */
namespace Dorlavex.Master.DataProvenance
{
	public interface IDependencyGraphRenderer<out T>
	{
		T Render(Graph<Dependency> graph);
	}
}
