/*
 * Reports blank or null values in the single incremental data column, naming the column and
 * whether the values came from new or existing data. An unhandled origin value makes the message
 * builder throw NotImplementedException during construction.
 */
using System;
using Dorlavex.ETL;
using Dorlavex.Sync.DataLoad.InboundData;

namespace Dorlavex.Sync.DataLoad
{
    public class SingleIncrementalDataColumnContainsBlankOrNullException : DataLoadException
    {
        internal SingleIncrementalDataColumnContainsBlankOrNullException(InvalidDataOrigin origin, SqlColumnName singleIncrementalDataColumn)
            : base(CreateMessage(origin, singleIncrementalDataColumn))
        {
            // noop
        }

        private static string CreateMessage(InvalidDataOrigin origin, SqlColumnName singleIncrementalDataColumn)
        {
            var errorMsg = $"Single incremental data column '{singleIncrementalDataColumn}' contains blank or null values";

            // For an InboundData origin the message ends "contains blank or null values in new
            // data."; Unspecified simply ends at the column text with a full stop.
            switch (origin)
            {
                case InvalidDataOrigin.InboundData:
                {
                    return $"{errorMsg} in new data.";
                }

                case InvalidDataOrigin.ExistingData:
                {
                    return $"{errorMsg} in existing data.";
                }

                case InvalidDataOrigin.Unspecified:
                {
                    return $"{errorMsg}.";
                }

                default:
                {
                    throw new NotImplementedException($"Unknown {origin.GetType().Name}: {origin}.");
                }
            }
        }
    }
}
