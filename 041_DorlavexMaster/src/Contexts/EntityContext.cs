/*
 * Base for contexts that pair a model type with an Entity Framework entity set. It keeps the
 * DbContext for subclasses, exposes validation helpers, and decides when a sort column must be
 * applied to the model rather than the entity. ProcessBulkOperation runs an action on each ID and
 * reports all failures together.
 */
using Shared.ContextHelpers;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public abstract class EntityContext<ModelType, EntityType> : EntityTypeContext<ModelType, EntityType> where EntityType : class
    {
        protected EntityContext(IDbContext dbContext) : base(dbContext.Set<EntityType>())
        {
            Entities = dbContext;
        }

        protected IDbContext Entities { get; }

        internal static List<Message> ValidateModel(ModelType model) => ValidateObject(model);

        internal static List<Message> ValidateObject<T>(T obj) => ValidationUtilities.GetValidationMessages(obj);

        /// <summary>
        /// True only when the column exists on the model but not on the entity, ignoring case: a
        /// model-only "DisplayName" gives true, while a name present on both gives false.
        /// </summary>
        internal virtual bool IsModelPropertySortColumn(string sortColumn)
        {
            return !string.IsNullOrWhiteSpace(sortColumn)
                // Entity does not have the property the PageRequest uses for Sort Column
                && !typeof(EntityType).HasProperty(sortColumn, StringComparison.InvariantCultureIgnoreCase)
                // and the Model has the property used for Sort Column
                && typeof(ModelType).HasProperty(sortColumn, StringComparison.InvariantCultureIgnoreCase);
        }

        protected void ProcessBulkOperation(Action<int> operationDelegate, IEnumerable<int> ids, string modelIdentifier)
        {
            var bulkOperationResult = new BulkOperationException();
            var passCount = 0;
            var failCount = 0;

            // One failing ID does not stop the loop; every ID is attempted.
            foreach (var id in ids)
            {
                try
                {
                    operationDelegate(id);
                    passCount++;
                }
                catch (Exception ex)
                {
                    FindEntityByID(new object[] { id });
                    bulkOperationResult.Add(ex, typeof(ModelType).Name, id.ToString(), modelIdentifier);
                    failCount++;
                }
            }

            bulkOperationResult.PassCount = passCount;
            bulkOperationResult.FailCount = failCount;

            // Throws only if at least one ID failed, carrying both counts; an empty ID list
            // returns quietly.
            if (bulkOperationResult.Reports.Any())
            {
                throw bulkOperationResult;
            }
        }
    }
}
