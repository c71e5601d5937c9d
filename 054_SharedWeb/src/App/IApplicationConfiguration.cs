/*
 * Abstraction over reading the cloud connection string settings from configuration.
 */
using System.Configuration;

namespace Shared.Web.App
{
    public interface IApplicationConfiguration
    {
        ConnectionStringSettings DorlavexCloudConnectionString { get; }
    }
}
