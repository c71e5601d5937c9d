/*
 * Appends a SummaryResult built from a data table, nesting level, formatting list and optional
 * statement details to a SummaryResultsCollection's list. When no details are given, an empty list
 * is substituted, so results added here never carry null Details.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.FS.Models;
using Dorlavex.Query.InternalResult;

namespace Dorlavex.Query.Extensions
{
    public static class SummaryResultsCollectionExtensions
    {
        public static void AddSummaryResult(
                                            this SummaryResultsCollection summaryResultList,
                                            DataTable resultDataTable, 
                                            int level, 
                                            List<string> formatting,
                                            List<StatementDetail> details = null)
        {
            var summaryResult = new SummaryResult
                                    {
                                        SummaryDataTable = resultDataTable, 
                                        Level = level, 
                                        Formatting = formatting,
                                        Details = details ?? new List<StatementDetail>()
                                    };

            // Adds at the end, so results keep the order of the calls that added them.
            summaryResultList.SummaryResultList.Add(summaryResult);
        }
    }
}
