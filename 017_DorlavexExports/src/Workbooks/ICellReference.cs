/*
 * A mutable cell position given as a column index and a row index.
 */
namespace Dorlavex.Exports.Workbooks
{
    public interface ICellReference
    {
        int ColumnIndex { get; set; }
        int RowIndex { get; set; }
    }
}
