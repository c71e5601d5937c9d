namespace Dorlavex.FluentSql.Units
{
    /// <summary>
    /// A value for a file's FILEGROWTH: a size or a percentage.
    /// </summary>
    public interface IGrowthIncrement : ISQLElement
    {
    }
}
