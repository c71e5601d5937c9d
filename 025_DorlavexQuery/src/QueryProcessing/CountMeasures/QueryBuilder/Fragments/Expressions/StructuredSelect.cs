/*
 * Collects the clauses of one select statement and lets the collector emit them in a fixed order:
 * select list, from, source, single join, join collection, where, group by, having, then union
 * all. That order comes from the collector, not from the order of the With calls. Only the select
 * list is required; every other slot is skipped while it is null.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class StructuredSelect : IQueryFragment
    {
        /// <summary>
        /// The constructor overloads restrict the from source to a database-qualified name, a
        /// quoted identifier, a fragment collection, raw text or an aliased expression.
        /// </summary>
        public StructuredSelect(FullyQualifiedDataEntityReference entityReference)
        {
            DataEntityReference = entityReference;
        }

        public StructuredSelect(QuotedIdentifier entityReference)
        {
            DataEntityReference = entityReference;
        }

        public StructuredSelect(FragmentCollection entityReferences)
        {
            DataEntityReference = entityReferences;
        }

        public StructuredSelect(StringContent entityReference)
        {
            DataEntityReference = entityReference;
        }

        public StructuredSelect(AliasedExpression entityReference)
        {
            DataEntityReference = entityReference;
        }

        internal IQueryFragment DataEntityReference { get; }
        internal GroupBy GroupBy { get; private set; }
        internal Join Join { get; private set; }
        internal ExpressionCollection Joins { get; private set; }
        internal Union Union { get; private set; }
        /// <summary>
        /// The select slot is rendered as given with no keyword added, so a bare column list would
        /// be emitted without the select keyword; a Select instance writes it itself.
        /// </summary>
        internal IQueryFragment Select { get; private set; }
        internal Where Where { get; private set; }
        internal Having Having { get; private set; }

        public void Accept(IQueryShardCollector collector)
        {
            collector.Visit(this);
        }

        /// <summary>
        /// A raw QueryPart is wrapped in a new GroupBy here, while the other overload stores the
        /// given GroupBy as it is.
        /// </summary>
        public StructuredSelect WithGroupBy(QueryPart groupByExpression)
        {
            this.GroupBy = new GroupBy(groupByExpression);

            return this;
        }

        public StructuredSelect WithGroupBy(GroupBy groupByExpression)
        {
            this.GroupBy = groupByExpression;

            return this;
        }

        public StructuredSelect WithJoin(Join join)
        {
            this.Join = join;

            return this;
        }

        public StructuredSelect WithJoins(ExpressionCollection joins)
        {
            Joins = joins;

            return this;
        }

        public StructuredSelect WithSelect(IQueryFragment select)
        {
            this.Select = select;

            return this;
        }

        public StructuredSelect WithWhere(Where where)
        {
            this.Where = where;

            return this;
        }

        public StructuredSelect WithHaving(Having having)
        {
            this.Having = having;

            return this;
        }

        public StructuredSelect WithUnion(Union union)
        {
            this.Union = union;

            return this;
        }
    }
}
