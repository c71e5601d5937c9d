/*
 * Internal widget context that combines the public widget contract with entity-type and queryable
 * access, and returns a set of database ids for a nested widget entity.
 */
using System.Collections.Generic;
using EFWidget = Dorlavex.Master.Entities.Widget;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;

namespace Dorlavex.Master.Contexts
{
    internal interface IInternalWidgetContext : IEntityTypeContext<Widget, EFWidget>, IQueryableContext<Widget>, IWidgetContext
    {
        ISet<int> GetNestedDatabaseIDs(EFWidget nestedWidgetEntity);
    }
}
