/*
 * Turns a list of integers or strings into one comma-joined value list wrapped in a
 * BracketedExpression, which Accept passes on to the collector.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class MultipleValues : IQueryFragment
    {
        #region Constructors

        internal MultipleValues(IEnumerable<int> numbers)
        {
            this.Value = new BracketedExpression(this.JoinToValue(numbers));
        }

        internal MultipleValues(IEnumerable<string> strings)
        {
            // Each string is quoted and any single quote inside it is doubled, so it's becomes
            // 'it''s'; a null entry becomes ''.
            this.Value = new BracketedExpression(this.JoinToValue(strings.Select(s => $"'{s?.Replace("'", "''")}'")));
        }

        #endregion

        #region Properties

        internal BracketedExpression Value { get; private set; }

        #endregion

        #region IQueryFragment Members

        public void Accept(IQueryShardCollector collector)
        {
            this.Value.Accept(collector);
        }
        #endregion

        #region Iqueryfragment private helpers
        /// <summary>
        /// Joins with a bare comma and no spaces: 1, 2, 3 gives 1,2,3, and an empty list gives an
        /// empty string.
        /// </summary>
        private StringContent JoinToValue<T>(IEnumerable<T> list)
        {
            return new StringContent(string.Join(",", list));
        }
        #endregion
    }
}
