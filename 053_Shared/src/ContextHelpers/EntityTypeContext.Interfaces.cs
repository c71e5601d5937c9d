/*
 * Declares contracts that pair a model type with an entity type: a provider of a string-to-string
 * property-name map, and a context that holds the same map, adds entities, converts single
 * entities or sequences of them into models, and looks entities up by one or more key values.
 */
using Shared.EF.Context;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Shared.ContextHelpers
{
    #region Types

    public interface IModelToEntityPropertiesMappingProvider
    {
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
    }

    public interface IEntityTypeContext<ModelType, EntityType>
        where EntityType : class
    {
        Dictionary<string, string> ModelToEntityPropertiesMap { get; }
        void AddEntity(EntityType entity);
        ModelType CreateModelFromEntity(EntityType entity);
        IEnumerable<ModelType> CreateModelsFromEntities(IEnumerable<EntityType> entities);
        EntityType FindEntityByID(params object[] keyValues);
        EntityType GetEntityByID(params object[] keyValues);
    }

    #endregion
}
