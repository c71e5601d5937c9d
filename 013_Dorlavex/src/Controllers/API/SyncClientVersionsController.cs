/*
 * Reports sync clients whose version is older than a floor worked out from this server's own
 * assembly version. GetUnsupportedVersions checks read access and gets the floor from
 * GetMinSupportedVersion. It then groups the last seven days of finished source logs from the
 * named sync clients by source, version, name and host. It keeps every group whose version is
 * below the floor or cannot be parsed. Each returned row carries the group's latest end date and
 * its number of logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using NLog;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Models.Swagger;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/sync-client-usage")]
    [SwaggerDocumentationVersion(SwaggerApiVersion.Internal | SwaggerApiVersion.Public)]
    public class SyncClientVersionsController : BaseApiController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Only logs whose ClientName equals one of these entries are counted.
        /// </summary>
        private static readonly List<string> syncClientNames = new List<string>
        {
            "Sync",
            "SyncCLI",
            "DorlavexSync",
            "DorlavexSyncCLI"
        };

        public SyncClientVersionsController
            (IAllSourcesAuthoriser sourceAuthoriserContext, ISyncEntities syncEntities)
        {
            this.SourceAuthoriserContext = sourceAuthoriserContext;
            this.SyncEntities = syncEntities;
        }

        private IAllSourcesAuthoriser SourceAuthoriserContext { get; }
        private ISyncEntities SyncEntities { get; }

        // GET api/sync-client-usage/unsupported-versions
        [HttpGet]
        [Route("unsupported-versions")]
        public List<SyncClientUsageDto> GetUnsupportedVersions()
        {
            // Runs first, so the access check happens before any source logs are queried.
            this.SourceAuthoriserContext.AuthoriseRead();

            // The floor comes from the version of the assembly that holds this controller, so it
            // moves with each server build.
            var minSupportedVersion = GetMinSupportedVersion(typeof(SyncClientVersionsController).Assembly.GetName().Version.ToString());

            List<SyncClientUsageDto> clientsWithUnsupportedVersion;
            // Limit to last week due the huge amount of SourceLogs
            var sourceLogWindowDate = DateTime.UtcNow.Add(new TimeSpan(-7, 0, 0, 0));

            // Yields one row per distinct source, version, name and host. The cast of EndDate to
            // DateTime relies on the EndDate != null filter above, and Count is the number of
            // finished logs in the window for that group.
            var sourceLogs = this.SyncEntities.EFSourceLogs
                .Where(sourceLog => sourceLog.EndDate != null && sourceLog.StartDate > sourceLogWindowDate &&
                                    syncClientNames.Contains(sourceLog.ClientName))
                .GroupBy(sourceLog => new
                {
                    sourceLog.SourceID,
                    sourceLog.ClientVersion,
                    sourceLog.ClientName,
                    sourceLog.ClientHostname
                }).Select(grouping => new SyncClientUsageDto
                {
                    SourceID = grouping.Key.SourceID,
                    ClientName = grouping.Key.ClientName,
                    ClientVersion = grouping.Key.ClientVersion,
                    ClientHostname = grouping.Key.ClientHostname,
                    LatestUsage = (DateTime)grouping.OrderByDescending(x => x.EndDate).FirstOrDefault().EndDate,
                    Count = grouping.Count()
                });

            clientsWithUnsupportedVersion = new List<SyncClientUsageDto>();
            foreach (var client in sourceLogs)
            {
                // TryParse needs at least major.minor, so a value such as "5", an empty string or
                // null falls to the else branch.
                if (Version.TryParse(client.ClientVersion, out var clientVersion))
                {
                    if (clientVersion.CompareTo(minSupportedVersion) == -1)
                    {
                        clientsWithUnsupportedVersion.Add(client);
                    }
                }
                else
                {
                    Logger.Warn(
                        "Client {client.name} has a version of {client.version} which failed parsing.",
                        client.ClientName, client.ClientVersion);
                    // A version that cannot be parsed is logged and then reported as unsupported.
                    clientsWithUnsupportedVersion.Add(client);
                }
            }

            Logger.Info("Found {count} source logs that match criteria", clientsWithUnsupportedVersion.Count());

            return clientsWithUnsupportedVersion;
        }

        public static Version GetMinSupportedVersion(string coreVersion)
        {
            var reference = new Version(coreVersion);
            var minMinor = reference.Minor - 3;
            var minMajor = reference.Major;
            if (reference.Minor <= 3)
            {
                minMajor = reference.Major - 1;
                minMinor = 12 - (3 - reference.Minor);
            }
            return new Version(minMajor, minMinor, 0, 0);
        }
    }

}
