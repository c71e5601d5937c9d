namespace Dorlavex.FluentSql.Query
{
    /// <summary>
    /// Marks the table hints that set the isolation level.
    /// </summary>
    public interface IIsolationLevelHint
    {
    }
}
