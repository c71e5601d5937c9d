using System.Threading.Tasks;

namespace Dorlavex.Cloud.Infrastructure
{
    /// <summary>
    /// Creates a DNS service with credentials for the current user.
    /// </summary>
    public interface IDnsServiceFactory
    {
        Task<IDnsService> CreateAsync();
    }
}
