using Dorlavex.Identity;

namespace Shared.App.Session
{
    /// <summary>
    /// A subdomain given up front. As with the request's subdomain, there is none off the cloud.
    /// </summary>
    public class ExplicitSubdomainProvider : AbstractSubdomainProvider
    {
        public ExplicitSubdomainProvider(string subdomain, IIsCloudy isCloudy)
            : base(isCloudy)
        {
            Subdomain = isCloudy.Is ? Subdomain.Create(subdomain) : null;
        }
    }
}
