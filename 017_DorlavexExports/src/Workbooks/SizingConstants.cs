/*
 * Cell padding, plus maximum column width and row height matching Excel's own limits.
 */
namespace Dorlavex.Exports.Workbooks
{
    public static class SizingConstants
    {
        public const int CELL_PADDING = 3;
        public const int MAX_COLUMN_WIDTH = 255;
        public const int MAX_ROW_HEIGHT = 409;
    }
}
