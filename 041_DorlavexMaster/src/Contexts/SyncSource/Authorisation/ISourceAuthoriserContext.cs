/*
 * Groups the all-sources and single-source authorisers behind one context.
 */
namespace Dorlavex.Master.Contexts.SyncSource.Authorisation
{
	public interface ISourceAuthoriserContext
	{
		IAllSourcesAuthoriser AllSourcesAuthoriser { get; }
		ISingleSourceAuthoriser SingleSourceAuthoriser { get; }
	}
}
