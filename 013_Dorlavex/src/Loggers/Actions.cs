/*
 * Action names shared as string constants: CREATE and DELETE.
 */
namespace Dorlavex.Loggers
{
    public static class Actions
    {
        public const string Create = "CREATE";
        public const string Delete = "DELETE";
    }
}
