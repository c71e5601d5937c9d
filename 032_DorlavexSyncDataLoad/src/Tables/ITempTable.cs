namespace Dorlavex.Sync.DataLoad.Tables
{
    /// <summary>
    /// The session-scoped table that stages an item's incoming rows.
    /// </summary>
    public interface ITempTable : ITableDefinition
    {
    }
}
