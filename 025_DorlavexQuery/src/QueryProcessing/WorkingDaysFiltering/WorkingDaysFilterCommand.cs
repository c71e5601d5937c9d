/*
 * Carries what WorkingDaysFilter needs: the query, the context that supplies working days, a
 * callback for the current period, and the result tables and lists it trims.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.QueryModels;
using Dorlavex.QueryModels.Sorting.ColumnDescriptions;

namespace Dorlavex.Query.QueryProcessing.WorkingDaysFiltering
{
    internal class WorkingDaysFilterCommand
    {
        public QueryXml QueryXml { get; set; }
        public IQueryContext QueryContext { get; set; }
        public Func<Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange.PeriodStartAndEnd> GetPeriodStartAndEnd { get; set; }
        public DataTable Main { get; set; }
        public DataTable Total { get; set; }
        public DataTable Average { get; set; }
        public DataTable Pareto { get; set; }
        /// <summary>
        /// Formatting and ColumnDescriptions are indexed by Main's column ordinals, so they must
        /// stay in Main's column order.
        /// </summary>
        public List<string> Formatting { get; set; }
        public List<ColumnDescription> ColumnDescriptions { get; set; }
    }
}
