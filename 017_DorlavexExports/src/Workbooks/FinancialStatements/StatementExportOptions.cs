namespace Dorlavex.Exports.Workbooks.FinancialStatements
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Options for the Statement export.
    /// </summary>
    public class StatementExportOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether to collapse groupings.
        /// </summary>
        public bool CollapseGroupings { get; set; }

        /// <summary>
        /// Gets or sets the header options.
        /// </summary>
        public ExportOptions.HeaderOptions Header { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include the query details.
        /// </summary>
        public bool IncludeQueryDetails { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the group totals position.
        /// </summary>
        public ExportOptions.GroupTotalPosition GroupTotalPosition { get; set; }

        /// <summary>
        /// Gets or sets the scaling options.
        /// </summary>
        public ExportOptions.ScalingOptions Scaling { get; set; }

        /// <summary>
        /// Gets or sets the row collapse options.
        /// </summary>
        public Dictionary<string, CollapseOptions> RowCollapseOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include account codes.
        /// </summary>
        public Boolean IncludeAccountCodes { get; set; } = true;
    }
}
