/*
 * Request object whose result type is QueryXml. It carries the database ID, the database and user
 * metadata, the database settings, the user's measure formatting and the user profile, and has no
 * logic of its own.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.Settings;
using Dorlavex.Models.Master;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.DefaultQueries
{
    public class DefaultQueryQuery : IQuery<QueryXml>
    {
        public int DatabaseID { get; set; }
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public SettingsManager<Setting> DatabaseSettings { get; set; }
        public UserDatabaseMetadata UserDatabaseMetadata { get; set; }
        public ICollection<UserMeasureFormatting> UserMeasureFormatting { get; set; }
        public Profile UserProfile { get; set; }
    }
}
