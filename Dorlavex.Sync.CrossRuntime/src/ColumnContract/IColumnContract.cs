namespace Dorlavex.Sync.CrossRuntime.ColumnContract
{
    /// <summary>
    /// A column as the sync client and server agree on it: its name and its sync data type code
    /// (e.g. "T50", "U", "N2", "NB", "F", "B", "D...", "UI", "X").
    /// </summary>
    public interface IColumnContract
    {
        string Name { get; }

        string Type { get; }
    }
}
