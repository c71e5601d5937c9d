/*
 * Reports duplicate rows under an incremental key. Its message is built from the key column names
 * and where the duplicates were found, with optional extra details on a new line. An origin value
 * outside the three handled ones makes message building throw NotImplementedException, so
 * construction fails with that exception instead.
 */
using System;
using System.Collections.Generic;
using Dorlavex.ETL;
using Dorlavex.Sync.DataLoad.InboundData;
using Shared.Extensions;

namespace Dorlavex.Sync.DataLoad
{
    public class IncrementalKeyColumnsContainDuplicatedValuesException : DataLoadException
    {
        internal IncrementalKeyColumnsContainDuplicatedValuesException(InvalidDataOrigin origin, IEnumerable<SqlColumnName> incrementalKeyColumnNames)
            : base(CreateMessage(origin, incrementalKeyColumnNames))
        {
            // noop
        }

        internal IncrementalKeyColumnsContainDuplicatedValuesException(InvalidDataOrigin origin, IEnumerable<SqlColumnName> incrementalKeyColumnNames, string additionalInfo, Exception innerException)
            : base(CreateMessage(origin, incrementalKeyColumnNames, additionalInfo), innerException)
        {
            // noop
        }

        private static string CreateMessage(InvalidDataOrigin origin, IEnumerable<SqlColumnName> incrementalKeyColumnNames, string additionalInfo = null)
        {
            // Column names are joined with ", ", so keys Id and Code read "(Id, Code)".
            var columns = incrementalKeyColumnNames.AsValues().Join(", ");
            var errorMsg = $"Duplicate rows as determined by incremental data columns ({columns})";
            // Extra details are appended only when non-blank; otherwise the message ends right
            // after its full stop.
            var info = string.IsNullOrWhiteSpace(additionalInfo)
                ? string.Empty
                : Environment.NewLine + $"Details: {additionalInfo}";

            switch (origin)
            {
                case InvalidDataOrigin.InboundData:
                {
                    return $"{errorMsg} were found in the new data.{info}";
                }

                case InvalidDataOrigin.ExistingData:
                {
                    return $"{errorMsg} were found in the existing data.{info}";
                }

                case InvalidDataOrigin.Unspecified:
                {
                    return $"{errorMsg} were found.{info}";
                }

                default:
                {
                    throw new NotImplementedException($"Unknown {origin.GetType().Name}: {origin}.");
                }
            }
        }
    }
}
