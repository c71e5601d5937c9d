/*
 * Base for fact sources that also act as query components. By default a source contributes exactly
 * one query, which the factory builds from the source itself.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal abstract class FactSource : IFactSource, IFactSourceQueryComponent
    {
        public abstract SummarisationLevel SummarisationLevel { get; }
        public abstract bool HasRecordCount { get; }
        public abstract bool HasCountBig { get; }
        public abstract bool IsIndexedView { get; }
        public abstract Identifier Name { get; }

        public virtual IEnumerable<IFactSourceQuery> GetQueries(IFactSourceQueryFactory summarisationQueryFactory)
        {
            // Passes this, so a wrapping subclass hands the factory itself rather than its inner
            // source.
            yield return summarisationQueryFactory.Create(this);
        }
    }
}
