using Dorlavex.QueryModels;

namespace Dorlavex.Query.Finance.Statement
{
    /// <summary>
    /// A result column of a statement, with the query's custom column of the same header, if any.
    /// </summary>
    internal interface IColumn
    {
        string ColumnName { get; }

        QueryXml.Column AssociatedCustomColumn { get; }
    }
}
