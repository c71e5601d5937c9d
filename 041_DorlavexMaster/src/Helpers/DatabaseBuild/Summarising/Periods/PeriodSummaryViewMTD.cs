/*
 * Month-to-date counterpart of PeriodSummaryView: a composite of query components that can be
 * obtained only through Create, which yields a value only for the MTD period. Call LoadComponents
 * before asking for queries.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    internal class PeriodSummaryViewMTD : FactSourceQueryComposite, IPeriodSummaryView
    {
        private const int MtdPeriodID = -2;

        private PeriodSummaryViewMTD(
            SummaryDimensions dimensions,
            IQueryComponentsProvider queryComponentsProvider
        )
        {
            Dimensions = dimensions ?? throw new ArgumentNullException(nameof(dimensions));
            QueryComponentsProvider = queryComponentsProvider ?? throw new ArgumentNullException(nameof(queryComponentsProvider));
        }

        /// <summary>
        /// The name casts MtdPeriodID to the PeriodType enum, so it shows that enum's text for the
        /// value rather than a NameOrID, followed by the dimension IDs and _MTD.
        /// </summary>
        public string Name => $"Summary_{(Dorlavex.Query.Constants.PeriodType)MtdPeriodID}_{Dimensions.ToConcatenatedIDs()}_MTD";

        private SummaryDimensions Dimensions { get; }
        private IQueryComponentsProvider QueryComponentsProvider { get; }

        public static Maybe<PeriodSummaryViewMTD> Create(
            SummaryPeriodType periodType,
            SummaryDimensions dimensions,
            IQueryComponentsProvider queryComponentsProvider
        )
        {
            // Returning null converts to an empty Maybe for any other period ID.
            return periodType.ID != MtdPeriodID ? null : new PeriodSummaryViewMTD( dimensions, queryComponentsProvider );
        }

        public IPeriodSummaryView LoadComponents(
            bool includeQuantaBInViews
        )
        {
            // Components come from GetForPeriodSummaryMTD, which takes only the QuantaB flag; the
            // method returns itself for chaining.
            foreach ( var component in QueryComponentsProvider.GetForPeriodSummaryMTD( includeQuantaBInViews ) )
            {
                Add( component );
            }

            return this;
        }
    }
}
