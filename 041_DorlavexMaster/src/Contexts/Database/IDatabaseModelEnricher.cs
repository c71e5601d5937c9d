/*
 * Returns the EFDatabase entities that match a caller's expression predicate, in enriched form.
 */
using Dorlavex.Master.Entities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Dorlavex.Master.Contexts.Database {
    public interface IDatabaseModelEnricher {
        IEnumerable<EFDatabase> FilteredEnrichedEfDatabases(Expression<Func<EFDatabase, bool>> predicate);
    }
}
