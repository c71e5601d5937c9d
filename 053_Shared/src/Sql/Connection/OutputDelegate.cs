namespace Shared.Sql.Connection
{
    /// <summary>
    /// Receives text output (e.g. server PRINT messages) as it is produced.
    /// </summary>
    public delegate void OutputDelegate(string output);
}
