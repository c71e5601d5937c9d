/*
 * Names the ways a dashboard line can lay out its contents, as plain strings.
 */
namespace Dorlavex.Constants
{
    public static class DashboardLineDisplay
    {
        public const string EqualWidth = "EqualWidth";
        public const string Flex = "Flex";
        public const string HorizontalScroll = "HorizontalScroll";
        public const string Stacked = "Stacked";
    }
}
