/*
 * Inputs for setting the sort order of one dimension on one statement.
 */
namespace Dorlavex.FS.Handlers.UpdateCustomSortOrderByStatementDimension
{
    public class UpdateCustomSortOrderByStatementDimensionCommand
    {
        public int StatementID { get; set; }

        public string DimensionName { get; set; }

        public string SortOrder { get; set; }
    }
}
