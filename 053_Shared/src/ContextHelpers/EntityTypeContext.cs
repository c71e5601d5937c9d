/*
 * Base for per-entity data access that maps between a model type and an Entity Framework entity
 * type by copying properties, renamed through ModelToEntityPropertiesMap when one is set. It hands
 * itself to its EntityQueryFactory as the mapping provider, so the same map also renames filter
 * and sort columns. Key lookups use Find and either return null or throw a not-found error that
 * names the model type.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using Shared.Extensions;
using Shared.Helpers;

namespace Shared.ContextHelpers
{
    public abstract class EntityTypeContext<ModelType, EntityType> : IModelToEntityPropertiesMappingProvider, IEntityTypeContext<ModelType, EntityType>
         where EntityType : class
    {
        protected EntityTypeContext(DbSet<EntityType> entityDBSet)
        {
            EntityDBSet = entityDBSet;
            // The factory keeps a reference to this object and reads the map on each query, so a
            // map that a subclass constructor sets afterwards still applies.
            EntityQueryFactory = new EntityQueryFactory<EntityType>(entityDBSet, this);
        }

        /// <summary>
        /// Keys are model property names and values are entity property names; copying from entity
        /// to model uses the map reversed.
        /// </summary>
        public Dictionary<string, string> ModelToEntityPropertiesMap { get; protected set; }

        protected DbSet<EntityType> EntityDBSet { get; }
        
        protected EntityQueryFactory<EntityType> EntityQueryFactory { get; }


        public void AddEntity(EntityType entity)
        {
            EntityDBSet.Add(entity);
        }

        public virtual ModelType CreateModelFromEntity(EntityType entity)
        {
            if (entity == null)
            {
                return default(ModelType);
            }

            var model = (ModelType)Activator.CreateInstance(typeof(ModelType));
            MapEntityToModel(entity, model);
            return model;
        }

        public IEnumerable<ModelType> CreateModelsFromEntities(IEnumerable<EntityType> entities)
        {
            // ToList runs the entity query once, but the Select over it is lazy, so each
            // enumeration of the result creates new model objects.
            return entities.ToList().Select(CreateModelFromEntity);
        }

        public EntityType FindEntityByID(params object[] keyValues)
        {
            return EntityDBSet.Find(keyValues);
        }

        public EntityType GetEntityByID(params object[] keyValues)
        {
            // Unlike FindEntityByID, a missing entity throws, and the error names the model type.
            return EntityDBSet.FindOrThrowNotFound<EntityType, ModelType>(keyValues);
        }


        protected IEnumerable<EntityType> CreateEntitiesFromModels(IEnumerable<ModelType> models)
        {
            return models.ToList().Select(CreateEntityFromModel);
        }

        protected EntityType CreateEntityFromModel(ModelType model)
        {
            // A default model, which is null for reference types, gives a default entity instead
            // of an empty one.
            if (EqualityComparer<ModelType>.Default.Equals(model, default(ModelType)))
            {
                return default(EntityType);
            }

            var entity = (EntityType)Activator.CreateInstance(typeof(EntityType));
            MapModelToEntity(model, entity);
            return entity;
        }

        protected virtual void MapEntityToModel(EntityType entity, ModelType model)
        {
            model.CopyProperties(entity, modelToEntityPropertiesMap: ModelToEntityPropertiesMap?.Reverse());
        }

        protected virtual void MapModelToEntity(ModelType model, EntityType entity)
        {
            entity.CopyProperties(model, modelToEntityPropertiesMap: ModelToEntityPropertiesMap);
        }

        /// <summary>
        /// Both overloads forward to the factory and return its total count through the out
        /// parameter.
        /// </summary>
        [System.Obsolete("Use EntityQueryFactory property instead.")]
        protected IQueryable<EntityType> Query(out int totalCount, IQueryable<EntityType> query = null, PageRequest request = null)
        {
            (IQueryable<EntityType> q, int totalCount) res = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, request);
            totalCount = res.totalCount;
            return res.q;
        }

        [System.Obsolete("Use EntityQueryFactory property instead.")]
        protected IQueryable<EntityType> Query(out int totalCount, IQueryable<EntityType> query = null, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0)
        {
            (IQueryable<EntityType> q, int totalCount) res = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, sortColumn, sortDescending, skip, take);
            totalCount = res.totalCount;
            return res.q;
        }
    }
}
