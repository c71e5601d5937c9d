/*
 * Holds the query components for one period and dimension combination's summary view, collected
 * from an IQueryComponentsProvider and stored through the inherited Add of
 * FactSourceQueryComposite. Construct it with the period type, dimensions and provider, then call
 * LoadComponents before asking for queries.
 */
using System;
using System.Collections.Generic;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    internal class PeriodSummaryView : FactSourceQueryComposite, IPeriodSummaryView
    {
        public PeriodSummaryView(
            SummaryPeriodType periodType, 
            SummaryDimensions dimensions, 
            IQueryComponentsProvider queryComponentsProvider)
        {
            PeriodType = periodType ?? throw new ArgumentNullException(nameof(periodType));
            Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
            QueryComponentsProvider = queryComponentsProvider ?? throw new ArgumentNullException(nameof(queryComponentsProvider));
        }

        /// <summary>
        /// For a period whose NameOrID is Week, the name is Summary_Week_ followed by the
        /// dimensions' concatenated IDs.
        /// </summary>
        public string Name => $"{"Summary"}_{PeriodType.NameOrID}_{Dimensions.ToConcatenatedIDs()}";

        private SummaryPeriodType PeriodType { get; }
        private SummaryDimensions Dimensions { get; }
        private IQueryComponentsProvider QueryComponentsProvider { get; }

        public IPeriodSummaryView LoadComponents(
            IEnumerable<Stream> allStreams, 
            IEnumerable<Dimension> allDimensions,
            SummaryType summaryType,
            bool includeQuantaBInViews)
        {
            // Every component the provider returns is added in order, and a second call adds the
            // returned components again. Returns this so creation and loading chain in one
            // expression.
            foreach (var component in QueryComponentsProvider.GetForPeriodSummary(
                allStreams, 
                allDimensions, 
                PeriodType, 
                Dimensions,
                summaryType,
                includeQuantaBInViews))
            {
                Add(component);
            }
            
            return this;
        }
    }
}
