/*
 * Figures gathered from a build: date range, counts of dimensions, top-level dimensions,
 * transactions and streams, and a size.
 */
using System;

namespace Dorlavex.Master.Models
{
    public class DatabaseBuildStatistics
    {
        public DateTime? MinDate { get; set; }

        public DateTime? MaxDate { get; set; }

        public int DimensionCount { get; set; }

        public int TopLevelDimensionCount { get; set; }

        public int TransactionCount { get; set; }

        public int StreamCount { get; set; }

        public decimal Size { get; set; }
    }
}
