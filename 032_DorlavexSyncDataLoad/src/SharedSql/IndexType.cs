namespace Shared.Sql
{
    /// <summary>
    /// Kind of a SQL Server index; None means no index is wanted.
    /// </summary>
    public enum IndexType
    {
        None,
        Clustered,
        Nonclustered,
        ColumnStore
    }
}
