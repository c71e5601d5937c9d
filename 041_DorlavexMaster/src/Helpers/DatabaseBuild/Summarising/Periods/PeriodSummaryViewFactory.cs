/*
 * Factory that returns a PeriodSummaryView already filled with its query components, so callers
 * never receive an unloaded one.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    internal class PeriodSummaryViewFactory : IPeriodSummaryViewFactory
    {
        public PeriodSummaryViewFactory(IQueryComponentsProvider queryComponentsProvider)
        {
            QueryComponentsProvider = queryComponentsProvider ?? throw new ArgumentNullException(nameof(queryComponentsProvider));
        }

        private IQueryComponentsProvider QueryComponentsProvider { get; }
        public IPeriodSummaryView CreatePeriodSummaryView(
            IEnumerable<Stream> allStreams, 
            IEnumerable<Dimension> allDimensions, 
            SummaryPeriodType periodType, 
            SummaryDimensions dimensions,
            SummaryType summaryType,
            bool includeQuantaBInViews)
        {
            // Constructs and loads in one expression; the view's constructor throws
            // ArgumentNullException for a null periodType or dimensions before any loading.
            return new PeriodSummaryView(periodType, dimensions, QueryComponentsProvider).LoadComponents(
                allStreams,
                allDimensions,
                summaryType,
                includeQuantaBInViews
            );
        }
    }
}
