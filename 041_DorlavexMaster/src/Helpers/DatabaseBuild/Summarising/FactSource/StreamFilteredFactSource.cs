/*
 * Wraps another fact source, copying its name and flags, and narrows its single query to a set of
 * streams. GetQueries builds the query through the base class with this wrapper as the source,
 * then calls ConfigureStreamsFilter on it with the stored streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Dorlavex.Master.Models.Project;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class StreamFilteredFactSource : FactSource
    {
        public StreamFilteredFactSource(IFactSource wrappedFactSource, IEnumerable<Stream> filterStreams)
        {
            WrappedFactSource = wrappedFactSource;
            FilterStreamIDs = filterStreams;
        }

        private IFactSource WrappedFactSource { get; }
        /// <summary>
        /// Holds Stream objects despite its name, and the sequence is stored as passed without
        /// being materialised.
        /// </summary>
        private IEnumerable<Stream> FilterStreamIDs { get; }

        public override Identifier Name => WrappedFactSource.Name;
        public override SummarisationLevel SummarisationLevel => WrappedFactSource.SummarisationLevel;
        public override bool HasRecordCount => WrappedFactSource.HasRecordCount;
        public override bool HasCountBig => WrappedFactSource.HasCountBig;
        public override bool IsIndexedView => WrappedFactSource.IsIndexedView;

        public override IEnumerable<IFactSourceQuery> GetQueries(IFactSourceQueryFactory summarisationQueryFactory)
        {
            // Single throws unless the base yields exactly one query, and the base implementation
            // always yields one.
            var summarisationQuery = base.GetQueries(summarisationQueryFactory).Single();
            summarisationQuery.ConfigureStreamsFilter(FilterStreamIDs);

            return new List<IFactSourceQuery> { summarisationQuery };
        }
    }
}
