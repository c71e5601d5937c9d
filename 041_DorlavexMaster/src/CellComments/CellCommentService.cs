/*
 * Stores finance-statement cell comments and finds them again by a hash of where they sit. Create
 * turns the caller's selections, query view filter, column and restriction into a normalised
 * criterion, hashes that criterion coordinate and saves the hash with the raw query, restriction
 * and selections. Query works only for the "FinancePAndL" view mode. It computes the hashes for
 * the statement being shown, loads the comments whose stored hash matches one of them, and maps
 * those comments to DTOs. Migrate and Regenerate rebuild stored hashes the same way Create builds
 * them, using the inputs saved on each record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Models;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.CellComments;
using Dorlavex.Master.Queryables;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.DateTimeProvider;
using Shared.Models;
using Normalise = Dorlavex.Master.CellComments.Normalise;
using Dorlavex.FS;
using Dorlavex.SharedModels;
using Dorlavex.Database;
using Dorlavex.Identity;
using Dorlavex.Master.Connections;

namespace Dorlavex.Master.CellComments
{
    public class CellCommentService : ICellCommentService
    {
        /// <summary>
        /// Written onto every record that Create or UpdateHashes produces. Migrate passes it to
        /// GetNonCurrent to choose which records to rehash, so raising it makes the next Migrate
        /// rebuild the hashes of older records.
        /// </summary>
        private const int CURRENT_VERSION = 2;

        public CellCommentService(ICellCommentContext cellCommentContext,
                                  IAuthorisationRequestor authorisationRequestor,
                                  IUserRestrictionQuery userRestrictionQuery,
                                  IDateTimeProvider dateTimeProvider,
                                  IMasterEntities masterEntities,
                                  IBudgetMappingsService budgetMappingsService,
                                  IAnyDbConnectionFactory anyDbConnectionFactory,
                                  ILicenceSettingContext licenceSettingContext)
        {
            CellCommentContext = cellCommentContext;
            AuthorisationRequestor = authorisationRequestor;
            UserRestrictionQuery = userRestrictionQuery;
            DateTimeProvider = dateTimeProvider;
            MasterEntities = masterEntities;
            BudgetMappingsService = budgetMappingsService;
            AnyDbConnectionFactory = anyDbConnectionFactory;
            LicenceSettingContext = licenceSettingContext;
        }

        private ICellCommentContext CellCommentContext { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IUserRestrictionQuery UserRestrictionQuery { get; }
        private IDateTimeProvider DateTimeProvider { get; }
        private IMasterEntities MasterEntities { get; }
        private IBudgetMappingsService BudgetMappingsService { get; }
        private IAnyDbConnectionFactory AnyDbConnectionFactory { get; }
        private ILicenceSettingContext LicenceSettingContext { get; }

        /// <summary>
        /// The hash is built from the normalised DTO rather than the raw input. The DTO returned is
        /// that normalised copy, with ID, UserID, Created and UserName filled in after saving.
        /// </summary>
        public CellCommentDto Create(User user, int databaseID, DatabaseMetadata databaseMetadata, QueryXml queryXml, CellCommentDto cellComment)
        {
            var normalizedDto = Normalise.GetCellCommentDto(cellComment);
            // The creator is taken from the authorisation requestor, not from the user parameter.
            // The user parameter only supplies the restriction.
            var createdByID = AuthorisationRequestor.ID;

            var databaseUtility = new DatabaseUtility(databaseMetadata, AnyDbConnectionFactory);
            var restrictionXml = GetRestrictionXml(user, DatabaseId.From(databaseID));

            // The restriction feeds into the criterion, so the same cell viewed under a different
            // restriction can produce a different hash.
            var criterion = Normalise.GetNormalisedCriterion(databaseUtility, queryXml, restrictionXml, normalizedDto.Selections);

            var criterionCoordinate = new CriterionCoordinate
            {
                ActivityFilter = queryXml.View.Filter,
                Column = normalizedDto.Column,
                Criterion = criterion.ToArray()
            };

            // The query, restriction and selections are stored beside the hash so that
            // UpdateHashes can recompute the hash later without the original request.
            var model = new CellComment
            {
                UserID = createdByID,
                Created = DateTimeProvider.GetDateTimeUtcNow(),
                Text = normalizedDto.Text,
                Value = normalizedDto.Value,
                DatabaseID = databaseID,
                QueryXml = queryXml,
                RestrictionXml = restrictionXml,
                Coordinate = new Coordinate
                {
                    Selections = normalizedDto.Selections,
                    Column = normalizedDto.Column
                },
                Hash = Hashing.GetHash(criterionCoordinate),
                Version = CURRENT_VERSION
            };

            CellCommentContext.Create(model);

            // The ID is read from the model after CellCommentContext.Create, so the returned ID is
            // whatever Create leaves on the model.
            normalizedDto.ID = model.ID;
            normalizedDto.UserID = createdByID;
            normalizedDto.Created = model.Created;
            normalizedDto.UserName = AuthorisationRequestor.Username;

            return normalizedDto;
        }

        /// <summary>
        /// Only Text, Value and Modified change. Hash, coordinate and query stay as they were, so
        /// the comment stays attached to the same cell. The caller's own DTO is returned with just
        /// Modified set.
        /// </summary>
        public CellCommentDto Update(CellCommentDto cellComment)
        {
            var model = CellCommentContext.Get(cellComment.ID);
            model.Text = cellComment.Text;
            model.Value = cellComment.Value;
            model.Modified = DateTimeProvider.GetDateTimeUtcNow();
            CellCommentContext.Update(model);
            cellComment.Modified = model.Modified;

            return cellComment;
        }

        public void Delete(int cellCommentID)
        {
            CellCommentContext.Delete(cellCommentID);
        }

        public IEnumerable<CellCommentDto> Query(User user, DatabaseId databaseID, DatabaseMetadata databaseMetadata, QueryXml queryXml, StatementWithDetails statement, IEnumerable<IList<Selection>> rowSelections, IDefinedPeriodContext definedPeriodContext)
        {
            // Any other view mode returns an empty result before any database or hashing work.
            if(queryXml.View.Mode != "FinancePAndL")
            {
                return Enumerable.Empty<CellCommentDto>();
            }

            // Called for its effect on queryXml before anything below reads it, so the hashes are
            // computed from the normalised query.
            QueryXmlUtils.NormaliseQueryXml(
                LicenceSettingContext.Licence_Financial_Statements,
                BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery { DatabaseID = databaseID.Value }),
                queryXml);

            var databaseUtility = new DatabaseUtility(databaseMetadata, AnyDbConnectionFactory);
            var definedPeriodRetriever = new DefinedPeriodRetriever(MasterEntities.EFUserDatabases, MasterEntities.DefinedPeriods, new IdContainer { ID = AuthorisationRequestor.ID }, databaseMetadata, definedPeriodContext);
            var definedPeriod = definedPeriodRetriever.Retrieve(queryXml, databaseID.Value);
            // The current time is taken in the user's own time zone and passed into hash
            // computation together with the defined period.
            var dateTime = DateTimeProvider.GetDateTimeNowAtTimezone(user.TimeZoneInfo);
            var budgetMappings = BudgetMappingsService.GetBudgetMappingsByDatabaseID.Handle(new Dorlavex.FS.Handlers.GetBudgetMappingsByDatabaseID.GetBudgetMappingsByDatabaseIDQuery { DatabaseID = databaseID.Value });
            var restriction = GetRestrictionXml(user, databaseID);
            var queryHash = Querying.GetQueryHashes(databaseUtility, definedPeriod, dateTime, budgetMappings, queryXml, restriction, statement);

            // Only comments whose stored hash is among the query's hashes come back. A comment
            // whose hash was built under other rules will not match until Migrate or Regenerate
            // rebuilds it.
            var matchingCellComments = CellCommentContext.GetByHashes(queryHash);

            var dtos = Querying.GetCellCommentDtos(databaseUtility, queryXml, restriction, rowSelections, matchingCellComments.ToArray()).ToArray();
            foreach (var dto in dtos)
            {
                // Single throws if the comment's UserID has no user row or has more than one. The
                // lookup runs once per returned comment.
                dto.UserName = MasterEntities.EFUsers.Single(e => e.ID == dto.UserID).Username;
            }

            return dtos;
        }

        private NormalizedRestriction GetRestrictionXml(IUserModel user, DatabaseId databaseID)
        {
            // Single requires exactly one restriction row for this user and database; zero or
            // several rows throw.
            var restrictionRow = UserRestrictionQuery.ConsumeByUsersAndDatabases(new []{ UserId.From(user.ID) }, new[] { databaseID }).Single();
            // Territory and group are passed as a delegate, so they are read from the user only
            // when the restriction asks for them.
            return new NormalizedRestriction(UserRestrictionQuery.CurrentRestrictionFor(restrictionRow), () => (user.Territory, user.Group));
        }

        public void Migrate(IDatabaseMetadataCache cache)
        {
            var records = CellCommentContext.GetNonCurrent(CURRENT_VERSION);
            UpdateHashes(cache, records);
        }

        /// <summary>
        /// Rehashes every record whatever its version, unlike Migrate.
        /// </summary>
        public void Regenerate(IDatabaseMetadataCache cache)
        {
            var records = CellCommentContext.GetAll();
            UpdateHashes(cache, records);
        }

        private void UpdateHashes(IDatabaseMetadataCache cache, IEnumerable<CellComment> models)
        {
            // Records are grouped by DatabaseID so that the database is looked up and its
            // DatabaseUtility built once per group, not once per record.
            foreach (var databaseGroup in models.GroupBy(m => m.DatabaseID))
            {
                var databaseId = databaseGroup.Key;
                // Single throws if a comment's DatabaseID has no database row. Metadata comes from
                // the cache, keyed by the database name.
                var databaseUtility = new DatabaseUtility(cache.GetOrGenerateValue(MasterEntities.EFDatabases.Single(m => m.ID == databaseId).Name), AnyDbConnectionFactory);
                foreach (var model in databaseGroup)
                {
                    // Uses the restriction saved with the record, not the user's current one, so
                    // the rebuilt hash reflects the restriction in force when the comment was
                    // created.
                    var criterion = Normalise.GetNormalisedCriterion(databaseUtility, model.QueryXml, new NormalizedRestriction(model.RestrictionXml), model.Coordinate.Selections);

                    var criterionCoordinate = new CriterionCoordinate
                    {
                        ActivityFilter = model.QueryXml.View.Filter,
                        Column = model.Coordinate.Column,
                        Criterion = criterion.ToArray()
                    };

                    // The version is stamped together with the new hash, so a record that Migrate
                    // has processed is not picked up again at the same CURRENT_VERSION.
                    model.Hash = Hashing.GetHash(criterionCoordinate);
                    model.Version = CURRENT_VERSION;

                    CellCommentContext.Update(model);
                }
            }
        }
    }
}
