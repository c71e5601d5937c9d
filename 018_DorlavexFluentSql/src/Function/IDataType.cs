namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// A SQL Server type as written in a CAST, CONVERT, DECLARE or column definition.
    /// </summary>
    public interface IDataType : ISQLElement
    {
    }
}
