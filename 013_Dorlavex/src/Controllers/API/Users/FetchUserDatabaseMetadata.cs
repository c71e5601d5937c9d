/*
 * Query handler that returns API metadata for a database only when a user-database link exists for
 * the requested user. It finds that link and loads the database by the link's database ID. It then
 * hands the database, together with the metadata cache and the statements service, to the shared
 * converter.
 */
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Extensions;
using Dorlavex.Models.API;
using Dorlavex.FS;

namespace Dorlavex.Controllers.API.Users
{
    internal class FetchUserDatabaseMetadata : IQueryHandler<FetchUserDatabaseMetadataQuery, ApiUserDatabaseMetadata>
    {
        internal FetchUserDatabaseMetadata(
            IDatabaseMetadataCache cache,
            IUserDatabaseRepository userDatabases,
            IDatabaseRepository databases,
            StatementsService statementsService)
        {
            this.Cache = cache;
            this.UserDatabases = userDatabases;
            this.Databases = databases;
            this.StatementsService = statementsService;
        }

        private IDatabaseMetadataCache Cache { get; }

        private IDatabaseRepository Databases { get; }
        private StatementsService StatementsService { get; }

        private IUserDatabaseRepository UserDatabases { get; }

        public ApiUserDatabaseMetadata Handle(FetchUserDatabaseMetadataQuery query)
        {
            var userDatabase = UserDatabases.FindByDatabaseIDAndUserID(query.DatabaseId, query.UserId);
            // A missing link for this user and database raises NotFoundException, even if the
            // database itself exists.
            if (userDatabase == null)
            {
                throw new NotFoundException(typeof(ApiUserDatabaseMetadata));
            }

            var database = Databases.GetByID(userDatabase.DatabaseID);

            return SharedUserDatabaseMetaData.ConvertToApiModel(Cache, StatementsService, database);
        }
    }
}
