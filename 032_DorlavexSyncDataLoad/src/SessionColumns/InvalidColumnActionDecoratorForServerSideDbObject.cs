/*
 * Wraps a sequence of validated session columns and, as each one is enumerated, sets the action on
 * its invalid-column info from the reason, then passes the column on. The change is made on the
 * yielded object itself, so the caller sees the updated action on the same instance.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    internal class InvalidColumnActionDecoratorForServerSideDbObject : IEnumerable<ValidatedSessionColumn>
    {
        public InvalidColumnActionDecoratorForServerSideDbObject(IEnumerable<ValidatedSessionColumn> validatedSessionColumns)
        {
            ValidatedSessionColumns = validatedSessionColumns;
        }

        private IEnumerable<ValidatedSessionColumn> ValidatedSessionColumns { get; }

        public IEnumerator<ValidatedSessionColumn> GetEnumerator()
        {
            foreach (var validatedSessionColumn in ValidatedSessionColumns)
            {
                if (validatedSessionColumn.InvalidColumnInfo.HasValue &&
                    validatedSessionColumn.InvalidColumnInfo.GetValueOrThrow(default(string)) is var columnInfo)
                {
                    // Identity, excluded, non-deterministic computed and UnsupportedX columns stay
                    // in the session; duplicate names are omitted. Any other reason leaves the
                    // existing action untouched.
                    switch (columnInfo.Reason)
                    {
                        case InvalidColumnReason.Identity:
                        case InvalidColumnReason.Excluded:
                        case InvalidColumnReason.NonDeterministicComputed:
                        case InvalidColumnReason.UnsupportedX:
                            columnInfo.InvalidColumnAction = InvalidColumnAction.Retain;
                            break;
                        case InvalidColumnReason.DuplicateColumnNames:
                            columnInfo.InvalidColumnAction = InvalidColumnAction.Omit;
                            break;
                    }
                }

                // Columns with no invalid info are yielded as they are.
                yield return validatedSessionColumn;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
