/*
 * Returns the moments of one period type in one database, but only for a database the given user
 * is linked to. The link is checked first, and then the database's cached metadata supplies the
 * period types.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Repositories;
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;
using Shared.Exceptions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;

namespace Dorlavex.Controllers.API.Users
{
    internal class ListUserDatabaseMomentMetadata : IQueryHandler<ListUserDatabaseMomentMetadataQuery, IEnumerable<Moment>>
    {
        internal ListUserDatabaseMomentMetadata(IDatabaseMetadataCache cache, IUserDatabaseRepository userDatabases, IDatabaseRepository databases)
        {
            Cache = cache;
            UserDatabases = userDatabases;
            Databases = databases;
        }

        private IDatabaseMetadataCache Cache { get; }

        private IDatabaseRepository Databases { get; }

        private IUserDatabaseRepository UserDatabases { get; }

        public IEnumerable<Moment> Handle(ListUserDatabaseMomentMetadataQuery query)
        {
            var userDatabase = UserDatabases.FindByDatabaseIDAndUserID(query.DatabaseId, query.UserId);
            // A missing link between this user and the database ends the query with
            // NotFoundException, before the database or the cache is touched.
            if (userDatabase == null)
            {
                throw new NotFoundException(typeof(UserDatabase));
            }

            var database = Databases.GetByID(userDatabase.DatabaseID);
            // FirstOrDefault yields null when no period type has the requested ID.
            var periodType = Cache.GetOrGenerateValue(database.Name).PeriodTypes.FirstOrDefault(pt => pt.ID == query.PeriodId);

            var moments = periodType?.Moments;

            // An unknown period ID and a period type whose Moments is null both give an empty
            // sequence, never null. Example: PeriodId 7 with no matching period type returns an
            // empty sequence.
            return moments ?? Enumerable.Empty<Moment>();
        }
    }
}
