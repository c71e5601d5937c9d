using static Dorlavex.Database.Constants;
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    /// <summary>Provides an instance of IPeriodSummaryView, which allows accessing Period related columns of a PeriodSummary table.</summary>
    internal interface IPeriodSummaryViewFactory
    {
        /// <summary>Provides an instance of IPeriodSummaryView for a set of parameters.</summary>
        /// <param name="allStreams">IEnumerable of Stream objects.</param>
        /// <param name="allDimensions">IEnumerable of Dimension objects.</param>
        /// <param name="periodType">Represents the period type.</param>
        /// <param name="dimensions">Represents what will be selected as the Dimensions of the view.</param>
        /// <param name="summaryType">Represents the type of period summary that should be referenced by the view.</param>
        /// <param name="includeQuantaBInViews">Determines whether or not QuantaB columns should be included in the view.</param>
        IPeriodSummaryView CreatePeriodSummaryView(
            IEnumerable<Stream> allStreams,
            IEnumerable<Dimension> allDimensions,
            SummaryPeriodType periodType,
            SummaryDimensions dimensions,
            SummaryType summaryType,
            bool includeQuantaBInViews
            );
    }
}
