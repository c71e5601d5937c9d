/*
 * Replaces every "%%" in a URL with the URL-encoded text of one named column of the data row. For
 * example, Code "A B" turns "x?c=%%" into "x?c=A+B".
 */
using System.Data;
using System.Web;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.Links.PlaceholderProcessors
{
    internal class CurrentRowValueProcessor : IUrlProcessor
    {
        public CurrentRowValueProcessor(string columnName, DataRow dataRow)
        {
            ColumnName = columnName;
            DataRow = dataRow;
        }

        public string ColumnName { get; }

        private DataRow DataRow { get; }

        public string Process(string url)
        {
            return url.Replace("%%", HttpUtility.UrlEncode(DataRow[ColumnName].ToString()));
        }
    }
}
