/*
 * Default cap of 100 geocode requests per query.
 */
namespace Dorlavex.Constants
{
    public static class Mapping
    {
        public const int DEFAULT_PER_QUERY_GEOCODE_REQUEST_LIMIT = 100;
    }
}
