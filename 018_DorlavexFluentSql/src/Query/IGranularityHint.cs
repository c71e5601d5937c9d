namespace Dorlavex.FluentSql.Query
{
    /// <summary>
    /// Marks the table hints that set the lock granularity.
    /// </summary>
    public interface IGranularityHint
    {
    }
}
