/*
 * Builds a connection string provider for a subdomain by passing Cloudy.Is and the subdomain to
 * the app context's default factory.
 */
using Shared.App;
using Dorlavex.Models.Master;

namespace Dorlavex.Models.Hangfire
{
    public class ConnectionStringProviderFactory: IConnectionStringProviderFactory
    {
        public IConnectionStringProvider Create(string subdomain)
        {
            return global::Dorlavex.AppContext.CreateDefaultConnectionStringProvider(Cloudy.Is, subdomain);
        }
    }
}
