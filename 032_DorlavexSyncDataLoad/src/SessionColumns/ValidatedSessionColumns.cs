/*
 * Lazily validates a list of raw column contracts. It yields, in list order, a fresh copy of each
 * contract's name and type, tagging invalid ones with their position, original type and reason.
 */
using System.Collections;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    internal class ValidatedSessionColumns : IEnumerable<ValidatedSessionColumn>
    {
        public ValidatedSessionColumns(IList<IColumnContract> sessionColumnsRaw)
        {
            SessionColumnsRaw = sessionColumnsRaw;
        }

        private IList<IColumnContract> SessionColumnsRaw { get; }

        public IEnumerator<ValidatedSessionColumn> GetEnumerator()
        {
            // Validation reruns at the start of each enumeration, and the resulting map is keyed
            // by position in the raw list.
            var columnIndexToInvalidColumnReasonMap = ValidationHelpers.ValidateColumns(SessionColumnsRaw);

            for (var i = 0; i < SessionColumnsRaw.Count; i++)
            {
                var rawContract = SessionColumnsRaw[i];
                var validatedContract = new ColumnContract(rawContract.Name, rawContract.Type);

                if (columnIndexToInvalidColumnReasonMap.TryGetValue(i, out var reason))
                {
                    if (reason == InvalidColumnReason.InvalidDataType)
                    {
                        // A type rejected as invalid becomes X, which TransformDataTypeToSQL maps
                        // to CHAR(1). The original type is still kept in InvalidColumnInfo.
                        validatedContract.Type = "X";
                    }

                    yield return new ValidatedSessionColumn(
                        validatedContract,
                        new InvalidColumnInfo(rawContract.Name, i, rawContract.Type, reason));
                }
                else
                {
                    yield return new ValidatedSessionColumn(validatedContract);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
