using static Dorlavex.Database.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods;
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    /// <summary>Provides FactSourceQueryComponents, which can be used to fetch and manipulate data from the output of a ISummarisation process.</summary>
    internal interface IQueryComponentsProvider
    {
        /// <summary>Gets all query components for PeriodSummary fetch and manipulation.</summary>
        IEnumerable<IFactSourceQueryComponent> GetForQuantaAll(bool includeQuantaBInViews);

        /// <summary>Gets all query components for PeriodSummaryMTD fetch and manipulation.</summary>
        IEnumerable<IFactSourceQueryComponent> GetForPeriodSummaryMTD(bool includeQuantaBInViews);

        /// <summary>Gets all query components for a PeriodSummary source fetch and manipulation.</summary>
        IEnumerable<IFactSourceQueryComponent> GetForPeriodSummary(
            IEnumerable<Stream> allStreams,
            IEnumerable<Dimension> allDimensions,
            SummaryPeriodType periodType,
            ISummaryDimensions summaryDimensions,
            SummaryType summaryType,
            bool includeQuantaBInViews
            );
    }
}
