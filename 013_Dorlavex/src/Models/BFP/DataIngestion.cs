/*
 * Request shapes for uploading budget data. Each record maps dimension names to string values and
 * measure names to decimals for one period string. The publish request wraps the records with a
 * period type, start and end kept as strings, plus an optional format and dimension filters.
 */
using Newtonsoft.Json.Converters;
using Dorlavex.Master.BFP.Models;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dorlavex.Models.BFP
{
    public class BudgetRecordRequest
    {
        public Dictionary<string, string> Dimensions { get; set; }
        public Dictionary<string, decimal> Measures { get; set; }
        public string Period { get; set; }
    }

    public class PublishBudgetRequest
    {
        public string PeriodType { get; set; }
        public string CustomPeriodName { get; set; }
        public string PeriodStart { get; set; }
        public string PeriodEnd { get; set; }
        public DimensionAndMeasureFormat? DimensionAndMeasureFormat { get; set; }
        public List<BudgetRecordRequest> Records { get; set; }
        public List<DimensionFilter> DimensionFilters { get; set; }
    }
}
