/*
 * Compares a function expression with one struct value; a DAY function on a column, value 15 and
 * LessThanOrEqualTo render as DAY(column) <= 15.
 */
namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class ExpressionAndValuePredicate<T> : Predicate where T : struct
    {
        public ExpressionAndValuePredicate(FunctionExpression expression, T value, PredicateType predicateType) : base(predicateType)
        {
            Expression = expression;
            Value = value;
        }

        public FunctionExpression Expression { get; }

        public T Value { get; }

        public override string ToString() => $"{Expression} {PredicateTypeAsSqlText} {Value}";
    }
}
