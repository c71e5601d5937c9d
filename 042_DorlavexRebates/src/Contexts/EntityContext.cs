/*
 * Gives each rebates sub-context a shared way to turn RBT entities into models and back. The
 * constructor takes the entity's DbSet from the owning RebatesContext's entities and builds a
 * query factory over it. A subclass sets ModelToEntityPropertiesMap in its own constructor, so
 * that property copying can follow names that differ between model and entity. Lookups, model
 * creation and paged queries all use that one set.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Shared.ContextHelpers;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Rebates.Contexts
{
    /// <summary>
    /// Base of the rebates sub-contexts: maps between a model and its RBT entity over the entity's
    /// set in the owning <see cref="RebatesContext"/>'s entities.
    /// </summary>
    public abstract class EntityContext<ModelType, EntityType> : IModelToEntityPropertiesMappingProvider
        where EntityType : class
    {
        protected EntityContext(RebatesContext rebates)
        {
            Rebates = rebates;
            EntityDBSet = rebates.Entities.Set<EntityType>();
            EntityQueryFactory = new EntityQueryFactory<EntityType>(EntityDBSet, this);
        }

        /// <summary>
        /// Keys are model property names and values are entity property names. A subclass that sets
        /// nothing leaves it null, and the copies then get no map.
        /// </summary>
        public Dictionary<string, string> ModelToEntityPropertiesMap { get; protected set; }

        /// <summary>
        /// Model properties never copied onto the entity by updates.
        /// </summary>
        public List<string> ReadOnlyProperties { get; protected set; }

        internal RebatesContext Rebates { get; }

        protected DbSet<EntityType> EntityDBSet { get; }

        protected EntityQueryFactory<EntityType> EntityQueryFactory { get; }

        internal static List<Message> ValidateModel(ModelType model) => ValidationUtilities.GetValidationMessages(model);

        public virtual ModelType CreateModelFromEntity(EntityType entity)
        {
            if (entity == null)
            {
                // A null entity gives null for a class model rather than an empty instance.
                return default(ModelType);
            }

            // Activator needs a public parameterless constructor on the model type and throws
            // without one.
            var model = (ModelType)Activator.CreateInstance(typeof(ModelType));
            MapEntityToModel(entity, model);
            return model;
        }

        public IEnumerable<ModelType> CreateModelsFromEntities(IEnumerable<EntityType> entities)
        {
            // ToList runs the query once; the Select stays lazy, so the models are built again
            // each time the result is enumerated.
            return entities.ToList().Select(CreateModelFromEntity);
        }

        /// <summary>
        /// Returns null when no match exists.
        /// </summary>
        public EntityType FindEntityByID(params object[] keyValues)
        {
            return EntityDBSet.Find(keyValues);
        }

        public EntityType GetEntityByID(params object[] keyValues)
        {
            return EntityDBSet.FindOrThrowNotFound<EntityType, ModelType>(keyValues);
        }

        internal virtual void MapEntityToModel(EntityType entity, ModelType model)
        {
            model.CopyProperties(entity, modelToEntityPropertiesMap: ModelToEntityPropertiesMap?.Reverse());
        }

        internal virtual void MapModelToEntity(ModelType model, EntityType entity)
        {
            entity.CopyProperties(model, modelToEntityPropertiesMap: ModelToEntityPropertiesMap);
        }

        protected IQueryable<EntityType> Query(out int totalCount, IQueryable<EntityType> query = null, PageRequest request = null)
        {
            // A null query or request goes to the factory unchanged; the count the factory returns
            // leaves through the out parameter.
            var res = EntityQueryFactory.GetEntityPageQueryWithTotalCount(query, request);
            totalCount = res.totalCount;
            return res.q;
        }
    }
}
