/*
 * Resolves the SQL Server name for a tenant. Outside the cloud it is the local machine name. In
 * the cloud it is looked up from the organisation's subdomain in the cloud database, and the
 * result is held in a process-wide cache for one hour.
 */
using System;
using System.Runtime.Caching;
using CSharpFunctionalExtensions;
using Dorlavex.Cloud;
using Dorlavex.Cloud.Contexts;
using Dorlavex.Cloud.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Shared.App;
using Shared.Web.App;

namespace Dorlavex.ETL.Interfacing
{
    internal class CloudSqlServerAPI : ICloudSqlServerAPI
    {
        public CloudSqlServerAPI(IIsCloudy isCloudy, IApplicationConfiguration applicationConfig)
        {
            IsCloudy = isCloudy;
            ApplicationConfig = applicationConfig;
        }

        private IApplicationConfiguration ApplicationConfig { get; }
        private IIsCloudy IsCloudy { get; }

        public string GetSqlServer(Maybe<Subdomain> maybeSubdomain)
        {
            if(!IsCloudy.Is)
            {
                // No subdomain is needed in this case, so an empty Maybe is allowed.
                return Environment.MachineName;
            }

            // In the cloud an empty Maybe throws here.
            var subdomain = maybeSubdomain.GetValueOrThrow();
            var cachedServer = s_memoryCache.Get(subdomain) as string;
            if(cachedServer != null)
            {
                return cachedServer;
            }

            using(var context = new CloudContext(ApplicationConfig.DorlavexCloudConnectionString.ConnectionString))
            {
                var subdomainId = context.Organisations.GetBySubdomain(subdomain).SqlServerID.Value;
                var sqlServer = context.SqlServers.GetByID(subdomainId);

                // The absolute expiry makes a changed server assignment visible within an hour at
                // most.
                s_memoryCache.Set(new CacheItem(subdomain, sqlServer.Server), new CacheItemPolicy
                {
                    AbsoluteExpiration = DateTimeOffset.UtcNow.AddHours(1)
                });

                return sqlServer.Server;
            }
        }

        /// <summary>
        /// Static, so every instance shares one cache keyed by subdomain.
        /// </summary>
        static readonly MemoryCache s_memoryCache = new MemoryCache(nameof(CloudSqlServerAPI));
    }
}
