/*
 * Creates a connection string provider for a subdomain.
 */
using Shared.App;

namespace Dorlavex.Models.Hangfire
{
    public interface IConnectionStringProviderFactory
    {
        IConnectionStringProvider Create(string subdomain);
    }
}
