/*
 * Holds an ordered list of named CTEs and renders them after a with keyword through the collector.
 * Add rejects a CTE whose quoted name equals one already present, because List.Contains uses the
 * name-only equality of CommonTableExpression. Add returns this so calls can chain.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using System;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments
{
    internal class CommonTableExpressions : IQueryFragment
    {
        internal FragmentCollection CTEs => new FragmentCollection(CurrentCTEs);
        private IList<CommonTableExpression> CurrentCTEs { get; } = new List<CommonTableExpression>();

        public void Accept(IQueryShardCollector collector)
        {
            collector.Visit(this);
        }

        public CommonTableExpressions Add(CommonTableExpression cte)
        {
            if (CurrentCTEs.Contains(cte))
            {
                throw new Exception("You cannot use an existing CTE name");
            }

            CurrentCTEs.Add(cte);

            return this;
        }
    }
}
