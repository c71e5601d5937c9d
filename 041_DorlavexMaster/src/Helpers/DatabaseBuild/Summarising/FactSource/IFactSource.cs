using Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal interface IFactSource : IDbObject
    {
        /// <summary>Gets the level of summarisation provided by this FactSource, including the quanta that it supports.</summary>
        SummarisationLevel SummarisationLevel { get; }

        /// <summary>Gets a value indicating whether this FactSource has a RecordCount column.</summary>
        bool HasRecordCount { get; }

        /// <summary>Gets a value indicating whether this FactSource has a CountBig column.</summary>
        bool HasCountBig { get; }


        /// <summary>
        /// Says whether the source is an indexed view.
        /// </summary>
        bool IsIndexedView { get; }
    }
}
