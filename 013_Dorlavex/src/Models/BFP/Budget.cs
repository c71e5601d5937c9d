/*
 * BudgetResponse takes a snapshot of a master Budget as read-only properties, serialized under
 * fixed camel-case names in a set order. The budget's IsBalance and IsStatistical flags are moved
 * into a nested Options.StreamOptions object, the reverse of CreateBudgetRequest.ToBudget.
 * BudgetOptions always starts with a StreamOptions instance.
 */
using Newtonsoft.Json;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Converters;
using Dorlavex.Identity;

namespace Dorlavex.Models.BFP
{
    public class BudgetResponse
    {
        public BudgetResponse(global::Dorlavex.Master.BFP.Models.Budget budget)
        {
            ID = budget.ID;
            Name = budget.Name;
            PeriodType = budget.PeriodType;
            CustomPeriodTypeName = budget.CustomPeriodTypeName;
            // ToList makes new lists, so later changes to the source collections do not show in
            // the response. A null collection makes ToList throw.
            Dimensions = budget.Dimensions.ToList();
            Measures = budget.Measures.ToList();
            DatabaseID = budget.DatabaseID;
            DatabaseGlobalId = budget.DatabaseGlobalId;
            UserAccessibilityDetails = budget.UserAccessibilityDetails;
            // IsBalance is renamed to IsBalanceBroughtForward here, so clients only ever see the
            // nested stream flags.
            Options = new BudgetOptions { StreamOptions = new BudgetStreamOptions { IsBalanceBroughtForward = budget.IsBalance, IsStatistical = budget.IsStatistical } };
        }

        /// <summary>
        /// Order values 1 to 10 fix the JSON member sequence from id through options, whatever
        /// order the properties are declared in.
        /// </summary>
        [JsonProperty("id", Order = 1)]
        public int? ID { get; }

        [JsonProperty("name", Order = 2)]
        public string Name { get; }

        [JsonProperty("periodType", Order = 3)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BudgetPeriodType? PeriodType { get; }

        [JsonProperty("customPeriodTypeName", Order = 4)]
        public string CustomPeriodTypeName { get; }

        [JsonProperty("dimensions", Order = 5)]
        public List<BudgetDimension> Dimensions { get; }

        [JsonProperty("measures", Order = 6)]
        public List<BudgetMeasure> Measures { get; }

        [JsonProperty("databaseID", Order = 7)]
        public int DatabaseID { get; }

        [JsonProperty("databaseGlobalID", Order = 8)]
        public Guid DatabaseGlobalId { get; }

        [JsonProperty("userAccessibilityDetails", Order = 9)]
        public UserAccessibilityDetails UserAccessibilityDetails { get; }

        [JsonProperty("options", Order = 10)]
        public BudgetOptions Options { get; }
    }

    public class BudgetOptions
    {
        [JsonProperty("streamOptions")]
        public BudgetStreamOptions StreamOptions { get; set; } = new BudgetStreamOptions();
    }
}
