namespace Dorlavex.FluentSql.Units
{
    /// <summary>
    /// A value for a file's MAXSIZE: a size or UNLIMITED.
    /// </summary>
    public interface IMaxSize : ISQLElement
    {
    }
}
