using System;
using System.Threading;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Provide logic for aligning query columns, with those expected by the Service.
    /// </summary>
    internal class ColumnsAlignment
    {
        /// <summary>
        /// Identifies whether any extra columns have been removed during alignment.
        /// </summary>
        private  int warningCount = 0; // Interlocked is used for thread-safe incrementing, therefore Property-Setter cannot be used.

        /// <summary>
        /// The data item is changed in place: CarryOut replaces its Columns and lets it fix them,
        /// so one instance serves one data item.
        /// </summary>
        public ColumnsAlignment(ODBCQueryDataItem dataItem, IDataReaderWrapper dataReaderWrapper, IParametersProvider parametersProvider, ILogger logger)
        {
            DataItem = dataItem;
            DataReaderWrapper = dataReaderWrapper;
            ParametersProvider = parametersProvider;
            Logger = logger;
        }

        /// <summary>
        /// Identifies whether any extra columns have been removed during alignment.
        /// </summary>
        public int WarningCount => warningCount;

        private ODBCQueryDataItem DataItem { get; }

        private IDataReaderWrapper DataReaderWrapper { get; }

        private ILogger Logger { get; }

        private IParametersProvider ParametersProvider { get; }

        /// <summary>
        /// Get actual columns, and then proceed to align them with those
        /// that the Service expects.
        /// </summary>
        public void CarryOut()
        {
            // The reader is created here on first use, so this call can open the connection and
            // run the query.
            var columns = DataReaderWrapper.GetColumnsMetadata();

            // we don't do anything with data row counts (from spreadsheet sources) at this point - for alignment we only care about column types and names 
            DataItem.Columns = columns;

            // Every warning raised while fixing columns passes through LogWarning, which is what
            // makes WarningCount grow.
            DataItem.FixColumns(LogWarning, ParametersProvider);

            // Runs after FixColumns so the cap also applies to any types that FixColumns set.
            RestrictColumnDecimals();
        }

        private void LogWarning(string warning)
        {
            // Interlocked keeps the count right if FixColumns reports warnings from several
            // threads.
            Interlocked.Increment(ref warningCount);

            Logger?.Warn(warning);
        }

        /// <summary>
        /// Put a limit on Number columns: (N1,N2,N3,N4,N5,N6) - Any greater than N6 would be changed to N6.
        /// </summary>
        private void RestrictColumnDecimals()
        {
            // NB is skipped because it is not a decimal count; for example N9 becomes N6 while N4
            // stays. A suffix that is not an integer makes int.Parse throw.
            foreach (var column in DataItem.Columns)
                if (column.Type.ToUpper().StartsWith("N", StringComparison.InvariantCulture) && column.Type.ToUpper() != "NB")
                    if (column.Type.Length > 1 && int.Parse(column.Type.Substring(1)) > 6)
                        column.Type = "N6";
        }
    }
}
