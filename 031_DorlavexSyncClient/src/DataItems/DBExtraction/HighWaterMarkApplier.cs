using System;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Fills the HWM placeholder tokens in an extract query.
    /// </summary>
    internal class HighWaterMarkApplier
    {
    
        public HighWaterMarkApplier(IClientQuoteIdentifier clientQuoteIdentifier)
        {
            ClientQuoteIdentifier = clientQuoteIdentifier;
        }

        /// <summary>
        /// If in Snapshot mode, or Incremental realtime mode and Snapshot is disabled.
        /// The contents of a HWM column, if set, more recently than the last HWM, should
        /// be extracted. These values should be persisted when processing by the service into a tabular dataset. 
        /// When an Incremental extract occurs: {{_HWM_VALUE_}} should be replaced by the last HWM value.
        /// When a Non-Incremental extract occurs: {{_HWM_VALUE_}} should be set to NULL.
        /// It only has affect when Unique Identifier(s) are set for the extract's columns, and the {{_HWM_}}
        /// replacement token is used as part of the query.
        /// </summary>
        /// <param name="query">The query to modify during the replacement process.</param>
        /// <param name="hwmValue">The HWM value as retrieved from the Dorlavex Server.</param>
        /// <param name="hwmColumnName">The HWM column name.</param>
        /// <param name="dbType">The database type.</param>
        /// <param name="connectionString">The connection string for the database.</param>
        /// <returns>The DB extraction query (for an extract item) with the {{_HWM_}} placeholder replaced.</returns>
        public string ApplyHighWaterMark(string query, string hwmValue, string hwmColumnName, string dbType, string connectionString)
        {
            // This holds the value with its surrounding quotes removed and is used only for the
            // RAW token.
            string cleanedHwmValue = null;

            if (query == null)
                throw new ArgumentNullException(nameof(query));

            // Trim removes every leading and trailing quote, not just one pair.
            if (hwmValue != null)
                cleanedHwmValue = hwmValue.Trim('\''); // Strip single start and end tick characters if present.

            // We need something to follow the WHERE clause, even if it does nothing.
            var hwmFilter = "(1 = 1)";
            // The filter is added only when both the column name and the value are present. The
            // value goes in as given, quotes and all, for example: [col] >= '2020-01-01'.
            if (!string.IsNullOrEmpty(hwmColumnName) && !string.IsNullOrEmpty(hwmValue))
                hwmFilter = ClientQuoteIdentifier.GetForConnection(dbType, connectionString, hwmColumnName) + " >= " + hwmValue;

            // {{_HWM_}} is replaced before the VALUE tokens, so the generated filter's value is
            // never rewritten. A missing value becomes the SQL literal NULL.
            return query.Replace("{{_HWM_}}", hwmFilter)
                .Replace("{{_HWM_VALUE_}}", hwmValue ?? "NULL")
                .Replace("{{_HWM_VALUE_RAW_}}", cleanedHwmValue ?? "NULL");
        }

        private IClientQuoteIdentifier ClientQuoteIdentifier { get; }
    }
}
