/*
 * Manages groupings, each belonging to one database. Every write first passes a database-level
 * check for managing finance custom statements. A grouping can be read alone or as a full model
 * that nests its dimensions. The grouping dimension context builds those dimensions, and it in
 * turn nests each dimension's mappings. Lookups go through small query helpers keyed by ID,
 * AppGeneratedDataID or DimensionGlobalID. On Create and Update, validation keeps
 * AppGeneratedDataID, DesignID and DimensionGlobalID unique across groupings, and authorisation
 * runs before validation and saving.
 */
using System;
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
    public class GroupingContext : EntityContext<Models.Grouping, Entities.EFGrouping>, IGroupingContext
    {
        private readonly IDatabaseAuthoriser _authoriser;
        private readonly IGroupingDimensionContext _groupingDimensionContext;
        private readonly IMasterEntities _masterEntities;

        public GroupingContext(IDatabaseAuthoriser authoriser, IGroupingDimensionContext groupingDimensionContext,
            IMasterEntities masterEntities) : base(masterEntities)
        {
            _authoriser = authoriser;
            _groupingDimensionContext = groupingDimensionContext;
            _masterEntities = masterEntities;
        }

        private void Authorise(int databaseId)
        {
            _authoriser.AuthoriseManageFinanceCustomStatementsByID(databaseId);
        }

        public void Create(Models.Grouping model)
        {
            // The database comes from the incoming model, so the caller needs rights on the
            // database the grouping is being created in.
            Authorise(model.DatabaseID);

            Validate(model);
            
            var entity = new EFGrouping();
            MapModelToEntity(model, entity);
            _masterEntities.EFGroupings.Add(entity);
            _masterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            // The entity is loaded first so the permission check uses the stored database rather
            // than anything the caller supplies. Single throws if no grouping has this ID.
            var entity = QueryByID(id).Single();
            Authorise(entity.DatabaseID);

            _masterEntities.EFGroupings.Remove(entity);
            _masterEntities.SaveChanges();
        }

        public Models.Grouping Get(int id)
        {
            return CreateModelsFromEntities(QueryByID(id)).Single();
        }

        public Models.Grouping GetOrDefaultByAppGeneratedDataID(int id)
        {
            // SingleOrDefault returns null when no grouping matches and throws if more than one
            // does. Validate keeps AppGeneratedDataID unique among the groupings it saves.
            return CreateModelsFromEntities(QueryByAppGeneratedDataID(id)).SingleOrDefault();
        }

        public Models.GroupingWithDimensions GetOrDefaultWithDimensionsByAppGeneratedDataID(int id)
        {
            // Include loads the dimensions and their mappings together with the grouping. The
            // nested collections are therefore already filled when the full model is built.
            return CreateFullModelsFromEntities(Include(QueryByAppGeneratedDataID(id)))
            .SingleOrDefault();            
        }

        public Models.Grouping GetOrDefaultByDimensionGlobalID(Guid id)
        {
            return CreateModelsFromEntities(QueryByDimensionGlobalID(id)).SingleOrDefault();
        }  
        
        public List<Models.GroupingWithDimensions> GetAll(int databaseID)
        {
            // QueryAll is typed as IEnumerable, so this Select runs in memory after the rows are
            // fetched.
            return QueryAll(databaseID).Select(CreateFullModelFromEntity).ToList();
        }

        public void Update(Models.Grouping model)
        {
            var entity = QueryByID(model.ID).Single();
            Authorise(entity.DatabaseID);
            // The stored DatabaseID replaces the caller's value. The grouping therefore stays in
            // the database that the check above covered.
            model.DatabaseID = entity.DatabaseID;

            Validate(model);

            MapModelToEntity(model, entity);
            _masterEntities.SaveChanges();
        }

        private IQueryable<EFGrouping> QueryByID(int id)
        {
            return _masterEntities.EFGroupings.Where(e => e.ID == id);
        }

        private IQueryable<EFGrouping> QueryByAppGeneratedDataID(int id)
        {
            return _masterEntities.EFGroupings.Where(e => e.AppGeneratedDataID == id);
        }

        private IQueryable<EFGrouping> QueryByDimensionGlobalID(Guid id)
        {
            return _masterEntities.EFGroupings.Where(e => e.DimensionGlobalID == id);
        }  
        
        private IEnumerable<EFGrouping> QueryAll(int databaseID)
        {
            return _masterEntities.EFGroupings.Where(g => g.DatabaseID == databaseID);
        }


        private static IQueryable<EFGrouping> Include(IQueryable<EFGrouping> query)
        {
            return query
                .Include(g => g.GroupingDimensions.Select(d => d.GroupingMappings));
        }

        private Models.GroupingWithDimensions CreateFullModelFromEntity(Entities.EFGrouping entity)
        {
            var grouping = CreateModelFromEntity(entity);
            // Dimensions are built by the dimension context, so this path and that context nest
            // dimensions and mappings the same way.
            var dimensions = _groupingDimensionContext
                .CreateFullModelsFromEntities(entity.GroupingDimensions).ToList();

            return new GroupingWithDimensions(grouping)
            {
                Dimensions = dimensions
            };
        }

        private IEnumerable<GroupingWithDimensions> CreateFullModelsFromEntities(IEnumerable<EFGrouping> entities)
        {
            // ToList runs the query before mapping, because CreateFullModelFromEntity is a C#
            // method the database query cannot translate.
            return entities.ToList().Select(CreateFullModelFromEntity);
        }

        private void Validate(Models.Grouping model)
        {
            var messages = ValidateModel(model);

            // Each check ignores the grouping's own row, so an update that keeps its keys passes.
            // All three checks run before anything is thrown, so one report lists every clash. For
            // example, a model reusing both another grouping's DesignID and its DimensionGlobalID
            // gets two NOT_UNIQUE messages.
            if (_masterEntities.EFGroupings.Any(e => e.ID != model.ID && e.AppGeneratedDataID == model.AppGeneratedDataID))
            {
                messages.Add(new Message("AppGeneratedDataID", "NOT_UNIQUE"));
            }
            if (_masterEntities.EFGroupings.Any(e => e.ID != model.ID && e.DesignID == model.DesignID))
            {
                messages.Add(new Message("DesignID", "NOT_UNIQUE"));
            }
            if (_masterEntities.EFGroupings.Any(e => e.ID != model.ID && e.DimensionGlobalID == model.DimensionGlobalID))
            {
                messages.Add(new Message("DimensionGlobalID", "NOT_UNIQUE"));
            }

            if (!messages.Any()) return;

            throw new NotValidException(new Report("Grouping", model.ID.ToString(), messages));
        }
    }
}
