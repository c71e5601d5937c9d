/*
 * Walks a tree of query fragments and appends SQL text to one StringBuilder. Each fragment's
 * Accept calls back the matching Visit overload, and composite visits call Accept on their
 * children, so the text follows the tree depth-first. Spacing comes only from QueryPart padding,
 * so runs of spaces appear. The builder is never cleared, so GetQuery returns everything appended
 * so far.
 */
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions;
using Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.References;
using System.Text;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder
{
    internal class QueryShardCollector : IQueryShardCollector
    {
        private StringBuilder QueryStrings { get; } = new StringBuilder();
        public string GetQuery() => QueryStrings.ToString();
        public void Visit(QuotedIdentifier identifier)
        {
            QueryStrings.Append("[");
            identifier.Name.Accept(this);
            QueryStrings.Append("]");
        }
        /// <summary>
        /// Padding both sides lets keywords and delimiters be joined without adding their own
        /// spaces.
        /// </summary>
        public void Visit(QueryPart fragment)
        {
            QueryStrings.Append(" ");
            fragment.Content.Accept(this);
            QueryStrings.Append(" ");
        }

        public void Visit(BracketedExpression expression)
        {
            QueryStrings.Append("(");
            expression.Expression.Accept(this);
            QueryStrings.Append(")");
        }

        public void Visit(StringContent content)
        {
            QueryStrings.Append(content.Content);
        }
        /// <summary>
        /// Emits " with " and then the CTE list, each item rendering as [name] as (query).
        /// </summary>
        public void Visit(CommonTableExpressions expressions)
        {
            new QueryPart("with").Accept(this);

            expressions.CTEs.Accept(this);
        }

        /// <summary>
        /// The delimiter goes between items only: with three items it is written twice, with one
        /// item never, and an empty collection writes nothing. Each delimiter passes through
        /// QueryPart, so and becomes " and ".
        /// </summary>
        public void Visit(FragmentCollection collection)
        {
            for (var i = 0; i < collection.Fragments.Count; i++)
            {
                collection.Fragments[i].Accept(this);
                if (i + 1 < collection.Fragments.Count)
                {
                    new QueryPart(collection.Delimiter).Accept(this);
                }
            }
        }

        public void Visit(FullyQualifiedDataEntityReference reference)
        {
            reference.DatabaseReference.Accept(this);
            new StringContent("..").Accept(this);
            reference.DataEntityReference.Accept(this);
        }

        public void Visit(StructuredSelect structuredSelect)
        {
            // The select slot must be set; every later part is optional and checked for null. The
            // from keyword is always written here, so the select fragment must not add its own.
            structuredSelect.Select.Accept(this);
            new QueryPart("from").Accept(this);

            structuredSelect.DataEntityReference.Accept(this);

            // A single Join and a join collection can both be set, and the single one is written
            // first.
            if (structuredSelect.Join != null)
            {
                structuredSelect.Join.Accept(this);
            }

            if (structuredSelect.Joins != null)
            {
                structuredSelect.Joins.Accept(this);
            }

            if (structuredSelect.Where != null)
            {
                structuredSelect.Where.Accept(this);
            }

            if (structuredSelect.GroupBy != null)
            {
                structuredSelect.GroupBy.Accept(this);
            }

            if (structuredSelect.Having != null)
            {
                structuredSelect.Having.Accept(this);
            }

            if (structuredSelect.Union != null)
            {
                structuredSelect.Union.Accept(this);
            }
        }

        public void Visit(Join join)
        {
            // Writes the kind, target, on and condition in that order. JoinStatement is read
            // without a null check, so the condition must be set before rendering.
            new QueryPart(join.JoinKindString).Accept(this);
            join.DataEntityReference.Accept(this);

            new QueryPart("on").Accept(this);
            join.JoinStatement.Accept(this);
        }

        public void Visit(BooleanExpression booleanExpression)
        {
            // Writes LHS, then the evaluator padded by QueryPart, then RHS, e.g. [a] = 3 with
            // spaces around the evaluator.
            booleanExpression.LHS.Accept(this);
            new QueryPart(booleanExpression.Evaluator).Accept(this);
            booleanExpression.RHS.Accept(this);
        }

        public void Visit(ColumnReference columnReference)
        {
            // The dot is raw StringContent, so no spaces surround it, as in [t].[c].
            columnReference.Table.Accept(this);
            new StringContent(".").Accept(this);
            columnReference.Column.Accept(this);
        }

        public void Visit(GenericExpression genericExpression)
        {
            genericExpression.ExpressionName.Accept(this);
            genericExpression.Expression.Accept(this);
        }

        private static readonly IQueryFragment CASE = new StringContent("case");
        private static readonly IQueryFragment WHEN = new StringContent("when");
        private static readonly IQueryFragment THEN = new StringContent("then");
        private static readonly IQueryFragment ELSE = new StringContent("else");
        private static readonly IQueryFragment END = new StringContent("end");

        public void Visit(StructuredCase structuredCase)
        {
            // Null case, when and then parts become StringContent.Empty so their keywords still
            // appear, and each gap is a padded space delimiter. For example, Case(x, 1) gives
            // case, an empty operand, when x then 1 end.
            var expression = new FragmentCollection(" ")
                .Append(CASE)
                    .Append(structuredCase.CaseExpression ?? StringContent.Empty)
                .Append(WHEN)
                    .Append(structuredCase.WhenExpression ?? StringContent.Empty)
                .Append(THEN)
                    .Append(structuredCase.ThenExpression ?? StringContent.Empty);

            // The else keyword is emitted only when an else part exists, so a CASE without one
            // never gets a bare else.
            if (structuredCase.ElseExpression != null)
            {
                expression.Append(ELSE)
                    .Append(structuredCase.ElseExpression);
            }

            expression.Append(END);

            expression.Accept(this);
        }
    }
}
