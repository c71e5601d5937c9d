/*
 * Adds to the defined period context a check that a period belongs to a database, and a conversion
 * from the entity to its model.
 */
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts.Internal.Interfaces;

internal interface IInternalDefinedPeriodContext : IDefinedPeriodContext, IEntityTypeContext<DefinedPeriod, Entities.DefinedPeriod>
{
    bool DoesDefinedPeriodBelongToDatabase(int definedPeriodID, int databaseID);
    DefinedPeriod CreateModelFromEntity(Entities.DefinedPeriod entity);
}
