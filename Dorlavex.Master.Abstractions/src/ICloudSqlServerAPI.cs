using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// The name of the SQL server that hosts a tenant's databases (on premises: this machine).
    /// </summary>
    public interface ICloudSqlServerAPI
    {
        string GetSqlServer(Maybe<Subdomain> maybeSubdomain);
    }
}
