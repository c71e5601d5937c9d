/*
 * Stores grouping mappings as sets per grouping dimension: Create adds a batch for one dimension,
 * and Delete removes every mapping of a dimension. Permission is checked by walking from the
 * dimension to its grouping and then to that grouping's database. Each model is stamped with the
 * target dimension before validation, so every row in a batch belongs to the authorised dimension.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Dorlavex.Master.Entities;
using Shared.Validation;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts
{
    public class GroupingMappingContext : EntityContext<Models.GroupingMapping, Entities.EFGroupingMapping>, IGroupingMappingContext
    {

        private readonly IMasterEntities _masterEntities;

        private readonly IDatabaseAuthoriser _authoriser;

        public GroupingMappingContext(IDatabaseAuthoriser authoriser, IMasterEntities masterEntities) : base(masterEntities)
        {
            _authoriser = authoriser;
            _masterEntities = masterEntities;
        }

        private void Authorise(int groupingDimensionId)
        {
            // There are two lookups, the dimension then its grouping. Either Single throws if its
            // row is missing, so work on an unknown dimension fails before any change.
            var groupingId = _masterEntities.EFGroupingDimensions
                .Single(e => e.ID == groupingDimensionId)
                .GroupingID;
            var groupingDatabaseId = _masterEntities.EFGroupings.Single(g => g.ID == groupingId).DatabaseID;

            _authoriser.AuthoriseManageFinanceCustomStatementsByID(groupingDatabaseId);
        }

        public void Create(int groupingDimensionId, ICollection<Models.GroupingMapping> models)
        {
            Authorise(groupingDimensionId);
            foreach (var model in models)
            {
                model.GroupingDimensionID = groupingDimensionId;
            }

            Validate(models);

            // This Select is lazy, and AddRange enumerates it, which is when each entity is built.
            // An empty models collection still authorises and saves, adding no rows.
            var entities = models.Select(model =>
            {
                var entity = new EFGroupingMapping();
                MapModelToEntity(model, entity);
                return entity;
            });

            _masterEntities.EFGroupingMappings.AddRange(entities);
            _masterEntities.SaveChanges();
        }

        public void Delete(int groupingDimensionId)
        {
            Authorise(groupingDimensionId);

            var entities = QueryByGroupingDimensionID(groupingDimensionId);
            // All of the dimension's mappings are removed at once. Calling this before Create
            // therefore replaces the dimension's whole set.
            _masterEntities.EFGroupingMappings.RemoveRange(entities);
            _masterEntities.SaveChanges();
        }

        public IEnumerable<Models.GroupingMapping> GetByGroupingDimensionID(int groupingDimensionId)
        {
            return CreateModelsFromEntities(QueryByGroupingDimensionID(groupingDimensionId));
        }

        private IQueryable<EFGroupingMapping> QueryByGroupingDimensionID(int groupingDimensionId)
        {
            return _masterEntities.EFGroupingMappings.Where(e => e.GroupingDimensionID == groupingDimensionId);
        }

        private static void Validate(IEnumerable<Models.GroupingMapping> models)
        {
            // Messages from every model are gathered into one report under a fixed key. For
            // example, two invalid mappings in a batch of five give a single exception carrying
            // the messages of both.
            var messages = models.SelectMany(ValidateModel).ToList();
            
            if (!messages.Any()) return;

            throw new NotValidException(new Report("GroupingMapping", "GroupingMapping", messages));
        }
    }
}
