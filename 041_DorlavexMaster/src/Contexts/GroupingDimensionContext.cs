/*
 * Manages grouping dimensions, each tied to a grouping whose database decides who may change it.
 * Writes look up the parent grouping to find that database and pass it to the same finance custom
 * statements check used for groupings. Dimensions can be read plain or with their mappings nested.
 * The public full-model builder is also what the grouping context uses to nest dimensions inside a
 * grouping. Validation applies only the base model rules, with no uniqueness checks.
 */
using System.Data.Entity;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    public class GroupingDimensionContext : EntityContext<Models.GroupingDimension, Entities.EFGroupingDimension>,
        IGroupingDimensionContext
    {
        private readonly IDatabaseAuthoriser _authoriser;
        private readonly IGroupingMappingContext _groupingMappingContext;

        private readonly IMasterEntities _masterEntities;

        public GroupingDimensionContext
        (
            IDatabaseAuthoriser authoriser,
            IGroupingMappingContext groupingMappingContext,
            IMasterEntities masterEntities
        ) : base(masterEntities)
        {
            _authoriser = authoriser;
            _masterEntities = masterEntities;
            _groupingMappingContext = groupingMappingContext;
        }

        private void Authorise(int groupingId)
        {
            // Single throws if the grouping ID does not exist. A dimension that points at a
            // missing grouping therefore fails here, before any check or save.
            var groupingDatabaseId = _masterEntities.EFGroupings
                .Single(e => e.ID == groupingId)
                .DatabaseID;

            _authoriser.AuthoriseManageFinanceCustomStatementsByID(groupingDatabaseId);
        }

        public void Create(Models.GroupingDimension model)
        {
            // This uses the GroupingID from the incoming model, so rights are checked on the
            // grouping the dimension is being added to.
            Authorise(model.GroupingID);

            Validate(model);

            var entity = new EFGroupingDimension();
            MapModelToEntity(model, entity);
            _masterEntities.EFGroupingDimensions.Add(entity);
            _masterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = QueryByID(id).Single();
            // The check is made against the stored parent grouping after loading. Single above
            // throws when no dimension has this ID.
            Authorise(entity.GroupingID);

            _masterEntities.EFGroupingDimensions.Remove(entity);
            _masterEntities.SaveChanges();
        }

        public Models.GroupingDimension Get(int id)
        {
            return CreateModelsFromEntities(QueryByID(id)).Single();
        }

        public IEnumerable<Models.GroupingDimension> GetByGroupingID(int groupingId)
        {
            return CreateModelsFromEntities(QueryByGroupingID(groupingId));
        }

        public Models.GroupingDimensionWithMappings GetWithMappings(int id)
        {
            // Mappings are included in the query, and AsEnumerable hands the rows to in-memory
            // mapping. Single throws unless exactly one dimension matches.
            return CreateFullModelsFromEntities(Include(QueryByID(id)).AsEnumerable()).Single();
        }

        public void Update(Models.GroupingDimension model)
        {
            var entity = QueryByID(model.ID).Single();
            Authorise(entity.GroupingID);
            // The stored GroupingID overwrites the caller's value, so the dimension stays under
            // the grouping whose database was just authorised.
            model.GroupingID = entity.GroupingID;

            Validate(model);

            MapModelToEntity(model, entity);
            _masterEntities.SaveChanges();
        }

        private IQueryable<EFGroupingDimension> QueryByGroupingID(int groupingDd)
        {
            return _masterEntities.EFGroupingDimensions.Where(e => e.GroupingID == groupingDd);
        }

        private IQueryable<EFGroupingDimension> QueryByID(int id)
        {
            return _masterEntities.EFGroupingDimensions.Where(e => e.ID == id);
        }


        private static IQueryable<EFGroupingDimension> Include(IQueryable<EFGroupingDimension> query)
        {
            return query
                .Include(g => g.GroupingMappings);
        }

        private Models.GroupingDimensionWithMappings CreateFullModelFromEntity(Entities.EFGroupingDimension entity)
        {
            var dimension = CreateModelFromEntity(entity);
            var mappings = _groupingMappingContext
                .CreateModelsFromEntities(entity.GroupingMappings).ToList();

            return new GroupingDimensionWithMappings(dimension)
            {
                Mappings = mappings
            };
        }

        public IEnumerable<GroupingDimensionWithMappings> CreateFullModelsFromEntities(
            IEnumerable<EFGroupingDimension> entities)
        {
            // This is public so the grouping context can nest dimensions. ToList fetches the rows
            // before each one is mapped in memory.
            return entities.ToList().Select(CreateFullModelFromEntity);
        }

        private static void Validate(Models.GroupingDimension model)
        {
            // Only the base model rules apply here, unlike groupings, which also check that their
            // keys are unique.
            var messages = ValidateModel(model);

            if (!messages.Any()) return;

            throw new NotValidException(new Report("GroupingDimension", model.ID.ToString(), messages));
        }
    }
}
