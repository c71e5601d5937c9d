/*
 * Records why a column failed validation, with its original name, position and type, plus the
 * action chosen for it later. For UnsupportedX columns it also extracts the database type name
 * from an "X:"-prefixed type string.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    public class InvalidColumnInfo
    {
        public InvalidColumnInfo(string originalName, int originalIndex, string originalType, InvalidColumnReason reason)
        {
            OriginalName = originalName;
            OriginalIndex = originalIndex;
            OriginalType = originalType;
            Reason = reason;

            if (reason == InvalidColumnReason.UnsupportedX && OriginalType.StartsWith("X:"))
            {
                // Replace removes every "X:", not only the prefix; for example "X:geography" gives
                // "geography", while a bare "X:" gives an empty string and throws below.
                var unsupportedDbDataType = OriginalType.Replace("X:", string.Empty);
                if (unsupportedDbDataType.Length == 0)
                {
                    throw new InvalidOperationException("originalType does not contain unsupported DB data type information.");
                }

                UnsupportedDbDataType = unsupportedDbDataType;
            }
        }

        /// <summary>
        /// Settable because the server-side decorator assigns it after construction.
        /// </summary>
        public InvalidColumnAction InvalidColumnAction { get; set; }
        public string OriginalName { get; }
        public int OriginalIndex { get; }
        public string OriginalType { get; }
        public Maybe<string> UnsupportedDbDataType { get; }
        public InvalidColumnReason Reason { get; }
    }
}
