using System;
using System.Web.Configuration;
using Dorlavex.Cloud;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Identity;
using Shared.App;
using Shared.App.Session;

namespace Dorlavex.App
{
    /// <summary>
    ///     Provides the correct url for a cloud instance
    /// </summary>
    public class CloudApplicationUrlProvider : IApplicationUrlProvider
    {
        private readonly ICurrentSession _currentSession;

        private readonly Lazy<string> _lazyApplicationUrl;

        public CloudApplicationUrlProvider(ICurrentSession currentSession)
        {
            _currentSession = currentSession;
            // The URL is resolved on first use and then kept for the life of this instance, so
            // later changes to the session subdomain are not seen.
            _lazyApplicationUrl = new Lazy<string>(BuildApplicationUrlUrl);
        }

        /// <inheritdoc />
        public string ApplicationUrl => _lazyApplicationUrl.Value;

        private string BuildApplicationUrlUrl()
        {
            // Reads the subdomain from the current session and the DorlavexCloud connection string
            // from web.config, then asks the cloud context for the public address.
            var subdomain = Subdomain.Create(_currentSession.Subdomain);
            var cloudContext = new CloudContext(WebConfigurationManager.ConnectionStrings["DorlavexCloud"].ConnectionString);
            return cloudContext.PublicDorlavexUrl(subdomain);
        }
    }
}
