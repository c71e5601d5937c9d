using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Query;
using Shared;
using Shared.Helpers;

namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// A column to select/output from an <see cref="ISyncItemDataSource"/> in a query.
  /// </summary>
  public class Column
  {
    /// <summary>
    /// Name is required. A blank title or type is stored as null, so a whitespace-only value never
    /// becomes the output name or the SQL type.
    /// </summary>
    public Column(string name, string title = null, string sqlDataType = null, Identifier sourceAlias = null)
    {
      // validation
      if (string.IsNullOrWhiteSpace(name))
      {
        throw new ArgumentException("name");
      }

      Name = name;
      // Value is taken eagerly, so a name that Identifier.Create rejects fails here at
      // construction rather than later when SQL is rendered.
      SourceIdentifier = Identifier.Create(Name).Value;
      
      if (!string.IsNullOrWhiteSpace(title))
      {
        Title = title;
      }

      SqlDataType = string.IsNullOrWhiteSpace(sqlDataType)
        ? null
        : sqlDataType;

      SourceAlias = sourceAlias;
    }

    /// <summary>
    /// The column name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// The column title.
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// The column SQL type.
    /// </summary>
    public string SqlDataType { get; }

    /// <summary>
    /// Where does the column query from? The alias of the <see cref="ISyncItemDataSource"/>.
    /// </summary>
    public Identifier SourceAlias { get; }

    /// <summary>
    /// The output identifier but not converted to an <see cref="Identifier"/> so that we can
    /// compare output names.
    /// </summary>
    public string OutputIdentifierRaw => UseTitle ? Title : Name;

    /// <summary>
    /// How the column will be output.
    /// </summary>
    public Identifier OutputIdentifier => Identifier.Create(OutputIdentifierRaw).Value;

    /// <summary>
    /// Title replaces Name in output only when it has non-whitespace text.
    /// </summary>
    private bool UseTitle => !string.IsNullOrWhiteSpace(Title);

    private Identifier SourceIdentifier { get; }

    /// <summary>
    /// Renders a select-list fragment: the alias SQL and a dot when an alias is set, then the
    /// source identifier SQL, then " as " and the output identifier SQL when a title is used.
    /// </summary>
    public override string ToString()
    {
      var aliasString = SourceAlias == null
        ? string.Empty
        : SourceAlias.SQL + ".";

      var titleString = UseTitle
        ? " as " + OutputIdentifier.SQL
        : string.Empty;

      return aliasString + SourceIdentifier.SQL + titleString;
    }
  }
  
  /// <summary>
  /// Compares <see cref="Column"/>s by their <see cref="Column.OutputIdentifierRaw"/>.
  /// </summary>
  public class ColumnOutputIdentifierEqualityComparer : IEqualityComparer<Column>
  {
    /// <summary>
    /// Two nulls are equal and one null is not. Otherwise this is an ordinal match on
    /// OutputIdentifierRaw, so a titled column equals an untitled one whose name is that title.
    /// </summary>
    public bool Equals(Column x, Column y)
    {
      if (x == null && y == null)
      {
        return true;
      }
      else if (x == null || y == null)
      {
        return false;
      }
      else
      {
        return x.OutputIdentifierRaw == y.OutputIdentifierRaw;
      }
    }

    /// <summary>
    /// Hashes the same value Equals compares, so Contains and Except with this comparer treat
    /// columns with matching output names as duplicates.
    /// </summary>
    public int GetHashCode(Column obj)
    {
      if (obj == null || obj.OutputIdentifierRaw == null)
      {
        return 0;
      }

      var hashCode = (int)Shared.Helpers.HashCode.Start.Hash(obj.OutputIdentifierRaw);

      return hashCode;
    }
  }
}
