using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// Base for subdomain providers: holds whether the application is on the cloud, and a subdomain
    /// that derived providers set once they have worked it out.
    /// </summary>
    public abstract class AbstractSubdomainProvider : ISubdomainProvider
    {
        protected AbstractSubdomainProvider(IIsCloudy isCloudy)
        {
            IsCloudy = isCloudy;
        }

        protected IIsCloudy IsCloudy { get; }

        public virtual Subdomain Subdomain { get; protected set; }
    }
}
