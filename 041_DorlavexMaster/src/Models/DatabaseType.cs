/*
 * Finance is 0, so an unset DatabaseType reads as Finance, not Default.
 */
namespace Dorlavex.Master.Models
{
    public enum DatabaseType
    {
        Finance,
        Default
    }
}
