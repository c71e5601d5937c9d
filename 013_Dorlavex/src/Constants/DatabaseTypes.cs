/*
 * Names database types; only Finance is defined.
 */
namespace Dorlavex.Constants
{
    public static class DatabaseTypes
    {
        public const string Finance = "Finance";
    }
}
