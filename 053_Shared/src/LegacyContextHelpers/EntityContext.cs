/*
 * Older base for per-entity data access that reaches its DbContext by calling a delegate in each
 * method instead of holding a set. Besides model and entity mapping and key lookups, it checks
 * models against data annotation attributes, runs bulk operations that gather per-ID failures into
 * one exception, and builds counted, sorted and paged queries through ApplyQuery. When the
 * delegate is null, lookups return null and reloads do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Linq;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Shared.LegacyContextHelpers
{
    public abstract class EntityContext<ModelType, EntityType> where EntityType : class
    {
        protected EntityContext(Func<DbContext> entitiesDelegate)
        {
            EntitiesDelegate = entitiesDelegate;
        }

        public Dictionary<string, string> ModelToEntityPropertiesMap { get; protected set; }
        /// <summary>
        /// Passed on together with the map when model values are copied onto an entity; copying
        /// from entity to model does not use it.
        /// </summary>
        public List<string> ReadOnlyProperties { get; protected set; }
        protected Func<DbContext> EntitiesDelegate { get; }

        protected static List<Message> ValidateModel(ModelType model)
        {
            return ValidateObject<ModelType>(model);
        }

        /// <summary>
        /// Checks every annotated property, not only Required ones, and turns each failure into a
        /// Message whose member names are joined by a comma and a space; a valid object gives an
        /// empty list.
        /// </summary>
        protected static List<Message> ValidateObject<T>(T obj)
        {
            ValidationContext context = new ValidationContext(obj, null, null);
            HashSet<ValidationResult> results = new HashSet<ValidationResult>();
            Validator.TryValidateObject(obj, context, results, true);

            List<Message> messages = new List<Message>();
            foreach (ValidationResult valResult in results)
            {
                string memberNames = string.Join(", ", valResult.MemberNames.ToArray());
                Message message = new Message(memberNames, valResult.ErrorMessage);
                messages.Add(message);
            }

            return messages;
        }

        protected IEnumerable<EntityType> CreateEntitiesFromModels(IEnumerable<ModelType> models)
        {
            return models.ToList().Select(CreateEntityFromModel);
        }

        protected EntityType CreateEntityFromModel(ModelType model)
        {
            if (EqualityComparer<ModelType>.Default.Equals(model, default(ModelType)))
            {
                return default(EntityType);
            }

            var entity = (EntityType)Activator.CreateInstance(typeof(EntityType));
            MapModelToEntity(model, entity);
            return entity;
        }

        protected ModelType CreateModelFromEntity(EntityType entity)
        {
            if (entity == null)
            {
                return default(ModelType);
            }

            var model = (ModelType)Activator.CreateInstance(typeof(ModelType));
            MapEntityToModel(entity, model);
            return model;
        }

        protected IEnumerable<ModelType> CreateModelsFromEntities(IEnumerable<EntityType> entities)
        {
            return entities.ToList().Select(CreateModelFromEntity);
        }

        protected EntityType FindEntityByID(params object[] keyValues)
        {
            return EntitiesDelegate?.Invoke().Set<EntityType>().Find(keyValues);
        }

        protected EntityType GetEntityByID(params object[] keyValues)
        {
            return EntitiesDelegate?.Invoke().Set<EntityType>().FindOrThrowNotFound<EntityType, ModelType>(keyValues);
        }

        protected virtual bool IsModelPropertySortColumn(string sortColumn)
        {
            // True only when the column is not blank, has no property on the entity and has one on
            // the model, ignoring case in both lookups.
            return
                !string.IsNullOrWhiteSpace(sortColumn) &&
                !typeof(EntityType).HasProperty(sortColumn, StringComparison.InvariantCultureIgnoreCase) &&
                typeof(ModelType).HasProperty(sortColumn, StringComparison.InvariantCultureIgnoreCase);
        }

        protected virtual void MapEntityToModel(EntityType entity, ModelType model)
        {
            var reversedMap = ModelToEntityPropertiesMap?.Reverse();
            model.CopyProperties(entity, modelToEntityPropertiesMap: reversedMap);
        }

        protected virtual void MapModelToEntity(ModelType model, EntityType entity)
        {
            entity.CopyProperties(model, readOnlyProperties: ReadOnlyProperties, modelToEntityPropertiesMap: ModelToEntityPropertiesMap);
        }

        /// <summary>
        /// Runs the operation for every ID and keeps going past failures. For a failed ID the
        /// entity is looked up again to report the value of entityIdentifierProperty, falling back
        /// to the ID itself when the entity is gone. After the loop, one BulkOperationException
        /// carrying both counts is thrown if any report was recorded; for example, five IDs with
        /// two failures give PassCount 3 and FailCount 2.
        /// </summary>
        protected void ProcessBulkOperation(Action<int> operationDelegate, IEnumerable<int> ids, string entityIdentifierProperty)
        {
            var bulkEx = new BulkOperationException();

            var passCount = 0;
            var failCount = 0;

            foreach (var id in ids)
            {
                try
                {
                    operationDelegate(id);
                    passCount++;
                }
                catch (Exception e)
                {
                    var entity = FindEntityByID(id);
                    // A missing identifier property gives a null identifier rather than an error.
                    var identifier = entity == null ? (object)id : entity.GetType().GetProperty(entityIdentifierProperty)?.GetValue(entity);
                    bulkEx.Add(e, "ModelType", id.ToString(), identifier?.ToString());
                    failCount++;
                }
            }

            bulkEx.PassCount = passCount;
            bulkEx.FailCount = failCount;

            if (bulkEx.Reports.Any())
            {
                throw bulkEx;
            }
        }

        protected IQueryable<EntityType> Query(out int totalCount, IQueryable<EntityType> query = null, PageRequest request = null)
        {
            var sortColumn = request?.SortColumn;
            // A dotted path such as "Customer.Name" switches to sorting in memory.
            var inMemorySort = sortColumn?.Contains(".") ?? false;
            var sortDescending = request?.SortDescending ?? false;
            var skip = request?.Skip ?? 0;
            var take = request?.Take ?? 0;
            return Query(out totalCount, query, sortColumn, sortDescending, skip, take, inMemorySort);
        }

        protected IQueryable<EntityType> Query(out int totalCount, IQueryable<EntityType> query = null, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0, bool inMemorySort = false)
        {
            // A missing query starts from the whole set for the entity type.
            if (query == null)
            {
                query = EntitiesDelegate?.Invoke().Set<EntityType>().AsQueryable();
            }

            // Entity Framework skips only ordered rows, so an unordered skip orders by ID.
            if (skip > 0 && string.IsNullOrWhiteSpace(sortColumn) && !EntityQueryFactory<EntityType>.IsOrdered(query.Expression))
            {
                sortColumn = "ID";
            }

            if (!string.IsNullOrWhiteSpace(sortColumn))
            {
                if (inMemorySort)
                {
                    // ToList loads every matching row before sorting, so the count and the paging
                    // below then run in memory.
                    query = query.ToList().AsQueryable();
                }

                // The column is mapped only when it is set, from its model name to the entity
                // name.
                if (ModelToEntityPropertiesMap?.ContainsKey(sortColumn) == true)
                {
                    sortColumn = ModelToEntityPropertiesMap[sortColumn];
                }
            }

            // The total is taken before paging, so it counts all matching rows.
            totalCount = query.Count();
            return query.ApplyQuery(sortColumn, sortDescending, skip, take);
        }

        protected void ReloadEntity(EntityType entity)
        {
            if (entity != null)
            {
                // Reload overwrites the entity's current values with those in the database,
                // dropping any unsaved changes to it.
                EntitiesDelegate?.Invoke().Entry(entity).Reload();
            }
        }
    }
}
