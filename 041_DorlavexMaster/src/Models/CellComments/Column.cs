/*
 * Record of one column's stream, optional measure and format, date range and optional variance
 * column.
 */
using System;

namespace Dorlavex.Master.Models.CellComments
{
    public record Column
    {
        public ColumnType ColumnType { get; set; }

        /// <summary>
        /// Starts null despite its non-nullable type until assigned.
        /// </summary>
        public string Stream { get; set; } = null!;
        public string? Measure { get; set; }
        public string? Format { get; set; }
        
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public Column? Variance { get; set; }
    }
}
