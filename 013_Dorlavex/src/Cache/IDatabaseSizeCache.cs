/*
 * Gets or generates a nullable size value for a database named by string.
 */
namespace Dorlavex.Cache
{
    public interface IDatabaseSizeCache
    {
        decimal? GetOrGenerateValue(string databaseName);
    }
}
