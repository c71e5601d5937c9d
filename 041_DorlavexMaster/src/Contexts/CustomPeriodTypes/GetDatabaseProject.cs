/*
 * Reads a database's metadata through the supplied delegate and parses its ProjectVersion option
 * into a Project.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using System;

namespace Dorlavex.Master.Contexts.CustomPeriodTypes
{
    internal class GetDatabaseProjectQuery : IQuery<Project>
    {
        public Models.Database Database { get; set; }
        public Func<Models.Database, DatabaseMetadata> GetDatabaseMetadata { get; set; }
    }

    internal class GetDatabaseProject : IQueryHandler<GetDatabaseProjectQuery, Project>
    {
        public Project Handle(GetDatabaseProjectQuery query)
        {
            try
            {
                var metadata = query.GetDatabaseMetadata(query.Database);

                return Project.FromString(metadata.Options["ProjectVersion"]);
            }
            catch(Exception)
            {
                // Any failure, whether in the delegate, the option lookup or the parse, yields
                // null, which GetDatabasesThatRequireSyncing treats as a database to skip.
                return null;
            }
        }
    }
}
