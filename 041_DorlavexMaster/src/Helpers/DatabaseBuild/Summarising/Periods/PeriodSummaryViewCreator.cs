/*
 * Creates the SQL view for one period and up to three dimensions, plus an MTD view when the period
 * is the MTD period. Create builds a SummaryDimensions and has PeriodSummaryViewFactory load the
 * view's components. Each component query is turned into SQL through a chain of Configure steps,
 * and the results are joined into a view definition named after the view and run. The MTD view is
 * then built the same way from PeriodSummaryViewMTD with MTD filters added, and is executed only
 * when that Maybe has a value.
 */
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Query;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;
using Dorlavex.Master.Models.Project;
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    internal class PeriodSummaryViewCreator
    {
        public PeriodSummaryViewCreator(
            ISqlExecutor sqlExecutor, 
            IQueryComponentsProvider queryComponentsProvider)
        {
            SqlExecutor = sqlExecutor ?? throw new ArgumentNullException(nameof(sqlExecutor));
            QueryComponentsProvider = queryComponentsProvider ?? throw new ArgumentNullException(nameof(queryComponentsProvider));
        }

        private ISqlExecutor SqlExecutor { get; }
        private IQueryComponentsProvider QueryComponentsProvider { get; }

        public void Create(
            SummaryType type,
            MTDTimes mtdTimes,
            bool includeQuantaBInViews,
            IEnumerable<Stream> allStreams, 
            IEnumerable<Dimension> allDimensions, 
            IEnumerable<Scalar> allScalars,
            EntityTableRepository entityTableRepository,
            SummaryPeriodType periodType,
            Dimension dimension1,
            Dimension dimension2 = null,
            Dimension dimension3 = null)
        {
            // Which trailing dimensions are null decides the dimension count; see
            // CreateSummaryDimensions.
            var summaryDimensions = CreateSummaryDimensions( dimension1, dimension2, dimension3 );
            
            var periodSummaryView = new PeriodSummaryViewFactory(QueryComponentsProvider).CreatePeriodSummaryView(
                allStreams,
                allDimensions,
                periodType,
                summaryDimensions,
                type,
                includeQuantaBInViews
            );

            var queryFactory = new SummarisationQueryFactory( periodType );
            // Each query gets period index columns, dimension columns resolved through
            // entityTableRepository, scalar aggregates and, where applicable, group-bys, in that
            // order, before rendering; AsViewDefinition then combines the SQL strings into one
            // definition.
            var summaryViewDef = periodSummaryView
                        .GetQueries( queryFactory )
                        .Select( query =>
                            query
                                .ConfigureOutputPeriodIndexColumns( periodType )
                                .ConfigureOutputDimensionColumns( summaryDimensions, entityTableRepository )
                                .ConfigureMeasureAggregates( allScalars )
                                .ConfigureGroupBysIfApplicable( periodType, summaryDimensions )
                                .AsSql()
                        )
                        .AsViewDefinition( (Identifier)periodSummaryView.Name );
            // The main view is executed before the MTD view is considered.
            SqlExecutor.Execute( summaryViewDef );

            // The Maybe has no value unless periodType is the MTD period, so Map and Execute do
            // nothing for other periods.
            var maybePeriodSummaryViewMTD = PeriodSummaryViewMTD.Create( periodType, summaryDimensions, QueryComponentsProvider );
            maybePeriodSummaryViewMTD.Map( periodSummaryViewMTD =>
            {
                periodSummaryViewMTD.LoadComponents( includeQuantaBInViews );
                return periodSummaryViewMTD
                    .GetQueries( queryFactory )
                    .Select( query =>
                        query
                            .ConfigureOutputPeriodIndexColumns( periodType )
                            .ConfigureOutputDimensionColumns( (IEnumerable<Dimension>)summaryDimensions )
                            .ConfigureMeasureAggregates( allScalars )
                            .ConfigureMTDFilters( mtdTimes, periodType )
                            .ConfigureGroupBysIfApplicable( periodType, summaryDimensions )
                            .AsSql()
                    )
                    .AsViewDefinition( (Identifier)periodSummaryViewMTD.Name );
            } ).Execute( viewDef => SqlExecutor.Execute( viewDef ) );
        }

        private SummaryDimensions CreateSummaryDimensions(
            Dimension dimension1,
            Dimension dimension2 = null,
            Dimension dimension3 = null
        )
        {
            // dimension3 is checked only when dimension2 is set: (d1, null, d3) yields a
            // single-dimension SummaryDimensions holding d1.
            if ( dimension2 == null ) return SummaryDimensions.Create( dimension1 );

            return dimension3 == null ? SummaryDimensions.Create( dimension1, dimension2 ) : SummaryDimensions.Create( dimension1, dimension2, dimension3 );
        }
    }
}
