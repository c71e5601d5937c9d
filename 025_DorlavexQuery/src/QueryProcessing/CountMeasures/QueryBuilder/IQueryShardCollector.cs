/*
 * Declares the visitor that SQL fragments write themselves into. A fragment's Accept calls back
 * the Visit overload for its own class, and an implementer builds the text from those calls.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder
{
    /// <summary>
    /// Visitor over the query fragments: each fragment kind that writes text itself has a Visit.
    /// </summary>
    internal interface IQueryShardCollector
    {
        /// <summary>
        /// Overloads are picked at compile time from the argument's static type. An Accept must
        /// therefore pass this from the fragment's own class for the matching Visit to run.
        /// </summary>
        void Visit(QuotedIdentifier quotedIdentifier);

        void Visit(QueryPart queryPart);

        void Visit(BracketedExpression bracketedExpression);

        void Visit(StringContent stringContent);

        void Visit(CommonTableExpressions commonTableExpressions);

        void Visit(FragmentCollection fragmentCollection);

        void Visit(FullyQualifiedDataEntityReference fullyQualifiedDataEntityReference);

        void Visit(StructuredSelect structuredSelect);

        void Visit(Join join);

        void Visit(BooleanExpression booleanExpression);

        void Visit(ColumnReference columnReference);

        void Visit(GenericExpression genericExpression);

        /// <summary>
        /// A new fragment kind that writes its own text needs an overload here, and every
        /// implementer must then add it too.
        /// </summary>
        void Visit(StructuredCase structuredCase);
    }
}
