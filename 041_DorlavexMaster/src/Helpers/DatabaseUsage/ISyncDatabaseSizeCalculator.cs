/*
 * Returns size details with no arguments, so what is measured comes from the implementation.
 */
namespace Dorlavex.Master.Helpers.DatabaseUsage
{
    public interface ISyncDatabaseSizeCalculator
    {
        DatabaseSizeDetails GetSize();
    }
}
