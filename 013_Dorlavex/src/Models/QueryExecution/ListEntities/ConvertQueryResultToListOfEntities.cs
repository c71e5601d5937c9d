/*
 * Turns the main table of a query result into a list of display-text and value pairs. Rows are
 * ordered by the second requested property, or by Code when only one property was requested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Query;
using Dorlavex.Query.ListEntities;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    //Straight summary results where we're listing values
    public static class ConvertQueryResultToListOfEntities
    {
        public static List<DatabaseEntityResult> Convert(QueryResult result, IEnumerable<string> properties)
        {
            bool singleProp = properties.Count() == 1;
            DataTable dataTable = result.Main;
            // With properties ["Code", "Name"], rows are sorted by the Name column. ElementAt(1)
            // needs at least two properties, and the sort column must exist in the table.
            string sortColumn = singleProp ? "Code" : properties.ElementAt(1);

            var orderedRows = dataTable.AsEnumerable().OrderBy(r => r.Field<object>(sortColumn));

            var values = new List<DatabaseEntityResult>();
            foreach (var row in orderedRows)
            {
                if (singleProp)
                {
                    // With a single property, the first column supplies both the display text and
                    // the value.
                    values.Add(new DatabaseEntityResult(row[0].ToString(), row[0].ToString()));
                }
                else
                {
                    // For a row ("A1", "Alpha"), the display text is "(A1) Alpha" and the value
                    // stays "A1".
                    values.Add(new DatabaseEntityResult(string.Format("({0}) {1}", row[0], row[1]), row[0].ToString()));
                }
            }

            return values;
        }
    }
}
