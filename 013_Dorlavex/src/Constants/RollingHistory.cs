/*
 * Default duration of 3 for rolling history.
 */
namespace Dorlavex.Constants
{
    public static class RollingHistory
    {
        public const int DEFAULT_DURATION = 3;
    }
}
