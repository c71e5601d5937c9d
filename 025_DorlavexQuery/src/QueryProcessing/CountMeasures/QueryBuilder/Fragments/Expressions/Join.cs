/*
 * Describes one join clause that the collector renders as kind, target, on, condition, e.g. " left
 * join [Entity_3] on a = b". The kind defaults to inner join unless the two-argument constructor
 * sets it. The condition comes from WithConditionalList, which must be called before rendering
 * because the collector reads JoinStatement without a null check.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class Join : IQueryFragment
    {
        public enum JoinType
        {
            FullJoin,
            InnerJoin,
            LeftJoin,
            RightJoin
        }

        private JoinType JoinKind { get; } = JoinType.InnerJoin;

        /// <summary>
        /// Maps each of the four join kinds to its SQL keyword pair.
        /// </summary>
        private static readonly IReadOnlyDictionary<JoinType, string> s_joinTypeDictionary = new ReadOnlyDictionary<JoinType, string>(new Dictionary<JoinType, string>
        {
            { JoinType.FullJoin, "full join" },
            { JoinType.InnerJoin, "inner join" },
            { JoinType.LeftJoin, "left join" },
            { JoinType.RightJoin, "right join" }
        });

        public Join(IQueryFragment entityReference, JoinType joinKind)
        {
            DataEntityReference = entityReference;
            JoinKind = joinKind;
        }

        public Join(QuotedIdentifier reference)
        {
            DataEntityReference = reference;
        }

        public Join(IQueryFragment reference)
        {
            DataEntityReference = reference;
        }

        internal IQueryFragment DataEntityReference { get; }
        internal FragmentCollection JoinStatement { get; set; }

        public string JoinKindString
        {
            get
            {
                // Only a value outside the four named kinds, such as a cast integer, misses the
                // table and yields null.
                if (!s_joinTypeDictionary.TryGetValue(JoinKind, out var joinString))
                {
                    return null;
                }

                return joinString;
            }
        }

        public void Accept(IQueryShardCollector collector)
        {
            collector.Visit(this);
        }

        public Join WithConditionalList(FragmentCollection conditionList)
        {
            // Replaces any earlier condition and returns this, so it chains after the constructor.
            JoinStatement = conditionList;
            return this;
        }
    }
}
