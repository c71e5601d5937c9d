/*
 * Base for model and entity contexts: it binds the base class to the DbContext set for the entity
 * type and keeps the DbContext for subclasses. It also offers helpers to gather a model's
 * validation messages and to copy model properties onto an entity, optionally skipping named
 * properties.
 */
using System.Collections.Generic;
using Shared.ContextHelpers;
using Shared.EF.Context;
using Shared.Extensions;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts;

public abstract class EntityContext<ModelType, EntityType> : EntityTypeContext<ModelType, EntityType>
    where EntityType : class
{
    protected EntityContext(IDbContext dbContext) : base(dbContext.Set<EntityType>())
    {
        DbContext = dbContext;
    }

    protected IDbContext DbContext { get; }

    /// <summary>
    /// Returns a list so callers can append their own reference checks before deciding whether to
    /// throw.
    /// </summary>
    internal static List<Message> ValidateModel(ModelType model)
    {
        return ValidationUtilities.GetValidationMessages(model);
    }
        
    internal void MapModelToEntity(ModelType model, EntityType entity, IEnumerable<string> excludedProperties = null)
    {
        ObjectExtensions.CopyProperties(entity, model, null, excludedProperties, ModelToEntityPropertiesMap);
    }
}
