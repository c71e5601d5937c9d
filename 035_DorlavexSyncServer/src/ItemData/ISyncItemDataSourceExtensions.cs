using System.Linq;
using Shared;

namespace Dorlavex.Sync.Server.ItemData
{
  public static class ISyncItemDataSourceExtensions
  {
    /// <summary>
    /// Gets a <see cref="DerivedColumn"/> with a unique name on the <see cref="ISyncItemDataSource"/>.
    /// </summary>
    /// <param name="dataSource">The item's data source.</param>
    /// <param name="preferredColumnName">The column name preferred to use if not already in use on the data source.</param>
    /// <param name="expression">The expression to derive the column.</param>
    public static DerivedColumn GetDerivedColumnWithUniqueName(this ISyncItemDataSource dataSource, string preferredColumnName, string expression)
    {
      // Appends an increasing counter until the output name is free among the intrinsic columns.
      // If "Total" and "Total 1" exist, the result is "Total 2". Only intrinsic columns are
      // checked, not other derived columns.
      var derivedColumn = new DerivedColumn(preferredColumnName, expression);

      var i = 1;

      while (dataSource.IntrinsicColumns.Contains(derivedColumn, new ColumnOutputIdentifierEqualityComparer()))
      {
        derivedColumn = new DerivedColumn($"{preferredColumnName} {i++}", expression);
      }

      return derivedColumn;
    }
  }
}
