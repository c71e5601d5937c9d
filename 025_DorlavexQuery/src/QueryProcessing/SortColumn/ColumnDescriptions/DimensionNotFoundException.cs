/*
 * Signals a dimension absent from the query or the database metadata; the message carries its
 * name.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions
{
    using System;

    public class DimensionNotFoundException : Exception
    {
        public DimensionNotFoundException(string dimensionName) : base("Unable to find dimension " + dimensionName + " in query or database metadata")
        {

        }
    }
}
