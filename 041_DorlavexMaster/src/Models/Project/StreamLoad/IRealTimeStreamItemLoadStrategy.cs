/*
 * Adds a read-only sequence predicate string to internal item loading.
 */
namespace Dorlavex.Master.Models.Project.StreamLoad
{
	internal interface IRealTimeStreamItemLoadStrategy : IInternalStreamItemLoadStrategy
	{
		string SequencePredicate { get; }
	}
}
