namespace Dorlavex.Sync.CrossRuntime
{
    /// <summary>
    /// Marks a type that is a sync source record (the web application's Source entity). The first
    /// commit names no members of it.
    /// </summary>
    public interface ISource
    {
    }
}
