/*
 * Two API user database kinds: Default and Finance.
 */
namespace Dorlavex.Models.API
{
    public enum ApiUserDatabaseType
    {
        Default,
        Finance
    }
}
