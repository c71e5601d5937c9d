namespace Dorlavex.Sync.CrossRuntime.ColumnContract
{
    /// <summary>
    /// Why a column of a column contract cannot be synced as it is.
    /// </summary>
    public enum InvalidColumnReason
    {
        /// <summary>
        /// The name is blank (sync client warning text).
        /// </summary>
        Blank,
        /// <summary>
        /// The name repeats an earlier column's (sync client warning text).
        /// </summary>
        DuplicateName,
        /// <summary>
        /// The source type has no sync data type (sync client warning text).
        /// </summary>
        UnsupportedDataType,
        /// <summary>
        /// The name is one the sync keeps for its own columns.
        /// </summary>
        ReservedKeyword,
        /// <summary>
        /// A header holds more than one ':' (only "Type:Name" is allowed).
        /// </summary>
        ToomanyColons,
        /// <summary>
        /// The name is null, empty or white space.
        /// </summary>
        BlankColumn,
        /// <summary>
        /// The name equals an earlier column's, ignoring case and surrounding spaces.
        /// </summary>
        DuplicateColumnNames,
        /// <summary>
        /// The type is not a sync data type code.
        /// </summary>
        InvalidDataType,
        /// <summary>
        /// The type is "X": the column is excluded from the data.
        /// </summary>
        Excluded,
        /// <summary>
        /// The type is "X:{source type}": the source type has no sync data type.
        /// </summary>
        UnsupportedX,
        /// <summary>
        /// An identity column of a server-side table.
        /// </summary>
        Identity,
        /// <summary>
        /// A non-deterministic computed column of a server-side table or view.
        /// </summary>
        NonDeterministicComputed,
    }
}
