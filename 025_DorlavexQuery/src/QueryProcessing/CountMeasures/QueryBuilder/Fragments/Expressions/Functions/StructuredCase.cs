/*
 * Holds the parts of one CASE expression with a single when/then pair; the collector turns it into
 * case operand when condition then result [else value] end. Each With method replaces its part and
 * returns this, so calls chain in any order. A null case, when or then part is written as empty
 * text while its keyword stays, and a null else drops the else clause.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Functions
{
    internal class StructuredCase : IQueryFragment
    {
        internal IQueryFragment CaseExpression { get; private set; }
        internal IQueryFragment WhenExpression { get; private set; }
        internal IQueryFragment ThenExpression { get; private set; }
        internal IQueryFragment ElseExpression { get; private set; }

        public StructuredCase WithCaseExpression(IQueryFragment caseExpression)
        {
            CaseExpression = caseExpression;

            return this;
        }

        public StructuredCase WithWhenExpression(IQueryFragment whenExpression)
        {
            WhenExpression = whenExpression;

            return this;
        }

        public StructuredCase WithThenExpression(IQueryFragment thenExpression)
        {
            ThenExpression = thenExpression;

            return this;
        }

        public StructuredCase WithElseExpression(IQueryFragment elseExpression)
        {
            ElseExpression = elseExpression;

            return this;
        }

        public void Accept(IQueryShardCollector collector)
        {
            collector.Visit(this);
        }
    }
}
