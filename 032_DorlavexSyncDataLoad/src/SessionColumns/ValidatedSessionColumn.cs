using CSharpFunctionalExtensions;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    /// <summary>
    /// Pairs a column contract with the reason it failed validation, if it did; a valid column
    /// carries no invalid info.
    /// </summary>
    internal class ValidatedSessionColumn
    {
        public ValidatedSessionColumn(
            IColumnContract columnContract,
            Maybe<InvalidColumnInfo> invalidColumnInfo = default)
        {
            ColumnContract = columnContract;
            InvalidColumnInfo = invalidColumnInfo;
        }

        /// <summary>
        /// A column contract. If the column is invalid, it's guaranteed to be a synctype.
        /// </summary>
        public IColumnContract ColumnContract { get; }

        /// <summary>
        /// Empty when the column passed validation; otherwise holds the original name, position,
        /// raw type and reason.
        /// </summary>
        public Maybe<InvalidColumnInfo> InvalidColumnInfo { get; }
    }
}
