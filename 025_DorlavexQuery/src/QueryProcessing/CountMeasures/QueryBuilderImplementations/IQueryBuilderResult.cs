using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    /// <summary>
    /// What a mode builder produces: the main and total SQL, the display formatting and the query structure.
    /// </summary>
    internal interface IQueryBuilderResult
    {
        IQueryFragment MainSql { get; set; }

        IQueryFragment TotalSql { get; set; }

        IList<string> Formatting { get; set; }

        OverallQueryStructure QueryStructure { get; set; }
    }
}
