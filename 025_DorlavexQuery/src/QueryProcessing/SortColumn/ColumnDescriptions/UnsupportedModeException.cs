/*
 * Thrown by DescriptorFactory for a mode string that none of its cases match.
 */
namespace Dorlavex.Query.QueryProcessing.SortColumn.ColumnDescriptions
{
    using System;

    public class UnsupportedModeException : Exception
    {
    }
}
