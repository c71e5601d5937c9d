/*
 * Lists the databases a user is linked to as API metadata models, and can keep only finance
 * databases. The user's links come from the user-database repository, and each link is resolved to
 * its database record. Each record is then filtered by the query's type and converted by
 * SharedUserDatabaseMetaData, using the metadata cache and the statements service.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS;
using Dorlavex.Identity;
using Dorlavex.Models.API;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Shared.CQS;
using DatabaseMetadata = Dorlavex.Database.Metadata.DatabaseMetadata;
using Shared.Exceptions;
using Dorlavex.Master.Contexts;

namespace Dorlavex.Controllers.API.Users
{
    internal class ListUserDatabaseMetadata : IQueryHandler<ListUserDatabaseMetadataQuery, IEnumerable<ApiUserDatabaseMetadata>>
    {
        /// <summary>
        /// Dependencies are stored as given; nothing here checks them for null.
        /// </summary>
        internal ListUserDatabaseMetadata(IDatabaseMetadataCache cache, IUserDatabaseRepository userDatabases, IDatabaseRepository databases, StatementsService statementsService)
        {
            Cache = cache;
            UserDatabases = userDatabases;
            Databases = databases;
            StatementsService = statementsService;
        }

        private IDatabaseMetadataCache Cache { get; }

        private IDatabaseRepository Databases { get; }

        private StatementsService StatementsService { get; }

        private IUserDatabaseRepository UserDatabases { get; }

        public IEnumerable<ApiUserDatabaseMetadata> Handle(ListUserDatabaseMetadataQuery query)
        {
            // The LINQ chain is lazy: the repositories and the cache are called only when the
            // caller enumerates the result, and again on every enumeration. Example: a user linked
            // to three databases, queried with Type Finance, where one database is of finance
            // type, yields one model.
            var databases = UserDatabases
                .FindByUserID(UserId.From(query.UserId))
                .Select(userDatabase => Databases.GetByID(userDatabase.DatabaseID))
                .Where(database => SharedUserDatabaseMetaData.ShouldReturnDatabase(query.Type, database))
                .Select(db => SharedUserDatabaseMetaData.ConvertToApiModel(Cache, StatementsService, db));

            return databases;
        }
    }
}
