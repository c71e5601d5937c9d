/*
 * Returns a copy of a query result in which, when the view asks for concatenated properties, each
 * result table's property columns are folded into a single Code column and the formatting list is
 * realigned to match. Every field is first copied by reference from the incoming result, so with
 * the flag off the returned object shares the same tables and formatting. With the flag on,
 * formatting is rebuilt by GetFormattingForConcatenatedProperties, and the Main, Total, Market,
 * Average and Pareto tables each go through CreateDataTableWithConcatenatedPropertyColumns.
 * Summaries and RowCount are carried over untouched either way.
 */
using System.Data;
using Dorlavex.Database.Metadata;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult.PropertyConcatenation;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.QueryResult
{
    internal class ApplyConcatenatedPropertiesToQueryResult : IQueryHandler
        <ApplyConcatenatedPropertiesToQueryResultQuery, Dorlavex.Query.QueryResult>
    {
        public Dorlavex.Query.QueryResult Handle(ApplyConcatenatedPropertiesToQueryResultQuery query)
        {
            var result = new Dorlavex.Query.QueryResult
            {
                Average = query.QueryResult.Average,
                Formatting = query.QueryResult.Formatting,
                Main = query.QueryResult.Main,
                Pareto = query.QueryResult.Pareto,
                Market = query.QueryResult.Market,
                Summaries = query.QueryResult.Summaries,
                RowCount = query.QueryResult.RowCount,
                Total = query.QueryResult.Total
            };
            if (query.InputQuery.View.ConcatenateProperties)
            {
                result.Formatting = new GetFormattingForConcatenatedProperties().Handle(
                    new GetFormattingForConcatenatedPropertiesQuery
                    {
                        Query = query.InputQuery,
                        CurrentFormatting = query.QueryResult.Formatting
                    });
                // Each table is transformed on its own; a null table passes through as null, so an
                // absent section stays absent instead of failing.
                result.Main = ApplyLogicForResultIfPossible(query, query.QueryResult.Main);
                result.Total = ApplyLogicForResultIfPossible(query, query.QueryResult.Total);
                result.Market = ApplyLogicForResultIfPossible(query, query.QueryResult.Market);
                result.Average = ApplyLogicForResultIfPossible(query, query.QueryResult.Average);
                result.Pareto = ApplyLogicForResultIfPossible(query, query.QueryResult.Pareto);
            }
            return result;
        }

        /// <summary>
        /// Null-guarded wrapper, so the five optional tables can be passed without a check at each
        /// call site.
        /// </summary>
        private DataTable ApplyLogicForResultIfPossible(ApplyConcatenatedPropertiesToQueryResultQuery overallQuery, DataTable result)
        {
            if (result != null)
            {
                return new CreateDataTableWithConcatenatedPropertyColumns().Handle(
                    new CreateDataTableWithConcatenatedPropertyColumnsQuery
                    {
                        DatabaseMetadata = overallQuery.DatabaseMetadata,
                        Query = overallQuery.InputQuery,
                        OriginalResult = result
                    }
                );
            }
            return result;
        }
    }
}
