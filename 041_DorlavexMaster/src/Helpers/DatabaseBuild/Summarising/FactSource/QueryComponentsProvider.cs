/*
 * Chooses which fact sources a summary query reads and returns them in order as query components,
 * with QuantaB appended last whenever includeQuantaBInViews is set. The connection is used only to
 * check whether a per-period transaction view exists in dbo.
 */
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class QueryComponentsProvider : IQueryComponentsProvider
    {
        public QueryComponentsProvider(IWrappedSqlConnection sqlConnection)
        {
            SqlConnection = sqlConnection;
        }

        private IWrappedSqlConnection SqlConnection { get; }

        /// <summary>
        /// GetForQuantaAll and GetForPeriodSummaryMTD return the same list: Quanta, optionally
        /// followed by QuantaB.
        /// </summary>
        public IEnumerable<IFactSourceQueryComponent> GetForQuantaAll(bool includeQuantaBInViews)
        {
            var viewContents = new List<IFactSourceQueryComponent> { new Quanta() };
            if (includeQuantaBInViews)
            {
                viewContents.Add(new QuantaB());
            }

            return viewContents;
        }

        public IEnumerable<IFactSourceQueryComponent> GetForPeriodSummaryMTD(bool includeQuantaBInViews)
        {
            var viewContents = new List<IFactSourceQueryComponent> { new Quanta() };
            if (includeQuantaBInViews)
            {
                viewContents.Add(new QuantaB());
            }

            return viewContents;
        }

        public IEnumerable<IFactSourceQueryComponent> GetForPeriodSummary(IEnumerable<global::Dorlavex.Master.Models.Project.Stream> allStreams, IEnumerable<Dimension> allDimensions, SummaryPeriodType periodType, ISummaryDimensions summaryDimensions, SummaryType summaryType, bool includeQuantaBInViews)
        {
            var viewContents = new List<IFactSourceQueryComponent>();

            if (summaryType == SummaryType.Quanta)
            {
                //Because there are no indexed views on quanta we fall back to using Quanta if SummaryType is Quanta (instead of Quanta_{PeriodType})
                viewContents.Add(new Quanta());
            }
            else
            {
                // Constructing the view can throw ArgumentException for a Full summary when a
                // summary dimension's parent is missing from allDimensions.
                var periodTransactionView = new PeriodTransactionView(summaryType, periodType, summaryDimensions, allDimensions);
                var quantaPeriodTable = new QuantaPeriodTable(periodType);

                //Check Indexed view exists and we have received a summaryDimensions with a max of 3 unique parents            
                if (summaryDimensions.HasMaxNumberOfUniqueParents && !SqlConnection.DoesViewExist(periodTransactionView.Name.Name, "dbo"))
                {
                    // The existence check runs only when there are three unique parents. With
                    // fewer, the view is assumed to exist; with three and no view, the period
                    // table is used unfiltered.
                    viewContents.Add(quantaPeriodTable);
                }
                else if (allStreams.Any(s => s.HasAnyDataItemMappedDirectlyToAChildDimension))
                {
                    // For example, stream A with a child-dimension mapping and stream B without
                    // one give two filtered sources: the view for B and the period table for A.
                    var periodAndDimensionSourcedView = new AssumeQuantaContainsDataWithNoTopLevelDimensionMappedComponent(periodTransactionView, quantaPeriodTable, allStreams);
                    viewContents.Add(periodAndDimensionSourcedView);
                }
                else
                {
                    // No stream maps to a child dimension, so the transaction view alone covers
                    // all streams.
                    viewContents.Add(periodTransactionView);
                }
            }

            if (includeQuantaBInViews)
            {
                viewContents.Add(new QuantaB());
            }

            return viewContents;
        }
    }
}
