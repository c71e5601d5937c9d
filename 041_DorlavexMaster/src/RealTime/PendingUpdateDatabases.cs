/*
 * Lists the real-time databases whose project uses a given item, pairing each database with the
 * streams that use that item. Enumeration is lazy through yield, and each new enumeration asks the
 * repository again. For each database it reads the project from the metadata, filters the streams
 * and returns a PendingUpdateDatabase. A database is skipped when it stores no project, when no
 * stream uses the item, or when loading throws; failures are logged and the remaining databases
 * are still enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using NLog;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Json;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.RealTime
{
    internal class PendingUpdateDatabases : IEnumerable<PendingUpdateDatabase>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public PendingUpdateDatabases(int realTimeItemID, IDatabaseRepository databaseRepository, IDatabaseMetadataProvider databaseMetadataProvider)
        {
            RealTimeItemID = realTimeItemID;
            DatabaseRepository = databaseRepository ?? throw new ArgumentNullException(nameof(databaseRepository));
            DatabaseMetadataProvider = databaseMetadataProvider ?? throw new ArgumentNullException(nameof(databaseMetadataProvider));
        }

        private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private int RealTimeItemID { get; }

        public IEnumerator<PendingUpdateDatabase> GetEnumerator()
        {
            foreach (var database in DatabaseRepository.GetAllRealTimeDatabases())
            {
                Models.Project.Project project;
                IList<Models.Project.Stream> streams;
                try
                {
                    project = GetDatabaseProject(database.ID);
                    // If the metadata has no usable "ProjectVersion" option, the project is null
                    // and the database is passed over without logging.
                    if (project == null) continue;
                    streams = project.GetStreamsUsingItem(RealTimeItemID);
                    if (streams.Count == 0) continue;
                }
                catch (Exception e)
                {
                    // Catching here keeps one unreadable project from ending the enumeration for
                    // every other database; the log names the database by its title.
                    Logger.Error(e, "[Real Time Error] Error retrieving project and streams for database {databaseName} to update.", database.Title);
                    continue;
                }

                yield return new PendingUpdateDatabase(database, project, streams);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Models.Project.Project GetDatabaseProject(int databaseID)
        {
            // A missing key leaves projectVersion null, and blank or whitespace-only text also
            // counts as absent; only non-blank text is parsed as a Project.
            DatabaseMetadataProvider.GetMetadata(databaseID).Options.TryGetValue("ProjectVersion", out var projectVersion);
            if (!string.IsNullOrWhiteSpace(projectVersion))
            {
                return JsonConvert.DeserializeObject<Models.Project.Project>(projectVersion, new JsonSerializerSettings
                {
                    ContractResolver = BuiltProjectContractResolver.Instance,
                });
            }

            return null;
        }
    }
}
