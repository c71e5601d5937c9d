/*
 * Default page size of 100 for SQL previews.
 */
namespace Dorlavex.Constants
{
    public static class SqlPreviews
    {
        public const int DEFAULT_PAGE_SIZE = 100;
    }
}
