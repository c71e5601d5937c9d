namespace Dorlavex.Master.DataProvenance;

public class DependencyGraphOptions
{
	/// <summary>
	/// The number of levels traversed when building the dependency graph.<br/>
	/// Set to -1 to have no limit.
	/// </summary>
	public int MaxDistance { get; set; } = -1;
}
