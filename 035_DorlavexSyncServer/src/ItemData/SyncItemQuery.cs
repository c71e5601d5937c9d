using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Extensions;

namespace Dorlavex.Sync.Server.ItemData
{
  public class SyncItemQuery
  {
    public const int DEFAULT_ROW_LIMIT = 100;

    /// <summary>
    /// Alias of the ROW_NUMBER column that later pages filter on.
    /// </summary>
    private const string ROW_NUM_ALIAS = "____RowNum____";

    public SyncItemQuery(ISyncItemDataSource dataSource)
    {
      DataSource = dataSource ?? throw new ArgumentNullException();
    }

    public SyncItemQuery(SyncItemQuery other)
      : this(other.DataSource)
    {
    }

    /// <summary>
    /// The number of rows to take, 1...*, defaults to <see cref="DEFAULT_ROW_LIMIT"/>. If <c>null</c>, the number
    /// of rows returned is unlimited and may adversely affect the performance of the system and may cause SQL
    /// timeouts.
    /// </summary>
    public int? Take { get; set; } = DEFAULT_ROW_LIMIT;

    public int? Skip { get; set; }

    public ISyncItemDataSource DataSource { get; private set; }

    private IList<Column> SelectColumns { get; } = new List<Column>();

    private Column SyncRowNumColumn { get; } = new Column("SyncRowNumber");

    private Column PartFileIndexColumn { get; } = new Column("DorlavexSyncPartFileIndex");

    public IList<string> Output
    {
      get
      {
        return new List<string>
        {
          $"WITH dataWithRowNum AS",
          @"(",
            CteSelectClause + RowNumberSelectFragment,
            CteFromClause,
          ")",
          SelectClause,
          "FROM dataWithRowNum",
          WhereClause,
        };
      }
    }

    /// <summary>
    /// Paging by row range needs SyncRowNumber in the source to order by.
    /// </summary>
    public bool UsingSyncRowNumber => DataSource.IntrinsicColumns.Contains(SyncRowNumColumn, new ColumnOutputIdentifierEqualityComparer());

    /// <summary>
    /// Null or negative falls back to 100. Zero is kept and gives TOP 0.
    /// </summary>
    public int SanitizedTake => Take == null || Take < 0 ? DEFAULT_ROW_LIMIT : Take.Value;

    private bool IsSkipValid => Skip != null && Skip > 0;

    /// <summary>
    /// Without SyncRowNumber, Skip is ignored and the first page is returned.
    /// </summary>
    private bool IsFirstOrOnlyPage => !IsSkipValid || !UsingSyncRowNumber;

    private string QuotedRowNumAlias => ROW_NUM_ALIAS.QuoteIdentifier();

    /// <summary>
    /// The <see cref="SelectColumns"/>, or, if no select columns were specified, all the <see cref="ISyncItemDataSource.IntrinsicColumns"/>;
    /// however, if so, with the synthetic <see cref="SyncRowNumColumn"/> and <see cref="PartFileIndexColumn"/> columns removed.
    /// </summary>
    private List<Column> ColumnsToSelect
    {
      get
      {
        // Synthetic columns are removed from explicit selections too, not only from the
        // all-columns default.
        var cols = SelectColumns.Count == 0 ? DataSource.IntrinsicColumns : SelectColumns.AsEnumerable();

        var ignore = new List<Column>
        {
          SyncRowNumColumn,
          PartFileIndexColumn,
        };

        return cols.Except(ignore, new ColumnOutputIdentifierEqualityComparer()).ToList();
      }
    }

    /// <summary>
    /// If on the first or only page, limited to the <see cref="SanitizedTake"/> rows.
    /// Otherwise not limited, as the page is selected by the <see cref="WhereClause"/>.
    /// </summary>
    private string CteSelectClause
    {
      get
      {
        var columnsToCte = ColumnsToSelect;

        // TOP limits the first page. Later pages are limited by the row-number range in the WHERE
        // clause instead.
        var take = IsFirstOrOnlyPage
          ? $"TOP {SanitizedTake} "
          : string.Empty;

        var columns = columnsToCte.Any()
          ? string.Join(",", columnsToCte)
          : "*";

        return $"SELECT {take}{columns}";
      }
    }

    /// <summary>
    /// Same as <see cref="CteSelectClause"/>, with RowNum if required and derived columns.
    /// </summary>
    private string SelectClause
    {
      get
      {
        var columnsSelected = ColumnsToSelect;

        // The outer select uses only output names, since the CTE already applied aliases and
        // derived expressions.
        return "SELECT " + (columnsSelected.Any() ? string.Join(",", columnsSelected.Select(col => col.OutputIdentifier)) : "*");
      }
    }

    private string CteFromClause => $"FROM {DataSource.QueryTarget} as [item]";

    private string WhereClause
    {
      get
      {
        if (IsFirstOrOnlyPage)
        {
          return string.Empty;
        }

        // Inclusive range, e.g. Skip 200 with take 100 gives between 201 and 300.
        var start = Skip + 1;

        var end = Skip + SanitizedTake;

        return $"WHERE {QuotedRowNumAlias} between {start} and {end}";
      }
    }

    private string RowNumberSelectFragment
    {
      get
      {
        if (!UsingSyncRowNumber)
        {
          return string.Empty;
        }

        return ", ROW_NUMBER() OVER(ORDER BY SyncRowNumber) as " + QuotedRowNumAlias;
      }
    }

    public void AddOutputColumn(Column column)
    {
      // Duplicates by output name are ignored, and non-derived columns absent from the source are
      // dropped without error.
      if (SelectColumns.Contains(column, new ColumnOutputIdentifierEqualityComparer()))
      {
        return;
      }

      if (!(column is DerivedColumn) && !DataSource.IntrinsicColumns.Contains(column, new ColumnOutputIdentifierEqualityComparer()))
      {
        return;
      }

      SelectColumns.Add(column);
    }

    public void AddOutputColumns(IEnumerable<Column> columns)
    {
      foreach (var column in columns)
      {
        AddOutputColumn(column);
      }
    }

    /// <summary>
    /// Splits the query into two, initially by half the <see cref="Take"/> amount; two new queries are returned adjusted appropriately
    /// for the <see cref="Skip"/>. If <see cref="Take"/> is 1, <c>null</c> is returned.
    /// </summary>
    public Tuple<SyncItemQuery, SyncItemQuery> Split()
    {
      // Worked example: take 7 with skip 10 gives q1 take 4 skip 10 and q2 take 3 skip 14. Without
      // a valid skip, q1 starts at the top and q2 skips take1 rows.
      if (SanitizedTake == 1)
      {
        return null;
      }

      var take1 = (int)Math.Ceiling(SanitizedTake / 2d);

      var take2 = SanitizedTake - take1;

      // The copy constructor carries only the data source, so take, skip and columns are set again
      // here.
      var q1 = new SyncItemQuery(this) { Take = take1 };

      q1.AddOutputColumns(SelectColumns);

      var q2 = new SyncItemQuery(this) { Take = take2 };

      q2.AddOutputColumns(SelectColumns);

      if (IsSkipValid)
      {
        q1.Skip = Skip.Value;
        q2.Skip = Skip.Value + take1;
      }
      else
      {
        q2.Skip = take1;
      }

      return Tuple.Create(q1, q2);
    }

    public override string ToString()
    {
      return string.Join(Environment.NewLine, Output);
    }
  }
}
