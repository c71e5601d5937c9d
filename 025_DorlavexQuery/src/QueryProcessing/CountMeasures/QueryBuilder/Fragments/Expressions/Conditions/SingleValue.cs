/*
 * Wraps one integer, converted with ToString, as text content, so 42 is emitted as 42 when the
 * collector visits it.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions.Conditions
{
    internal class SingleValue : IQueryFragment
    {
        #region Constructors
        internal SingleValue(int number)
        {
            this.Value = new StringContent(number.ToString());
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set once in the constructor and never changed.
        /// </summary>
        private StringContent Value { get; }
        #endregion

        #region Iqueryfragment members
        public void Accept(IQueryShardCollector collector)
        {
            this.Value.Accept(collector);
        }
        #endregion

    }
}
