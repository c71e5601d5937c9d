/*
 * Widens a stream's stored MinDate/MaxDate range so that it covers the earliest and latest Moment
 * of that stream's QuantaB rows. Update reads the stored pair from Streams and the aggregate pair
 * from QuantaB, keeps the earlier minimum and the later maximum, and writes back only when either
 * value differs from what is stored. All three queries use the connection and timeout given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    internal class StreamStatisticsUpdater
    {
        public StreamStatisticsUpdater(IWrappedDBConnection dbConnection, TimeSpan sqlTimeout) {
            DbConnection = dbConnection;
            SqlTimeout = sqlTimeout;
        }
        
        private IWrappedDBConnection DbConnection { get; }
        
        private TimeSpan SqlTimeout { get; }
        
        /// <summary>
        /// A null minimum counts as long.MaxValue and a null maximum as 0, so any non-null date
        /// beats a null one. For example, a stored min of 5 Jan and a QuantaB min of 3 Jan give 3
        /// Jan. When both sides are null, the result is null. On equal ticks, the QuantaB value is
        /// taken.
        /// </summary>
        public void Update(int streamID) {
            var (originalMin, originalMax) = GetCurrentValues(streamID);
            var (quantaBMin, quantaBMax) = GetQuantaBValues(streamID);

            //Get the lowest/highest of min/max dates respectively
            var minDate = (originalMin?.Ticks ?? long.MaxValue) < (quantaBMin?.Ticks ?? long.MaxValue)
                ? originalMin
                : quantaBMin;
            var maxDate = (originalMax?.Ticks ?? 0L) > (quantaBMax?.Ticks ?? 0L)
                ? originalMax
                : quantaBMax;

            // Nullable equality compares values, so a tie resolved in favour of QuantaB still
            // matches the stored value and skips the write.
            if (minDate == originalMin && maxDate == originalMax) {
                return;
            }

            UpdateValues(streamID, minDate, maxDate);
        }
        
        private (DateTime? minDate, DateTime? maxDate) GetCurrentValues(int streamID) {
            var timeDimensionTable = DbConnection.DataTable(@"
SELECT
    MinDate,
    MaxDate
FROM
    [Streams]
WHERE
    ID = @streamID",
                SqlTimeout,
                new SqlParameter(nameof(streamID), streamID)
            );
            
            // Stops the update when no Streams row has this ID, so UpdateValues never runs for an
            // unknown stream.
            if (timeDimensionTable.Rows.Count == 0) {
                throw new Exception("Stream is not present in the database.");
            }

            var originalMinDate = timeDimensionTable.Rows[0].Field<DateTime?>("MinDate");
            var originalMaxDate = timeDimensionTable.Rows[0].Field<DateTime?>("MaxDate");
            
            return (originalMinDate, originalMaxDate);
        }

        private (DateTime? dbMinDate, DateTime? dbMaxDate) GetQuantaBValues(int streamID) {
            var timeDimensionTable = DbConnection.DataTable(@"
SELECT
    MIN(Moment) as MinDate,
    MAX(Moment) as MaxDate
FROM
    [QuantaB]
WHERE
    StreamsID = @streamID",
                SqlTimeout,
                new SqlParameter(nameof(streamID), streamID)
            );

            // An aggregate query without GROUP BY always returns one row, so Rows[0] exists. With
            // no QuantaB rows, both columns are NULL, and the stored range is kept.
            var quantaBMinDate = timeDimensionTable.Rows[0].Field<DateTime?>("MinDate");
            var quantaBMaxDate = timeDimensionTable.Rows[0].Field<DateTime?>("MaxDate");
            
            return (quantaBMinDate, quantaBMaxDate);
        }

        /// <summary>
        /// A C# null is sent as DBNull.Value so that the column is set to NULL rather than the
        /// parameter being treated as missing.
        /// </summary>
        private void UpdateValues(int streamID, DateTime? minDate, DateTime? maxDate) {
            DbConnection.ExecuteSqlCommand(@"
UPDATE
    [Streams]
SET
    MinDate = @minDate,
    MaxDate = @maxDate
WHERE
    ID = @streamID",
                default(CancellationToken),
                SqlTimeout,
                null,
                new List<SqlParameter> {
                    new SqlParameter(nameof(minDate), minDate ?? (object)DBNull.Value),
                    new SqlParameter(nameof(maxDate), maxDate ?? (object)DBNull.Value),
                    new SqlParameter(nameof(streamID), streamID)
                }.ToArray()
            );
        }
    }
}
