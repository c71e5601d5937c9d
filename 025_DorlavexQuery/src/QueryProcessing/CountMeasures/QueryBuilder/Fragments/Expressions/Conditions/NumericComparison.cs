/*
 * Maps a NumericComparisonType to one concrete comparison between two fragments and, on Accept,
 * hands the collector only that chosen expression.
 */
using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class NumericComparison : IQueryFragment
    {
        #region Constructors and destructor
        /// <summary>
        /// Equality and inequality use the Equals and NotEquals classes. The four ordering cases
        /// use BooleanExpression with the matching symbol, so GreaterThan with lhs a and rhs b
        /// yields a &gt; b. Any other enum value throws ArgumentOutOfRangeException, naming
        /// comparisonType.
        /// </summary>
        internal NumericComparison(NumericComparisonType comparisonType, IQueryFragment lhs, IQueryFragment rhs)
        {
            switch (comparisonType)
            {
                case NumericComparisonType.EqualTo:
                    this.Expression = new Equals(lhs, rhs);
                    break;
                case NumericComparisonType.NotEqualTo:
                    this.Expression = new NotEquals(lhs, rhs);
                    break;
                case NumericComparisonType.GreaterThan:
                    this.Expression = new BooleanExpression(">", lhs, rhs);
                    break;
                case NumericComparisonType.LessThan:
                    this.Expression = new BooleanExpression("<", lhs, rhs);
                    break;
                case NumericComparisonType.LessThanOrEqualTo:
                    this.Expression = new BooleanExpression("<=", lhs, rhs);
                    break;
                case NumericComparisonType.GreaterThanOrEqualTo:
                    this.Expression = new BooleanExpression(">=", lhs, rhs);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("comparisonType", comparisonType, null);
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Fixed in the constructor; no path leaves it unset, since the default case throws.
        /// </summary>
        private IQueryFragment Expression { get; }
        #endregion
        
        #region IQueryFragment Members

        public void Accept(IQueryShardCollector collector)
        {
            this.Expression.Accept(collector);
        }
        #endregion
    }
}
