/*
 * Holds one database edit request: the target database id, a project version and the edit commands
 * to apply. Each is set once in the constructor and exposed read-only.
 */
using System.Collections.Generic;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Databases.Edit.Commands;

namespace Dorlavex.Master.Databases.Edit
{
    public class EditDatabaseRequest
    {
        public EditDatabaseRequest(DatabaseId databaseId, VersionNumber projectVersion, IEnumerable<IEditCommand> commands)
        {
            DatabaseId = databaseId;
            ProjectVersion = projectVersion;
            Commands = commands;
        }

        public DatabaseId DatabaseId { get; }

        public VersionNumber ProjectVersion { get; }

        public IEnumerable<IEditCommand> Commands { get; }
    }
}
