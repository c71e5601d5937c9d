/*
 * Bundles the all-sources and single-source authorisers so one injected dependency supplies both;
 * it only holds the two instances it is given.
 */
namespace Dorlavex.Master.Contexts.SyncSource.Authorisation
{
    public class SourceAuthoriserContext : ISourceAuthoriserContext
    {
        public SourceAuthoriserContext(IAllSourcesAuthoriser allSourcesAuthoriser, ISingleSourceAuthoriser singleSourceAuthoriser)
        {
            AllSourcesAuthoriser = allSourcesAuthoriser;
            SingleSourceAuthoriser = singleSourceAuthoriser;
        }

        public IAllSourcesAuthoriser AllSourcesAuthoriser { get; }
        public ISingleSourceAuthoriser SingleSourceAuthoriser { get; }
    }
}
