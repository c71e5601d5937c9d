/*
 * Replaces every "%%" in a link URL with the URL-encoded value of the row's cell for the link's
 * column. For finance queries, the cell is found by the part of the column ID after the last "|".
 */
using System.Data;
using System.Web;
using static Dorlavex.Models.TableResult;
using Dorlavex.QueryModels;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links.PlaceholderProcessors
{
    internal class OverallResultCurrentRowValueProcessor : IUrlProcessor
    {
        public OverallResultCurrentRowValueProcessor(QueryXml query, Column column, DataRow dataRow)
        {
            Column = column;
            DataRow = dataRow;
            Query = query;
        }

        public Column Column { get; }

        private DataRow DataRow { get; }

        private QueryXml Query { get; }

        public string Process(string url)
        {
            return url.Replace("%%", HttpUtility.UrlEncode(DataRow[GetColumnName()].ToString()));
        }

        private string GetColumnName()
        {
            var columnId = Column.ID;

            if (Query.IsFinance())
            {
                // For example, "2|Amount" gives "Amount". An ID without "|" stays whole because
                // LastIndexOf gives -1. An ID ending in "|" leaves nothing after it, so the whole
                // ID is used.
                var withoutSelectionCount = columnId.Substring(columnId.LastIndexOf("|") + 1);
                if (string.IsNullOrEmpty(withoutSelectionCount))
                {
                    return columnId;
                }
                return withoutSelectionCount;
            }
            return columnId;
        }
    }
}
