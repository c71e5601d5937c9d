using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Periods
{
    /// <summary>Represents a view which contains a subset of columns of a PeriodSummary table in the sync database.</summary>
    internal interface IPeriodSummaryView : IFactSourceQueryComponent
    {
        /// <summary>Gets the name of the view.</summary>
        string Name { get; }
    }
}
