namespace Dorlavex.Sync.CrossRuntime.ColumnContract
{
    /// <summary>
    /// What to do with an invalid column. None until someone decides.
    /// </summary>
    public enum InvalidColumnAction
    {
        None,
        /// <summary>
        /// Keep the column in the sync.
        /// </summary>
        Retain,
        /// <summary>
        /// Leave the column out and report it.
        /// </summary>
        Omit,
    }
}
