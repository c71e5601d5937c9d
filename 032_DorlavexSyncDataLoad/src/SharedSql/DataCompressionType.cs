namespace Shared.Sql
{
    /// <summary>
    /// SQL Server data compression of an index or table (the names SQL Server uses).
    /// </summary>
    public enum DataCompressionType
    {
        None,
        Row,
        Page
    }
}
