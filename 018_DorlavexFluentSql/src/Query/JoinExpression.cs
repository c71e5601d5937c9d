/*
 * Starts a join between two table sources and finishes it with a search condition. The extension
 * methods choose the join operator and build a JoinExpression. On wraps that expression and its
 * predicate in a JoinedTable, which is itself a table source, so a further join can be chained
 * onto the result of an earlier one.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Query
{
    public static class TableSourceExtensions
    {
        public static JoinExpression InnerJoin(this ITableSource leftOperand, ITableSource rightOperand)
        {
            return new JoinExpression(leftOperand, JoinOperator.Inner, rightOperand);
        }

        public static JoinExpression LeftJoin(this ITableSource leftOperand, ITableSource rightOperand)
        {
            return new JoinExpression(leftOperand, JoinOperator.Left, rightOperand);
        }

        public static JoinExpression RightJoin(this ITableSource leftOperand, ITableSource rightOperand)
        {
            return new JoinExpression(leftOperand, JoinOperator.Right, rightOperand);
        }

        public static JoinExpression FullJoin(this ITableSource leftOperand, ITableSource rightOperand)
        {
            return new JoinExpression(leftOperand, JoinOperator.Full, rightOperand);
        }
    }

    public class JoinExpression : ISQLElement
    {
        readonly ITableSource _leftOperand;
        readonly JoinOperator _joinOperator;
        readonly ITableSource _rightOperand;

        /// <summary>
        /// Being internal, the constructor cannot be called from outside the library; there, the
        /// extension methods are the way in.
        /// </summary>
        internal JoinExpression(ITableSource leftOperand, JoinOperator joinOperator, ITableSource rightOperand)
        {
            _leftOperand = leftOperand;
            _joinOperator = joinOperator;
            _rightOperand = rightOperand;
        }

        /// <summary>
        /// JoinExpression is not an ITableSource itself, so a join must pass through On before it
        /// can be used as a source or joined again.
        /// </summary>
        public ITableSource On(Predicate searchCondition)
        {
            return new JoinedTable(this, searchCondition);
        }

        /// <summary>
        /// TableSourceSQL is used so each operand renders in its FROM-clause form. For example,
        /// tables a and b with Inner give "a", then CRLF and a tab, then "INNER JOIN b".
        /// </summary>
        public string SQL => $"{_leftOperand.TableSourceSQL}\r\n\t{_joinOperator.SQL} {_rightOperand.TableSourceSQL}";

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _leftOperand;
                // The operator is yielded between the operands, the same order as the rendered
                // text.
                yield return _joinOperator;
                yield return _rightOperand; 
            }
        }
    }
}
