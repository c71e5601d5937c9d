namespace Dorlavex.Master.Abstractions
{
    /// <summary>
    /// Replaces the core database placeholders in SQL text with the names of this installation's databases.
    /// </summary>
    public interface ICoreDatabasePlaceholderResolver
    {
        string GetPlaceholderResolvedString(string input);
    }
}
