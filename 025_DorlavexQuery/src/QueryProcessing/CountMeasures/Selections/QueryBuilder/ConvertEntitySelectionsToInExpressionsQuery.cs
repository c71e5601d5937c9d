/*
 * Carries the entity IDs per dimension and the dimension that the IN conditions are being built
 * for.
 */
using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Entities;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections.QueryBuilder
{
    internal class ConvertEntitySelectionsToInExpressionsQuery : IQuery<IEnumerable<In>>
    {
        /// <summary>
        /// Compared with each selection's dimension ID to choose between the entity table ID and
        /// the summary view column.
        /// </summary>
        public int CurrentDimensionId { get; set; }

        public EntitySelections EntitySelections { get; set; }
    }
}
