/*
 * Stores per-user number formats for measures in a database and answers format lookups from an
 * in-memory cache held by each instance. The lookup fills the cache through GetOrAdd alone;
 * Create, Update and Delete write to the database without touching it. As a result, a key that has
 * been looked up keeps its first result for the life of the instance. Create and Update validate
 * first and throw NotValidException with a report named by the row's ID.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using UserMeasureFormatting = Dorlavex.Master.Models.UserMeasureFormatting;
using Dorlavex.Query;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Provides a concurrent cache that maps [database, user, measure] keys to a format string.
    /// </summary>
    public class UserMeasureFormattingContext : EntityContext<UserMeasureFormatting, Entities.UserMeasureFormatting>, IUserMeasureFormattingContext, IUserMeasureFormattingProvider
    {
        /// <summary>
        /// Null values are stored too, so a combination with no format row is also answered from
        /// the cache after its first lookup.
        /// </summary>
        private ConcurrentDictionary<(int DatabaseId, int UserId, string Measure), string?> UserMeasureFormattingCache { get; } = new ConcurrentDictionary<(int, int, string), string?>();

        public UserMeasureFormattingContext(IMasterEntities masterEntities) : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }

        public void Create(UserMeasureFormatting model)
        {
            Validate(model);

            var userMeasureFormatting = new Entities.UserMeasureFormatting();

            MapModelToEntity(model, userMeasureFormatting);

            MasterEntities.UserMeasureFormattings.Add(userMeasureFormatting);
            MasterEntities.SaveChanges();

            // The entity's ID is read back after SaveChanges so the caller's model carries the new
            // row's key.
            model.ID = userMeasureFormatting.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.UserMeasureFormattings.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public string? CachedFindFormatStringForDatabaseUserMeasure(int databaseID, int userID, string measure)
        {
            // The factory may run more than once when threads miss on the same key together, but
            // only one result is kept. FirstOrDefault gives null when no row matches.
            return this.UserMeasureFormattingCache.GetOrAdd((databaseID, userID, measure),
                _ => MasterEntities.UserMeasureFormattings.Where(mf => mf.DatabaseID == databaseID && mf.UserID == userID && mf.Measure == measure).Select(mf => mf.FormatString).FirstOrDefault()
                );
        }

        public IEnumerable<UserMeasureFormatting> GetAllForCurrentUserDatabase(int databaseID)
        {
            // Only the database is filtered here; no user condition is applied.
            var query = MasterEntities.UserMeasureFormattings.Where(mf => mf.DatabaseID == databaseID);

            return CreateModelsFromEntities(query);
        }
        public UserMeasureFormatting GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(UserMeasureFormatting model)
        {
            Validate(model);

            var entity = GetEntityByID(model.ID);

            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        private void Validate(UserMeasureFormatting model)
        {
            var messages = ValidateModel(model);

            if (messages.Any())
            {
                throw new NotValidException(new Report("UserMeasureFormatting", model.ID.ToString(), messages));
            }
        }
    }
}
